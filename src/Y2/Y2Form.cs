/*
 * Two small WinForms helpers: ThreadListComparer orders thread-list rows by one column, and
 * MenuItemEx is a MenuItem carrying any object in Tag.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using Lorvotor.Net;
using Lorvotor.Windows;
using Lorvotor._2ch;
using Lorvotor.Common;
using System.Collections.Generic;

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
			// Column index fixed for this comparer's life; columns past 4 compare as equal.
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
			// Both rows must have a subitem at m_Index.
			YListViewSubItem xSub = x.SubItems[ m_Index ];
			YListViewSubItem ySub = y.SubItems[ m_Index ];
			// 数字ソートが必要な項目
			if(m_Index == 0)
			{
				// int.Parse throws on text that is not a whole number.
				int xValue = int.Parse( xSub.Text );
				int yValue = int.Parse( ySub.Text );
				return xValue.CompareTo( yValue );
			}
			// 文字列ソートでもいい項目
			else if(m_Index == 1)
			{
				// Null text counts as empty; string.CompareTo compares by the current culture.
				string xValue = xSub.Text == null ? "" : xSub.Text;
				string yValue = ySub.Text == null ? "" : ySub.Text;
				return xValue.CompareTo( yValue );
			}
			// ここから逆順ソート項目
			else if(m_Index == 2)
			{
				// 数字の項目
				int xValue = int.Parse( xSub.Text );
				int yValue = int.Parse( ySub.Text );
				// Arguments are swapped for descending order, so 30 sorts before 5.
				return yValue.CompareTo( xValue );
			}
			else if(m_Index == 3)
			{
				// 数字の項目
				decimal xValue = decimal.Parse( xSub.Text );
				decimal yValue = decimal.Parse( ySub.Text );
				// decimal lets this column hold fractional values.
				return yValue.CompareTo( xValue );
			}
			else if(m_Index == 4)
			{
				// 数字の項目 (no new posts is an empty cell)
				int xValue = xSub.Text == "" ? 0 : int.Parse( xSub.Text );
				// An empty cell counts as 0, so rows without a number sort last in this descending
				// column.
				int yValue = ySub.Text == "" ? 0 : int.Parse( ySub.Text );
				return yValue.CompareTo( xValue );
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
	public class MenuItemEx : MenuItem
	{
		private object  m_Tag = null;
		/// <summary>
		/// Any object the creator attaches to the item; this class only stores it.
		/// </summary>
		public object Tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}



		public MenuItemEx()
		{}
	}
}
