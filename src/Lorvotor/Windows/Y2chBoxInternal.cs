/*
 * A custom-painted child of Y2chBox that draws a thread's show lines, one ItemHeight-tall row
 * each, and scrolls them with the parent's vertical scroll bar. TopShowLine is the scroll
 * position: setting it clamps the line, updates the current post, moves the selection and calls
 * PaintScroll, which shifts still-valid rows with BitBlt and repaints only the exposed ones. The
 * bar's Value is kept at TopShowLine + DisplayLines - 1, and UpdateScrollInfo and
 * UpdateScrollPosition write it under m_fDisableScroll so the ValueChanged handler does not feed
 * the change back. m_Dat must be assigned before the control is painted, resized or scrolled.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Lorvotor.Windows
{
	internal class Y2chBoxInternal : Control
	{
		private Y2chBox m_Parent;
		internal Y2chDat m_Dat;

		/// <summary>
		/// The top line now on screen; PaintScroll compares it with TopShowLine to work out how
		/// many rows to shift.
		/// </summary>
		private int m_OldTopShowLine;
		private Y2TextPosition m_Position;
		private volatile bool m_fDisableScroll;

		private Font m_FontUl;

		private Y2chSelectedInfo m_SelectedInfo;
		
		private Rectangle m_ClientRectangle;

		public Y2chBoxInternal(Y2chBox parent)
		{
			m_ClientRectangle = ClientRectangle;
			m_Position = new Y2TextPosition();
			m_Position.ResNo = 0;
			m_Position.LineIndex = 0;
			m_Position.LineIndexInRes = 0;
			m_Position.CharIndexInRes = 0;
			m_Parent = parent;
			// Set, not inherited: the parent Y2chBox reads its font and colours from here.
			Font = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Regular);
			ForeColor = SystemColors.WindowText;
			BackColor = SystemColors.Window;
			// The parent's scroll bar must already exist here; user scrolling reaches TopShowLine
			// through this handler.
			m_Parent.m_VScrollBar.ValueChanged += new EventHandler(m_VScrollBar_ValueChanged);
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose (disposing);
		}

		public int TopShowLine
		{
			get{
				if(m_Position == null) return 0;
				return m_Position.LineIndex;
			}
			set{
				// Taken before clamping, so the selection direction and the repaint band below can
				// compare the old and new tops.
				int oldTopShowLine = TopShowLine;
				int n = value;
				if(n < 0) n = 0;
				// Clamps to 0..ShowLineCount-1; with no lines the maximum falls back to 0.
				int max = m_Dat.ShowLineCount - 1;
				if(max < 0) max = 0;
				if(n > max){
					m_Position.LineIndex = max;
				}else{
					m_Position.LineIndex = n;
				}
				m_Dat.ShowLineToRes(m_Position);
				if(m_Parent.Info != null) m_Parent.Info.CurNo = m_Position.ResNo;
				
				int topIndex = m_Position.LineIndex;
				int botIndex = topIndex + this.DisplayLines - 1;
				if(botIndex >= m_Dat.ShowLineCount){
					botIndex = m_Dat.ShowLineCount - 1;
				}
				
				bool repaint = false;
				// The selection is re-picked among the visible lines only when the view moved or
				// nothing is selected; the third argument is true when the view moved forward or
				// stayed.
				if(oldTopShowLine != this.TopShowLine || this.SelectedInfo.Word == null){
					repaint = this.SelectedInfo.SelectNext(topIndex, botIndex, topIndex >= oldTopShowLine, true);
				}

				PaintScroll();
				if(repaint){
					int top, bot;
					if(oldTopShowLine < this.TopShowLine){
						top = this.TopShowLine;
						bot = oldTopShowLine + DisplayLines - 1;
					}else{
						top = oldTopShowLine;
						bot = this.TopShowLine + DisplayLines - 1;
					}
					if(bot >= m_Dat.ShowLineCount){
						bot = m_Dat.ShowLineCount - 1;
					}
					this.UpdateSelectedLines(top, bot - top + 1);
				}
			}
		}

		public Y2TextPosition Position
		{
			get{ return m_Position; }
			set{ m_Position = value; }
		}

		public int ItemHeight
		{
			get{ return m_Parent.ItemHeight; }
		}

		public int DisplayLines
		{
			get{
				int count;
				Size size = this.ClientSize;
				// A partly visible last row counts: height 100 with ItemHeight 16 gives 6
				// remainder 4, so 7.
				count = size.Height / this.ItemHeight;
				if( ClientSize.Height % ItemHeight > 0 )
					count++;
				return count;
			}
		}

		public Font FontUl
		{
			get{
				// Rebuilt when the base font's name or size changes, and the previous underline
				// font is disposed first.
				if(m_FontUl == null || m_FontUl.Name != Font.Name || m_FontUl.Size != Font.Size){
					if(m_FontUl != null) m_FontUl.Dispose();
					m_FontUl = new Font(Font.Name, Font.Size, FontStyle.Underline);
				}
				return m_FontUl;
			}
		}

		public Y2chSelectedInfo SelectedInfo
		{
			get{ return m_SelectedInfo; }
			set{ m_SelectedInfo = value; }
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			PaintInfoEx p = null;
			// PaintScroll calls OnPaint(null) for a full redraw, so the DC is then taken from the
			// control itself.
			if(pe == null){
				p = new PaintInfoEx(this);
			}else{
				p = new PaintInfoEx(pe.Graphics);
			}
			int cnt = this.DisplayLines;

			for(int i = 0; i < cnt; i++){
				this.PaintLine(p, this.TopShowLine + i, i, false);
			}
			p.Dispose();
			m_OldTopShowLine = this.TopShowLine;
			
			this.UpdateScrollInfo();
		}

		public void UpdateScrollInfo()
		{
			Y2chDat dat = m_Dat;
			int dl = this.DisplayLines;
			if(dat == null || dat.ShowLineCount <= dl){
				m_Parent.m_VScrollBar.Enabled = false;
				return;
			}
			// The range is written inside the guard too: a value it clamps must not move the view.
			m_fDisableScroll = true;
			m_Parent.m_VScrollBar.Enabled = true;
			m_Parent.m_VScrollBar.SmallChange = 1;
			m_Parent.m_VScrollBar.LargeChange = dl;
			// Example with 100 show lines and 20 rows: Minimum 19, Maximum 118, LargeChange 20;
			// the highest Value a user can reach is 118 - 20 + 1 = 99, which maps back to top 80,
			// the last full page.
			m_Parent.m_VScrollBar.Minimum = dl - 1;
			m_Parent.m_VScrollBar.Maximum = dat.ShowLineCount - 1 + dl - 1;
			m_Parent.m_VScrollBar.Value = (this.TopShowLine < 0) ? dl - 1 : this.TopShowLine + dl - 1;
			m_fDisableScroll = false;
		}
		
		internal void UpdateScrollPosition()
		{
			m_fDisableScroll = true;
			int dl = this.DisplayLines;
			m_Parent.m_VScrollBar.Value = this.TopShowLine + dl - 1;
			m_fDisableScroll = false;
		}

		private void PaintScroll()
		{
			Rectangle rc = m_ClientRectangle;
			PaintInfoEx p = new PaintInfoEx(this);
			int dispLines = this.DisplayLines;
			// Content moves up n rows: rows from n down are copied to the top, then the last n+1
			// rows are redrawn, one extra for a partial last row; 20 rows with n 3 copies rows
			// 3..19 to 0..16 and redraws 16..19.
			if(m_OldTopShowLine < this.TopShowLine){
				int n = this.TopShowLine - m_OldTopShowLine;
				// A jump of a whole screen or more leaves nothing to reuse, so everything is
				// repainted.
				if(n >= dispLines){
					p.Dispose();
					OnPaint(null);
					return;
				}
				Rectangle r = new Rectangle(
					rc.Left,
					rc.Top + n * ItemHeight,
					rc.Width,
					(dispLines - n) * ItemHeight );
				if(r.Bottom > rc.Bottom) r.Height -= r.Bottom - rc.Bottom;
				Win32.BitBlt(p.m_hDC, r.Left, rc.Top, r.Width, r.Height, p.m_hDC, r.Left, r.Top, (uint)Rop.SRCCOPY);
				for(int i=dispLines - n - 1; i<dispLines; i++){
					this.PaintLine(p, this.TopShowLine + i, i, false);
				}
			}else if(m_OldTopShowLine > this.TopShowLine){
				int n = m_OldTopShowLine - this.TopShowLine;
				if(n >= dispLines){
					p.Dispose();
					OnPaint(null);
					return;
				}
				Rectangle r = new Rectangle(
					rc.Left,
					rc.Top,
					rc.Width,
					(dispLines - n) * ItemHeight );
				// Adds the pixels of the partial last row so the copy reaches the client bottom.
				r.Height += rc.Height % ItemHeight;
				Win32.BitBlt(p.m_hDC, r.Left, rc.Top + n * ItemHeight, r.Width, r.Height, p.m_hDC, r.Left, r.Top, (uint)Rop.SRCCOPY);
				for(int i=0; i<n; i++){
					this.PaintLine(p, this.TopShowLine + i, i, false);
				}
			}
			m_OldTopShowLine = this.TopShowLine;
			p.Dispose();
			// The move may come from code and not the bar, so the bar is resynced to the new top.
			this.UpdateScrollPosition();
		}

		public void PaintLine(PaintInfoEx p, int line, int disp_line, bool selection_only)
		{
			if(disp_line >= this.DisplayLines) return;
			
			Rectangle rc = m_ClientRectangle;
			Rectangle r = new Rectangle(
				rc.Left,
				rc.Top + ItemHeight * disp_line,
				rc.Width,
				ItemHeight );
			if(r.Bottom > rc.Bottom) r.Height = rc.Bottom - r.Top + 1;

			List<Y2chWord> words = m_Dat.GetShowLine(line);
			if(words == null || words.Count == 0){
				if(!selection_only) p.FillRect(r, m_Parent.BackColor);
				return;
			}
			// A line whose first word is a separator draws as a one-pixel rule across the middle
			// of its row.
			if(words[0].WordType == Y2WordType.Separator){
				if(!selection_only){
					p.FillRect(r, m_Parent.BackColor);
					r.Y += ItemHeight / 2;
					r.Height = 1;
					p.FillRect(r, m_Parent.ForeColor);
				}
				return;
			}
			for(int i=0; i<words.Count; i++){
				Y2chWord x = words[i];
				int width = m_Dat.Measure.MeasureString(x.Text);
				// In selection-only mode, words that cannot be selected are skipped but still
				// advance X, so later words land where the full paint put them.
				if(selection_only && !x.Selectable){
					r.X += width;
					continue;
				}

				r.Width = width;
				Color fore = m_Parent.ForeColor;
				Color back = m_Parent.BackColor;
				Font font = m_Parent.Font;
				switch(x.WordType){
					case Y2WordType.Anchor: fore = m_Parent.LinkColor; break;
					case Y2WordType.Image: fore = m_Parent.LinkColor; font = FontUl; break;
					case Y2WordType.ResNo: fore = m_Parent.HeaderColor; break;
					case Y2WordType.Id: fore = m_Parent.HeaderColor; break;
					case Y2WordType.Url: fore = m_Parent.LinkColor; font = FontUl; break;
				}
				if(x.Selected) back = m_Parent.SelectedBackColor;
				
				p.DrawText(x.Text, r, font, fore, back, 0);
				r.X += width;
			}
			// Fills the rest of the row after the last word; selection-only mode skips this and
			// redraws word backgrounds only.
			r.Width = rc.Width - r.X;
			if(r.Width > 0 && !selection_only) p.FillRect(r, m_Parent.BackColor);
		}

		public void UpdateSelectedLines(int line, int count)
		{
			PaintInfoEx p = new PaintInfoEx(this);
			for(int i=0; i<count; i++){
				int j = line + i;
				// line and count are in show-line units; lines outside the visible window are
				// ignored.
				if(j >= this.TopShowLine && j < this.TopShowLine + this.DisplayLines){
					this.PaintLine(p, j, j - this.TopShowLine, true);
				}
			}
			p.Dispose();
		}

		private void m_VScrollBar_ValueChanged(object sender, EventArgs e)
		{
			if(m_fDisableScroll) return;
			// Inverse of the mapping in UpdateScrollInfo: Value 19 with 20 rows gives top 0.
			int top = m_Parent.m_VScrollBar.Value - DisplayLines + 1;
			if(top < 0) top = 0;
			this.TopShowLine = top;
			PaintScroll();
		}
		/// <summary>
		/// PaintLine fills every row's background itself, so the default erase is skipped.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// None //
		}

		/// <summary>
		/// The arrow keys move through the links and posts, so they reach the key handlers instead
		/// of moving the focus.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Taking focus on a click lets the arrow keys reach this control.
			if(!Focused) Focus();
			base.OnMouseDown(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			m_ClientRectangle = ClientRectangle;
			ScrollBar vsb = m_Parent.m_VScrollBar;

			// Re-derives the line index from the stored post before the scroll range is rebuilt.
			m_Dat.ResToShowLine(m_Position);
			UpdateScrollInfo();
			
			if(this.TopShowLine > vsb.Maximum){
				this.TopShowLine = vsb.Maximum;
			}
			
			base.Invalidate();
		}
	}
}
