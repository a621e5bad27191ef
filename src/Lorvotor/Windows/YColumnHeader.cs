/*
 * Keeps list view columns in a collection that each header points back to. A header uses that
 * back-reference to find its own position and its horizontal pixel offset.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Lorvotor.Windows
{
	public class YColumnHeaderCollection : List<YColumnHeader>
	{
		YListView m_ListView = null;
		public YListView ListView
		{
			get { return m_ListView; }
			set { m_ListView = value; }
		}

		/// <summary>
		/// Sets the back-reference before adding, so Index and GetOffset work as soon as the header
		/// is in the list.
		/// </summary>
		public new void Add(YColumnHeader header)
		{
			header.m_Columns = this;
			base.Add(header);
		}
	}

	public class YColumnHeader
	{
		internal YColumnHeaderCollection m_Columns = null;
		private int m_Width = 60;
		private string m_Text = "";
		private HorizontalAlignment m_TextAlign = HorizontalAlignment.Left;
		private VerticalAlignment m_TextVAlign = VerticalAlignment.Center;

		public YColumnHeader()
		{
		}

		/// <summary>
		/// The int is cast straight to HorizontalAlignment, where 0 is Left, 1 is Right and 2 is
		/// Center.
		/// </summary>
		public YColumnHeader(string text, int textAlign, int width)
		{
			m_Text = text;
			m_TextAlign = (HorizontalAlignment)textAlign;
			m_Width = width;
		}

		public int Width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public string Text
		{
			get { return m_Text; }
			set { m_Text = value; }
		}

		public HorizontalAlignment TextAlign
		{
			get { return m_TextAlign; }
			set { m_TextAlign = value; }
		}

		public VerticalAlignment TextVAlign
		{
			get { return m_TextVAlign; }
			set { m_TextVAlign = value; }
		}

		/// <summary>
		/// コレクション内の位置
		/// </summary>
		public int Index
		{
			// Returns -1 for a header that was never added through YColumnHeaderCollection.Add.
			// The lookup is a linear search.
			get { return m_Columns == null ? -1 : m_Columns.IndexOf(this); }
		}

		/// <summary>
		/// 前にあるカラムの幅の合計
		/// </summary>
		public int GetOffset()
		{
			// With column widths 60, 100 and 40, the third column's offset is 160. A header with
			// no collection has Index -1, so the loop does not run and the offset is 0.
			int offset = 0;
			for (int i = 0; i < Index; i++)
			{
				offset += m_Columns[i].Width;
			}
			return offset;
		}
	}
}
