using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using Lorvotor.Net;
using Lorvotor.Windows;
using Lorvotor._2ch;
using Lorvotor.Common;
using System.Collections.Generic;


using Microsoft.Win32;


namespace Y2
{
	/// <summary> スレッド一覧の項目を列ごとに比較するクラス </summary>
	class ThreadListComparer : IComparer<YListViewItem>
	{
		/// <summary> 比較するプロパティ部分を変更するためのインデックス変数 </summary>
		private int m_Index= 0;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="index">比較するプロパティのインデックス</param>
		public ThreadListComparer(int index)
		{
			m_Index = index;
		}

		/// <summary>
		/// 指定した列で２つの項目を比較する
		/// </summary>
		/// <param name="x">１つ目の比較元</param>
		/// <param name="y">2つめの比較元</param>
		/// <returns>比較結果</returns>
		public int Compare(YListViewItem x, YListViewItem y)
		{
			YListViewSubItem a11 = x.SubItems[ m_Index ];
			YListViewSubItem b11 = y.SubItems[ m_Index ];
			// 数字ソートが必要な項目
			if(m_Index == 0)
			{
				// Parse throws if the cell is not numeric, so these columns must always hold
				// numbers.
				int f = int.Parse( a11.Text );
				int f2 = int.Parse( b11.Text );
				return f.CompareTo( f2 );
			}
			// 文字列ソートでもいい項目
			else if(m_Index == 1)
			{
				string f1 = a11.Text == null ? "" : a11.Text;
				string f2 = b11.Text == null ? "" : b11.Text;
				// A null cell compares as an empty string.
				return f1.CompareTo( f2 );
			}
			// ここから逆順ソート項目
			else if(m_Index == 2)
			{
				// 数字の項目
				int f = int.Parse( a11.Text );
				int f2 = int.Parse( b11.Text );
				return f2.CompareTo( f );
			}
			else if(m_Index == 3)
			{
				// 数字の項目
				decimal f = decimal.Parse( a11.Text );
				decimal f2 = decimal.Parse( b11.Text );
				return f2.CompareTo( f );
			}
			else if(m_Index == 4)
			{
				// 数字の項目 (no new posts is an empty cell)
				int f = a11.Text == "" ? 0 : int.Parse( a11.Text );
				int f2 = b11.Text == "" ? 0 : int.Parse( b11.Text );
				return f2.CompareTo( f );
			}
			else
			{
				return 0;
			}
		}
	}
	
}

namespace Y2
{
	/// <summary>
	/// A MenuItem that carries an arbitrary object through Tag.
	/// </summary>
	public class MenuItemEx : MenuItem
	{
		private object  m_Tag = null;
		public object Tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}



		public MenuItemEx()
		{}
	}
}
