/*
 * Tracks the selected word among a dat's display rows and moves that selection to the next or
 * previous selectable word inside a visible row range. SelectNext snapshots the current state with
 * a shallow clone, searches through the dat's GetShowLine, GetNextWord and GetPrevWord, flips the
 * Selected flags on the old and new words, and keeps the snapshot in OldInfo when the state
 * changes.
 */
using System;

using Lorvotor.Common;
using Lorvotor._2ch;
namespace Lorvotor.Windows
{
	public class Y2chSelectedInfo : ICloneable
	{
		Y2chSelectedInfo m_OldInfo;

		int m_ShowLine;

		int m_ShowLineCount;

		int m_Line;
		Y2chWord m_Word;
		int m_WordInRes;
		Y2chDat m_Dat;

		public Y2chSelectedInfo(Y2chDat dat)
		{
			m_Dat = dat;

		}
		public int ShowLine
		{
			get
			{
				return m_ShowLine;
			}

			set
			{
				m_ShowLine = value;
			}
		}
		public int ShowLineCount
		{
			get
			{
				return m_ShowLineCount;
			}

			set
			{
				m_ShowLineCount = value;
			}
		}
		public Y2chSelectedInfo OldInfo
		{
			get
			{
				return m_OldInfo;
			}

			set
			{
				m_OldInfo = value;
			}
		}

		public int Line{
			get
			{
				return m_Line;
			}

			set
			{
				m_Line = value;
			}
		}
		public Y2chWord Word{
			get
			{
				return m_Word;
			}

			set
			{
				m_Word = value;
			}
		}
		public int WordInRes
		{
			get
			{
				return m_WordInRes;
			}

			set
			{
				m_WordInRes = value;
			}
		}

		/// <summary>
		/// Returns true only when a new word was selected; from and to are clamped to the dat's
		/// rows first.
		/// </summary>
		public bool SelectNext(int from, int to, bool next, bool update_no_select)
		{
			Y2chSelectedInfo oldInfo = (Y2chSelectedInfo)Clone();



			if(from < 0)from = 0;
			if(to >= m_Dat.ShowLineCount)to = m_Dat.ShowLineCount -1;

			Y2chWord selWord = m_Word;
			int lineIndex = m_Line;

			// If the current word has scrolled out of range, the search restarts from the edge
			// line in the direction of travel: its first word going on, its last going back.
			if(selWord != null && !selWord.Line.CheckWordInShowRange(from, to, selWord.Index))selWord = null;

			if(selWord == null)
			{
				if(next)
				{
					var lines = m_Dat.GetShowLine(from);
					if(lines ==  null|| lines.Count == 0)return false;

					selWord = lines[0];
					lineIndex = selWord.Line.DatIndex;
				}else
				{
					var lines = m_Dat.GetShowLine(to);
					if(lines ==  null|| lines.Count == 0)return false;
					selWord = lines[lines.Count - 1];
					lineIndex = selWord.Line.DatIndex;
				}
			}

			// Stops on the first selectable word other than the current one; a restart word that
			// already qualifies is taken without stepping.
			do{
				if((m_Word != selWord && selWord != null && selWord.Selectable) || selWord == null){
					break;
				}
				if(next)
				{
					selWord = m_Dat.GetNextWord(selWord, ref lineIndex);
				}
				else
				{
					selWord = m_Dat.GetPrevWord(selWord, ref lineIndex);
				}
			}while(selWord != null && !selWord.Selectable);

			if(selWord != null && !selWord.Line.CheckWordInShowRange(from, to, selWord.Index))selWord = null;

			// The old word loses its highlight when replaced, or when it has left the range even
			// though nothing new was found.
			if(selWord != null && m_Word != null)
			{
				m_Word.Selected = false;
			}else if(m_Word != null && !m_Word.Line.CheckWordInShowRange(from, to, m_Word.Index))
			{
				m_Word.Selected = false;
			}

			if(selWord != null)
			{
				m_Word = selWord;
				m_Word.Selected = true;
				m_Line = lineIndex;
				// Value1 and Value2 of the word's show range give its first row and its row count.
				Pair pair = m_Word.GetShowRange();
				m_ShowLine = pair.Value1;
				m_ShowLineCount = pair.Value2;

				m_OldInfo = oldInfo;
				return true;

			}else if(update_no_select && m_Word != null)
			{
				// With update_no_select, the state is reset only if the old word ended up
				// deselected.
				if(!m_Word.Selected)
				{
					m_Word = null;
					m_WordInRes = 0;
					m_Line = 0;
					m_ShowLine = 0;
					m_ShowLineCount = 0;
					m_OldInfo = oldInfo;
				}
			}

			return false;
		}
		/// <summary>
		/// Inclusive range test that accepts the bounds in either order; from 5, to 2 and i 3 gives
		/// true.
		/// </summary>
		private bool ContainsIndex(int from, int to, int i)
		{
			if(to >= from)
			{
				if(i >= from && i <= to)return true;
			}else
			{
				if(i >= to && i <= from)return true;
			}
			return false;
		}

		#region ICloneable Members

		/// <summary>
		/// Shallow copy: Word, Dat and OldInfo are shared with the original.
		/// </summary>
		public object Clone()
		{
			return this.MemberwiseClone();
		}

		#endregion

		internal void AddNGWord(string p)
		{
		}
	}
}
