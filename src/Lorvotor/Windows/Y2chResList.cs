/*
 * A list of posts bound to one Y2chDat; Add appends a new post already linked to that dat and
 * indexed by its position.
 */
using System;
using System.Collections.Generic;

namespace Lorvotor.Windows
{
	public class Y2chResList : List<Y2chRes>
	{
		private Y2chDat m_Dat;

		public Y2chResList(Y2chDat dat) : base(1002)
		{
			m_Dat = dat;
		}
		
		public Y2chRes Add()
		{
			Y2chRes res = new Y2chRes();
			res.Dat = m_Dat;
			res.Index = Count;
			base.Add(res);
			if(res != null) res.Dat = m_Dat;
			return res;
		}

		public void Reduce(int num)
		{
			// Drops the last num posts; a num larger than Count makes RemoveRange throw.
			this.RemoveRange(Count - num, num);
		}

		public Y2chDat Dat
		{
			get{ return m_Dat; }
		}
	}
}
