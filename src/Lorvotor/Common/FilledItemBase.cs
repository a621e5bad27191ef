using System;

namespace Lorvotor.Common
{
	/// <summary>
	/// FilledItemBase の概要の説明です
	/// </summary>
	public abstract class FilledItemBase
	{
		/// <summary>
		/// Databases reserved index.
		/// </summary>
		private int	m_Index;

		/// <summary>
		/// Resets the contents of the FilledItemBase to default.
		/// </summary>
		public abstract void Clear();

		/// <summary>
		/// Copy the contents of the FilledItemBase.
		/// </summary>
		public abstract void Copy(FilledItemBase src);

		#region Properties
		/// <summary>
		/// Databases reserved for the index property.
		/// </summary>
		public int Index
		{
			// Y2chWordList.Add sets this to the word's position in its list, and
			// Y2chWord.GetShowRange compares it with Line.TopIndexes.
			get { return m_Index; }
			set { m_Index = value; }
		}
		#endregion

	}
}
