/*
 * A word within a displayed line that holds its type, text, owning line, selection state and pixel
 * width. Its type decides whether it can be selected, and the line's TopIndexes give the screen
 * lines it spans.
 */
using System;
using Lorvotor.Common;

namespace Lorvotor.Windows
{
	public class Y2chWord : FilledItemBase
		, ICloneable
	{
		private string		m_Text		= "";
		private Y2chLine	m_Line;
		private Y2WordType	m_WordType;
		private bool		m_Selected;
		private int			m_Width;

		private bool		m_IsClone;

		#region Constructor
		public Y2chWord()
		{
		}

		public Y2chWord(Y2WordType type, string text)
		{
			m_WordType	= type;
			m_Text		= text;
		}

		#endregion

		#region Properties

		public Y2chLine Line
		{
			set { m_Line = value; }
			get { return m_Line; }
		}

		public Y2WordType WordType
		{
			set { m_WordType = value; }
			get { return m_WordType; }
		}

		public string Text
		{
			set { m_Text = value; }
			get { return m_Text; }
		}

		public bool Selected
		{
			set { m_Selected = value; }
			get { return m_Selected; }
		}

		public int Width
		{
			set { m_Width = value; }
			get { return m_Width; }
		}

		/// <summary>
		/// Anchor, Image, ResNo and Url words are always selectable. Id words are selectable only
		/// when their text is non-empty and contains no "???", and any other type never is.
		/// </summary>
		public bool Selectable
		{
			get 
			{
				switch (m_WordType)
				{
					case Y2WordType.Anchor:	return true;
					case Y2WordType.Id: 
						if( string.IsNullOrEmpty(m_Text) || m_Text.IndexOf("???") >= 0)
						{
							return false;
						}
						return true;
					case Y2WordType.Image:	return true;
					case Y2WordType.ResNo:	return true;
					case Y2WordType.Url:	return true;
				}
				return false; 
			}
		}

		public bool IsClone
		{
			set { m_IsClone = value; }
			get { return m_IsClone; }
		}

		#endregion


		#region ICloneable メンバ

		public override void Clear()
		{
			m_Width = 0;
			m_Selected = false;
		}

		/// <summary>
		/// The clone shares the same Line, keeps Index and selection, starts with Width 0 and is
		/// flagged IsClone. Copy instead clears selection and leaves Line, Index and Width
		/// unchanged.
		/// </summary>
		public object Clone()
		{
			Y2chWord word = new Y2chWord(m_WordType, m_Text);
			word.Index		= Index;
			word.m_Line		= m_Line;
			word.m_Selected = m_Selected;
			word.m_IsClone	= true;
			return word;
		}

		public override void Copy(FilledItemBase src)
		{
			Y2chWord word	= (Y2chWord)src;
			m_Selected		= false;
			m_Text			= word.m_Text;
			m_WordType		= word.m_WordType;
			m_IsClone		= word.m_IsClone;
		}
		#endregion


		/// <summary>
		/// line1 comes from the first TopIndexes entry whose Value1 is at or below Index, and line2
		/// from the last entry at or above it, falling back to the final entry. For example, Index
		/// 5, Value1s of 0, 4 and 8, and ShowLine 10 give 10 and 12, which returns Pair(10, 3).
		/// </summary>
		public Pair GetShowRange()
		{
			int line1 = -1;
			int line2 = -1;
			for (int i = 0; i < Line.TopIndexes.Count; i++)
			{
				if (line1 < 0)
				{
					if (Index >= Line.TopIndexes[i].Value1)
					{
						line1 = Line.ShowLine + i;
					}
				}
				if (Index <= Line.TopIndexes[i].Value1)
				{
					line2 = Line.ShowLine + i;
				}
			}
			if (line2 < 0)
			{
				line2 = Line.ShowLine + (Line.TopIndexes.Count - 1);
			}

			if (line1 < 0)
			{
				// Reached when TopIndexes is empty or every Value1 exceeds Index.
				throw new IndexOutOfRangeException();
			}

			return new Pair(line1, line2 - line1 + 1);
		}
	}
}
