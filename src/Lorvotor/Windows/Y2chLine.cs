/*
 * Lays out one logical line of words into width-wrapped display rows and serves the words of each
 * row. Render records where each row starts as a Pair of word index and character offset, sets the
 * first row number and allocates a per-row cache. Contains, GetShowWords and CheckWordInShowRange
 * then map absolute row numbers onto that layout, so Render must run after the words change and
 * before those are used. Y2chLineList builds the lines of one response, each bound to its Dat and
 * Res.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Lorvotor.Common;
using Lorvotor._2ch;

namespace Lorvotor.Windows
{
	public class Y2chLine :  FilledItemBase
	{
		private int m_DatIndex;

		/// <summary>
		/// One entry per display row: Value1 is the word's position in m_Words, Value2 the
		/// character offset where the row starts; after Render the first entry is (0,0).
		/// </summary>
		private List<Pair> m_TopIndexes = new List<Pair>();

		private Y2chDat m_Dat;
		private Y2chRes m_Res;
		private bool m_IsHeader;
		private bool m_IsSeparator;

		private int m_ShowLine;
		private int m_CharLength;
		private Y2chWordList m_Words;
		private bool m_Rendered;

		public Y2chLine() : this(null, null, false, false)
		{
		}

		public Y2chLine(Y2chDat dat, Y2chRes res, bool isHeader, bool isSeparator)
		{
			m_Dat = dat;
			m_Res = res;
			m_IsHeader = isHeader;
			m_IsSeparator = isSeparator;

			m_Words = new Y2chWordList(this);
		}

		#region プロパティ
		public Y2chDat Dat
		{
			get
			{
				return m_Dat;
			}

			set
			{
				m_Dat = value;
			}
		}
		public Y2chRes Res
		{
			get
			{
				return m_Res;
			}

			set
			{
				m_Res = value;
			}
		}
		public bool IsHeader
		{
			get
			{
				return m_IsHeader;
			}

			set
			{
				m_IsHeader = value;
			}
		}
		public bool IsSeparator
		{
			get
			{
				return m_IsSeparator;
			}

			set
			{
				m_IsSeparator = value;
			}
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
		public List<Pair> TopIndexes
		{
			get
			{
				return m_TopIndexes;
			}
		}
		public Y2chWordList Words
		{
			get
			{
				return m_Words;
			}

		}

		public int CharLength
		{
			get
			{
				return m_CharLength;
			}

			set
			{
				m_CharLength = value;
			}
		}

		public Y2chWord SelectedWord
		{
			get
			{
				foreach(Y2chWord word in m_Words)
				{
					if(word.Selected)return word;
				}

				return null;
			}
		}
		#endregion

		public int DatIndex
		{
			get
			{
				return m_DatIndex;
			}

			set
			{
				m_DatIndex = value;
			}
		}

		/// <summary>
		/// One slot per display row, allocated by Render and filled lazily by GetShowWords.
		/// </summary>
		private List<Y2chWord>[] m_ShowWordsCache;

		public List<Y2chWord> GetShowWords(int show_line_no)
		{

			if(Contains(show_line_no) == false)return null;

			int idx = show_line_no - m_ShowLine;

			// Clones are separate objects, so their Selected flag is refreshed from the original
			// word on every cache hit.
			if(m_ShowWordsCache != null && m_ShowWordsCache.Length > idx && m_ShowWordsCache[idx] != null)
			{
				foreach(Y2chWord word in m_ShowWordsCache[idx])
				{
					if(word.IsClone)
					{
						Y2chWord w2 = m_Words[word.Index];
						word.Selected = w2.Selected;
					}
				}

				return m_ShowWordsCache[idx];
			}

			List<Y2chWord> words = new List<Y2chWord>();

			Pair top = m_TopIndexes[idx];

			Pair bottom = null;
			if(m_TopIndexes.Count > idx + 1)bottom = m_TopIndexes[idx+1];

			// Last row: runs from the top word's offset to the end of the line.
			if(bottom == null)
			{
				for(int i=top.Value1;i<m_Words.Count;i++)
				{
					Y2chWord word = m_Words[i];
					if(i == top.Value1)
					{
						Y2chWord w = (Y2chWord)word.Clone();
						w.Text = w.Text.Substring(top.Value2);
						words.Add(w);
					}else
					{
						words.Add(word);
					}
				}
			}else
			{
				// Example: top (2,5) and bottom (4,3) give word 2 from character 5, word 3 whole,
				// and the first 3 characters of word 4; only partial words are cloned.
				int start = top.Value2;
				for(int i=top.Value1;i<=bottom.Value1;i++)
				{
					Y2chWord word = m_Words[i];
					int len = word.Text.Length;
					if(i == bottom.Value1)
					{
						len = bottom.Value2;
					}
					if(start == 0 && len == word.Text.Length)
					{
						words.Add(word);
					}else
					{
						Y2chWord w = (Y2chWord)word.Clone();
						w.Text = w.Text.Substring(start, len - start);
						words.Add(w);
					}
					start = 0;
				}
			}

			m_ShowWordsCache[idx] = words;

			return words;

		}

		/// <summary>
		/// Returns the number of rows this line takes at the given width and numbers them from
		/// show_line_no; a separator takes one row.
		/// </summary>
		public int Render(int show_line_no, int width)
		{
			m_Rendered = true;
			m_ShowWordsCache = null;
			m_ShowLine = show_line_no;

			m_TopIndexes.Clear();
			Pair pair = new Pair(0,0);
			m_TopIndexes.Add(pair);
			m_CharLength = 0;

			if(m_IsSeparator){
				m_ShowWordsCache = new List<Y2chWord>[1];
				return 1;
			}

			int wi = 0;
			int lc = 0;
			for(int i=0;i<m_Words.Count;i++)
			{
				Y2chWord word = m_Words[i];


				m_CharLength += word.Text.Length;

				int start = 0;
				int c = 0;
				int newCC = 0;
				while(true){
					// Fits as many characters from start as the remaining width allows and adds c
					// to the used width wi. Example: width 10 and 25 one-unit characters break at
					// offsets 10 and 20, giving three rows.
					newCC = m_Dat.Measure.CalcStringCount(word.Text, start, width - wi, ref c);
					lc += newCC;
					start += newCC;
					wi += c;
					if(start == word.Text.Length)break;
					// Value1 is taken from word.Index but read back as a position in m_Words, so
					// the two must match.
					pair = new Pair(word.Index, start);
					m_TopIndexes.Add(pair);
					wi = 0;
				}

			}

			m_ShowWordsCache = new List<Y2chWord>[m_TopIndexes.Count];

			return m_TopIndexes.Count;
		}

		public bool Contains(int show_line)
		{
			// Rows m_ShowLine through m_ShowLine plus row count minus one belong to this line.
			if(show_line >= m_ShowLine && show_line < m_ShowLine+ m_TopIndexes.Count)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// to_idx is the first row whose starting word is this word or a later one, falling back to
		/// the last row; the span from_idx..to_idx is then tested against from..to with
		/// Util.Overlap.
		/// </summary>
		public bool CheckWordInShowRange(int from, int to, int word_index)
		{
			int from_idx = -1;
			int to_idx = -1;

			for(int i=0;i<m_TopIndexes.Count;i++)
			{
				Pair pair = m_TopIndexes[i];

				// The last display line that starts before the word, or at its first character.
				if(word_index > pair.Value1 || (word_index == pair.Value1 && pair.Value2 == 0))
				{
					from_idx = m_ShowLine + i;
				}
				if(to_idx < 0 && word_index <= pair.Value1)
				{
					to_idx = m_ShowLine + i;
				}	
			}
			if(to_idx < 0)to_idx = m_ShowLine+m_TopIndexes.Count-1;
			if(from_idx < 0 || to_idx < 0)return false;
			return Util.Overlap(from, to, from_idx,to_idx);
		}
		#region OverrideFilledItemBase

		public override void Clear()
		{
			m_Rendered = false;
			m_Words.Clear();
		}

		/// <summary>
		/// Copies the flags and appends copies of the source words; Dat, Res, layout and any
		/// existing words are left as they are.
		/// </summary>
		public override void Copy(FilledItemBase src)
		{
			Y2chLine val = (Y2chLine)src;
			m_IsHeader = val.m_IsHeader;
			m_IsSeparator = val.m_IsSeparator;

			foreach(Y2chWord word in val.Words)
			{
				Y2chWord w = m_Words.Add(word.WordType, word.Text);
				w.Copy(word);
			}
		}

		#endregion

		internal string GetText()
		{
			StringBuilder sb = new StringBuilder();
			foreach(Y2chWord word in Words)
			{
				sb.Append(word.Text);
			}
			return sb.ToString();
		}
	}

	public class Y2chLineList : List<Y2chLine>
	{
		private Y2chRes m_Res;
		public Y2chLineList(Y2chRes res) : base(20)
		{
			m_Res = res;
		}
		public Y2chLine Add()
		{
			Y2chLine line = new Y2chLine(m_Res.Dat, m_Res, false, false);
			// Index is the line's position in this list at the time it is added.
			line.Index = this.Count;
			base.Add(line);

			line.Dat = m_Res.Dat;
			line.Res = m_Res;

			return line;
		}
		public void Reduce(int num)
		{
			this.RemoveRange(this.Count - num, num);
		}
		public Y2chLine AddLine(bool is_header, bool is_separator)
		{
			Y2chLine line = this.Add();
			line.IsHeader = is_header;
			line.IsSeparator = is_separator;

			return line;
		}
		public Y2chLine AddHeaderLine()
		{
			return AddLine(true, false);
		}
		public Y2chLine AddSeparatorLine()
		{
			Y2chLine line = AddLine(false, true);
			// A separator line carries a single empty word of type Separator.
			line.Words.Add(Y2WordType.Separator, "");
			return line;
		}
	}
}
