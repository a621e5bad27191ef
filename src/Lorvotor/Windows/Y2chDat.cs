/*
 * Keeps a parsed thread as a list of res items plus a flat list of the visible res' lines, and
 * maps between res numbers, dat line indexes and display rows. AppendDat and SetList fill the res
 * list; AppendDat's tail, Render and Update lay lines out, giving each its index in m_Lines and a
 * starting display row, with the running row total in ShowLineCount. Lookups by res number or
 * display row guess a start index proportionally and then scan, so they rely on res numbers and
 * rows rising with list position. Word navigation, id search and anchor search read the same
 * lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

using FileShareMode       = System.IO.FileShare;



namespace Lorvotor.Windows
{
	public class Y2chDat
	{
		private Y2chResList           m_Items            = null;
		private Y2chBbsType           m_BbsType          = null;
		/// <summary>
		/// Lines of visible res in order; after layout each line's DatIndex equals its index here.
		/// Starts with room for 10000 lines.
		/// </summary>
		private List<Y2chLine>        m_Lines            = new List<Y2chLine>(10000);

		private Lorvotor.Common.TextMeasure m_Measure;
		private Font                   m_Font             = null;
		/// <summary>
		/// Width handed to each line's Render; 240 until Update or the setter changes it.
		/// </summary>
		private int      m_ClientWidth      = 240;
		/// <summary>
		/// Sum of every laid-out line's Render result; also the divisor ShowLineToLine estimates
		/// with.
		/// </summary>
		private int      m_ShowLineCount    = 0;
		private _2ch.ThreadInfo      m_Info = null;

		public Y2chDat()
		{
			m_Items = new Y2chResList( this );
		}


		public int ResNum
		{
			get { return m_Items.Count; }
		}

		public int MaxResNo
		{
			get {
				// 0 for an empty list, otherwise the last item's number, which AppendDat's
				// numbering makes the largest.
				if ( m_Items == null || m_Items.Count == 0 )
					return 0;

				return m_Items[ m_Items.Count - 1 ].ResNo;
			}
		}

		public Lorvotor.Common.TextMeasure Measure
		{
			get {
				if ( m_Font == null )
					return null;

				// Reuses the cached measure until Font changes, then fetches one for the new font;
				// null while no font is set.
				if ( m_Measure == null || !m_Measure.Font.Equals( Font) )
				{
					m_Measure = Lorvotor.Common.TextMeasure.GetMeasure( Font );
				}

				return m_Measure;
			}
		}

		public Y2chBbsType BbsType
		{
			get { return m_BbsType;              }
			set { m_BbsType = value;             }
		}


		public Font         Font { get { return m_Font;  } set { m_Font = value;  }}
		public int ClientWidth   { get { return m_ClientWidth; } set { m_ClientWidth = value;     }}
		public int NextResNo    {
			get {
				// Numbering starts at 1 and each new res takes one more than the last stored item,
				// e.g. after res 57 the next is 58.
				if ( m_Items.Count == 0 )
					return 1;

				return m_Items[ m_Items.Count-1 ].ResNo + 1 ;
			}
		}

		public Y2chResList        Items  { get { return m_Items; } }
		public List<Y2chLine>     Lines  { get { return m_Lines; } set { m_Lines = value; } }
		public int ShowLineCount { get { return m_ShowLineCount;} set { m_ShowLineCount = value;} }
		public _2ch.ThreadInfo              Info   { get { return m_Info;      } set { m_Info = value;       } }



		/// <summary>
		/// Replaces the whole content: clears items and lines, sets the board type, then parses dat
		/// as from empty.
		/// </summary>
		public void SetDat(string dat, Y2chBbsType bbs)
		{
			Clear();

			m_BbsType = bbs;

			AppendDat( dat );
		}

		public void AppendDat(string dat)
		{
			Lorvotor.Common.StopWatch watch = new Lorvotor.Common.StopWatch();
			watch.Start();
			int lineIndexBase = m_Lines.Count;
			int current = 0;

			// The dat holds one res per '\n'-ended line; text after the last '\n' is not parsed
			// here.
			int pos = Lorvotor.Common.StrUtil.IndexOf( dat, '\n', 0, dat.Length );

			while ( pos >= 0 )
			{
				int no = this.NextResNo;

				// Each line gets the next res number and a fresh res from the list; the res is
				// kept only if ParseRes accepts the line, and only a visible one adds lines.
				Y2chRes res = m_Items.Add();
				if ( res.ParseRes( dat, current, pos - current, no ) == true )
				{
					if ( res.Visible )
						m_Lines.AddRange( res.Lines );
				}
				else
					m_Items.Reduce( 1 );		
		
				current = pos + 1;

				pos = Lorvotor.Common.StrUtil.IndexOf( dat, '\n', current, dat.Length - current + 1 );
			}
			watch.Stop( true, "parse:" );
			watch.Start();

			// Lineインデックスと行数をつける
			for ( int i = lineIndexBase; i < m_Lines.Count; i ++ )
			{
				Y2chLine l = m_Lines[ i ];
				l.DatIndex   = i;
				m_ShowLineCount += l.Render(m_ShowLineCount, ClientWidth );
			}
			watch.Stop( true, "Rendering" );


		}

		/// <summary>
		/// Rebuilds from existing res: each is copied into a new item, then all lines are laid out
		/// again from row 0.
		/// </summary>
		public void SetList(List<Y2chRes> list)
		{
			Clear();
			foreach ( Y2chRes rr in list )
			{
				Y2chRes r = m_Items.Add();
				r.Copy( rr );
			}

			Render();
		}

		/// <summary>
		/// Full relayout: collects the lines of visible res in order, renumbers them and renders
		/// from row 0; AppendDat lays out only new lines, so a change of visibility, font or width
		/// needs this.
		/// </summary>
		public void Render()
		{
			m_ShowLineCount = 0;
			m_Lines.Clear();

			foreach ( Y2chRes r in m_Items )
			{
				if ( r.Visible )
					m_Lines.AddRange( r.Lines );
			}

			int i = 0;
			foreach ( Y2chLine l in m_Lines )
			{
				l.DatIndex = i ++;
				m_ShowLineCount += l.Render(m_ShowLineCount, ClientWidth );
			}
		}
		/// <summary>
		/// 描画に必要な情報を各行情報に持たせる。
		/// </summary>
		public void Update(Font f, int width)
		{
			Font        = f;
			ClientWidth = width;
			Render();
		}

		/// <summary>
		/// datを一時的にクリアする。
		/// </summary>
		public void Clear()
		{
			// Board type and Info are kept; only content and the row count are reset.
			m_Items.Clear();
			m_Lines.Clear();

			m_ShowLineCount    = 0;
		}

		/// <summary>
		/// Starts at the index the number would have if spread evenly, e.g. 100 items up to res 200
		/// and res_no 150 give index 75, clamps it, then scans forward if the wanted number is
		/// larger than that item's, else backward; null when no item has the number.
		/// </summary>
		public Y2chRes GetRes(int res_no)
		{
			if ( m_Items.Count == 0 )
				return null;

			int start = (ResNum * res_no) / MaxResNo ;

			if ( start >= m_Items.Count )
				start = m_Items.Count - 1 ;

			if ( start < 0 )
				start = 0;

			if ( res_no > m_Items[ start ].ResNo )
			{
				for ( int i = start  ; i < m_Items.Count; i ++ )
				{
					if ( m_Items[ i ].ResNo == res_no )
						return m_Items[ i ];
				}
			}
			else
			{
				for ( int i = start  ; i >= 0; i -- )
				{
					if ( m_Items[ i ].ResNo == res_no )
						return m_Items[ i ];
				}
			}

			return null;
		}


		public Y2chLine GetLine(int line_no)
		{
			if ( line_no < 0 || line_no >= m_Lines.Count )
				return null;

			return m_Lines[ line_no ];
		}

		/// <summary>
		/// Maps a display row to its dat line and returns the words that line shows on that row;
		/// null if the row maps to no line.
		/// </summary>
		public List<Y2chWord> GetShowLine(int show_line_no)
		{
			int line_no       = ShowLineToLine( show_line_no );

			if ( line_no < 0 )
				return null;

			Y2chLine l       = GetLine( line_no );

			if ( l == null )
				return null;

			return l.GetShowWords( show_line_no );
		}

		/// <summary>
		/// Returns the word after word in reading order, crossing to the first word of the next
		/// line that has any; datLineIndex must be the index of word's line and changes only when
		/// the search leaves it. Null after the last word.
		/// </summary>
		public Y2chWord GetNextWord(Y2chWord word, ref int datLineIndex)
		{
			// A clone is swapped for the word at the same index in its line, so the step is taken
			// from the stored word.
			if ( word.IsClone )
			{
				word = word.Line.Words[ word.Index ];
			}


			if ( word.Line.Words.Count > word.Index + 1 )
			{
				return word.Line.Words[ word.Index + 1 ];
			}


			for ( int i = datLineIndex + 1 ; i < m_Lines.Count; i ++ )
			{
				Y2chLine l = m_Lines[ i ];

				if ( l.Words.Count > 0 )
				{
					datLineIndex = i;
					return l.Words[ 0 ];
				}
			}


			return null;
		}

		/// <summary>
		/// Mirror of GetNextWord: the previous word in the line, else the last word of the nearest
		/// earlier line with words.
		/// </summary>
		public Y2chWord GetPrevWord(Y2chWord word, ref int datLineIndex)
		{
			if ( word.IsClone )
			{
				word = word.Line.Words[ word.Index ];
			}

			if ( word.Index > 0 )
			{
				return word.Line.Words[ word.Index - 1 ];
			}


			for ( int i = datLineIndex - 1 ; i >= 0; i -- )
			{
				Y2chLine l = m_Lines[ i ];

				if ( l.Words.Count > 0 )
				{
					datLineIndex = i;
					return l.Words[ l.Words.Count - 1 ];
				}
			}


			return null;
		}

		/// <summary>
		/// レス番号をdatのline番号に変換する。
		/// </summary>
		/// <param name="res_no"></param>
		public int ResToLine(int res_no)
		{
			Y2chRes res = this.GetRes( res_no );
			if ( res == null )
				return -1;

			// A res is found at its first line's position; -1 when the number is unknown.
			return res.Lines[ 0 ].DatIndex;
		}
		/// <summary>
		/// レス番号をShowLine番号に変換する。
		/// </summary>
		/// <param name="res_no"></param>
		public int ResToShowLine(int res_no)
		{
			Y2chRes res = this.GetRes( res_no );
			if ( res == null )
				return -1;

			return res.Lines[ 0 ].ShowLine;
		}

		public void ResToShowLine( Y2TextPosition pos )
		{
			pos.LineIndex = ResToShowLine( pos.ResNo );
		}
		public void ShowLineToRes( Y2TextPosition pos )
		{
			pos.ResNo = ShowLineToRes( pos.LineIndex );
		}


		/// <summary>
		/// Display row to res number through its dat line; -1 if the row maps to none.
		/// </summary>
		public int ShowLineToRes(int line)
		{
			int idx = ShowLineToLine( line );
			Y2chLine l = GetLine(idx);
			if ( l == null )
				return -1;

			return l.Res.ResNo;
		}

		/// <summary>
		/// Guesses index Count*row/ShowLineCount - 1, e.g. 1000 lines over 2000 rows and row 500
		/// give 249, clamps it, then scans back if that line starts after the row, else forward,
		/// until a line Contains the row; -1 for no lines or no match.
		/// </summary>
		public int ShowLineToLine(int show_line_no)
		{
			if ( m_Lines.Count == 0 )
				return -1; 

			int start = m_Lines.Count * show_line_no / this.ShowLineCount - 1;

			start = ( start < 0 ) ? 0 : start;
			start = ( start >= m_Lines.Count ) ? m_Lines.Count-1 : start;

			Y2chLine l = m_Lines[ start ];

			if ( l.ShowLine > show_line_no )
			{
				for ( int i = start  ; i >= 0; i -- )
				{
					l = m_Lines[ i ];
					if ( l.Contains( show_line_no ) )
						return l.DatIndex;
				}
			}
			else
			{
				for ( int i = start  ; i < m_Lines.Count; i ++ )
				{
					l = m_Lines[ i ];
					if ( l.Contains( show_line_no ) )
						return l.DatIndex;
				}
			}

			return -1;
		}

		/// <summary>
		/// First display row of a dat line, -1 outside the list.
		/// </summary>
		public int LineToShowLine(int line)
		{
			if ( line < 0 || line >= m_Lines.Count )
				return -1;

			Y2chLine l = m_Lines[ line ];
			return l.ShowLine;
			
		}

		/// <summary>
		/// Finds the nearest visible res before or after res cur_no with the same id and returns
		/// its number, or 0, which numbering from 1 never gives; cur_no must name an existing res.
		/// </summary>
		internal int SearchResById(string id, int cur_no, bool bNext)
		{
			Y2chRes cur = this.GetRes( cur_no  );

			// 次レスを探す
			if ( bNext )
			{
				for ( int i = cur.Index + 1; i < ResNum; i ++ )
				{
					if ( m_Items[ i ].Visible && m_Items[ i ].Id.Equals( id ) )
						return m_Items[ i ].ResNo;
				}
			}
			else
			{
				for ( int i = cur.Index - 1; i >= 0 ; i -- )
				{
					if ( m_Items[ i ].Visible && m_Items[ i ].Id.Equals( id ) )
						return m_Items[ i ].ResNo;
				}
			}
			return 0;
		}

		internal List<Y2chRes> GetResListById(string id)
		{
			List<Y2chRes> list = new List<Y2chRes>();
			// Null or empty ids, and ids containing "???", match nothing.
			if ( string.IsNullOrEmpty( id ) || id.IndexOf("???" ) >= 0 )
				return list; 

			for ( int i = 0 ; i < m_Items.Count; i ++ )
			{
				Y2chRes r = m_Items[ i ];
				if ( r.Visible && r.Id.Equals( id  ) )
					list.Add( r );
			}

			return list;
		}

		/// <summary>
		/// Lists each visible res with an anchor word whose targets, parsed with MaxResNo as the
		/// limit, include res_no.
		/// </summary>
		internal List<Y2chRes> GetResListByAnchored(int res_no)
		{
			List<Y2chRes> list = new List<Y2chRes>();

			foreach ( Y2chRes r in m_Items )
			{
				if ( r.Visible )
				{
					bool found = false;
					foreach ( Y2chLine l in r.Lines )
					{
						foreach ( Y2chWord w in l.Words )
						{
							if ( w.WordType == Y2WordType.Anchor )
							{
								List<int> ret = Lorvotor.Common.StrUtil.ParseAnchor( w.Text, this.MaxResNo );
								if ( ret.Contains( res_no) )
								{
									list.Add( r );
									// found ends both the word and line loops, so a res anchoring
									// the number twice is listed once.
									found = true;
									break;
								}
							}
						}
						if ( found )
							break;
					}
				}
			}

			return list;
		}
	}

}
