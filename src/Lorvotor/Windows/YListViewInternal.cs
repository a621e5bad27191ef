/*
 * Draws and drives the body of a YListView: a header row, fixed-height item rows with odd-row
 * striping and selection colours, and a vertical scroll bar supplied by the owner. Selection and
 * the top visible row are held as two indexes, m_SelectedIndex and m_TopIndex. Changing either one
 * repaints only the affected rows. Moving the top row copies the rows already painted with BitBlt
 * and paints only the rows it exposes. The scroll bar's value is kept at the index of the bottom
 * visible row, and m_fDisableScroll blocks its ValueChanged handler while the code sets that value
 * itself. ItemAdded and ItemRemoved react to list changes but do nothing between BeginUpdate and
 * EndUpdate, and those two must be paired because BeginUpdate hides the control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Lorvotor.Common;

namespace Lorvotor.Windows
{
    internal class YListViewInternal : Control
    {
        /// <summary>
        /// The owning YListView. Its Width places the scroll bar, and its ResizeInternal lays the
        /// control out again after bulk changes or column fitting.
        /// </summary>
        YListView m_Root;
        /// <summary>
        /// Height in pixels of one row; the header row uses it too. The Font setter recomputes it,
        /// so this starting value holds only until the constructor assigns a font.
        /// </summary>
        int m_ItemHeight = 14;
        public int ItemHeight
        {
            get { return m_ItemHeight; }
        }

        VScrollBar m_VScrollBar;
        public VScrollBar VScrollBar
        {
            get { return m_VScrollBar; }
            // Moves the ValueChanged handler from the old bar to the new one, so a replaced bar
            // stops scrolling this list. The value must not be null, since the handler is attached
            // to it at once.
            set
            {
                if (m_VScrollBar != null)
                    m_VScrollBar.ValueChanged -= new EventHandler(m_VScrollBar_ValueChanged);
                m_VScrollBar = value;
                m_VScrollBar.ValueChanged += new EventHandler(m_VScrollBar_ValueChanged);
            }
        }

        private YColumnHeaderCollection m_Columns = new YColumnHeaderCollection();
        private YListViewItemCollection m_Items = new YListViewItemCollection();
        private Color m_OddColor;
        private Color m_SelectedBackColor;
        private Color m_SelectedForeColor;
        private int m_SelectedIndex;
        private int m_TopIndex;
        private bool m_FullRowSelect;
        private bool m_GridLines;
        private ColumnHeaderStyle m_HeaderStyle;
        private YImageList m_ImageList;
        private bool m_Scrollable = true;
        /// <summary>
        /// Top index as last painted. PaintScroll compares it with m_TopIndex to find how many rows
        /// to shift.
        /// </summary>
        private int m_OldTopItemIndex;
        /// <summary>
        /// Row count at the last paint. OnPaint chooses how to build its PaintInfo by whether this
        /// has changed.
        /// </summary>
        private int m_OldDisplayLines;

        /// <summary>
        /// True between BeginUpdate and EndUpdate. While it is set, ItemAdded and ItemRemoved do
        /// nothing, and EndUpdate lays out and repaints once.
        /// </summary>
        private volatile bool m_fUpdating = false;
        private bool m_ShowItemToolTip = false;
        private bool m_ImeStatus = false;
        /// <summary>
        /// Pixel padding around cell text on each side. It enters both the row height and the
        /// widths that FitColumn computes.
        /// </summary>
        private int m_Margine = 2;

        /// <summary>
        /// Lets the SelectedIndex setter repaint rows through Invoke when it runs off the UI
        /// thread.
        /// </summary>
        private delegate void UpdateItemDelegate(params int[] list);

        public YListViewItemCollection Items
        {
            get { return m_Items; }
            set { m_Items = value; }
        }

        public Color OddColor
        {
            get { return m_OddColor; }
            set { m_OddColor = value; }
        }

        public Color SelectedForeColor
        {
            get { return m_SelectedForeColor; }
            set { m_SelectedForeColor = value; }
        }

        public Color SelectedBackColor
        {
            get { return m_SelectedBackColor; }
            set { m_SelectedBackColor = value; }
        }

        public int SelectedIndex
        {
            // Clamps the value into the item range, upper bound first and then 0, so with no items
            // the result is 0. With 12 items, 20 becomes 11 and -4 becomes 0.
            set 
            {
                int old_index = m_SelectedIndex;
                m_SelectedIndex = value;
                if (m_SelectedIndex >= Items.Count)
                    m_SelectedIndex = Items.Count - 1;
                if (m_SelectedIndex < 0)
                    m_SelectedIndex = 0;

                if (old_index != m_SelectedIndex)
                {
                    // The outer array is Invoke's argument list, so the delegate receives the
                    // inner two-element array as its params list and repaints the new and old rows
                    // on the UI thread.
                    if (InvokeRequired)
                        Invoke(new UpdateItemDelegate(UpdateItem), new int[][] { new int[] { m_SelectedIndex, old_index } });
                    else
                        UpdateItem(m_SelectedIndex, old_index);

                    // ItemSelected fires only when the index really changed and points at an item.
                    if (SelectedItem != null)
                        OnItemSelected(SelectedItem, new EventArgs());
                }
            }
            get { return m_SelectedIndex; }
        }

        public int TopIndex
        {
            get { return m_TopIndex; }
            set 
            {
                // The scroll bar is not touched here. PaintScroll moves the painted pixels, and
                // callers such as EnsureVisible bring the bar in line.
                m_TopIndex = value;
                PaintScroll();
            }
        }

        public YColumnHeaderCollection Columns
        {
            get { return m_Columns; }
        }

        public YListViewItem FocusedItem
        {
            get
            {
                // Reports the selection only while this control has input focus, and null
                // otherwise. FocusedIndex gives -1 in the same case.
                if (Focused)
                    return SelectedItem;
                return null;
            }
            set
            {
                // Takes focus before selecting.
                if (!Focused)
                    Focus();
                SelectedItem = value;
            }
        }

        public int FocusedIndex
        {
            get
            {
                if (Focused)
                    return SelectedIndex;
                return -1;
            }
            set
            {
                if (!Focused)
                    Focus();
                SelectedIndex = value;
            }
        }

        public bool FullRowSelect
        {
            get { return m_FullRowSelect; }
            set 
            { 
                m_FullRowSelect = value;
                // Only the selected row is repainted.
                UpdateItem(m_SelectedIndex);
            }
        }

        public bool GridLines
        {
            get { return m_GridLines; }
            set 
            { 
                m_GridLines = value;
                Invalidate();
            }
        }

        public ColumnHeaderStyle HeaderStyle
        {
            get { return m_HeaderStyle; }
            set 
            { 
                // Only stores the style; nothing is repainted here. DisplayLines, GetItemAt and
                // the paint code read it on their next use.
                m_HeaderStyle = value;
            }
        }

        public YImageList ImageList
        {
            get { return m_ImageList; }
            set { m_ImageList = value; }
        }

        public bool Scrollable
        {
            get { return m_Scrollable; }
            set { m_Scrollable = value; }
        }

        public YListViewItem SelectedItem
        {
            get
            {
                if (m_SelectedIndex == -1)
                    return null;
                if (Items.Count <= m_SelectedIndex)
                    return null;
                return Items[m_SelectedIndex];
            }
            set
            {
                int old_index = m_SelectedIndex;
                // Null, or an item not in the list, clears the selection to -1, which the getter
                // maps to null.
                if (value == null || !Items.Contains(value))
                    m_SelectedIndex = -1;
                else
                    m_SelectedIndex = Items.IndexOf(value);

                if (old_index != m_SelectedIndex)
                {
                    // Repaints both rows. An index of -1 is dropped by IsVisible, since it lies
                    // above any top index of 0 or more.
                    UpdateItem(new int[] { old_index, m_SelectedIndex });
                    if (SelectedItem != null)
                        OnItemSelected(SelectedItem, new EventArgs());
            }
        }
        }

        public YListViewItem TopItem
        {
            get
            {
                if (m_TopIndex == -1)
                    return null;
                if (m_TopIndex >= Items.Count)
                    return null;
                return Items[m_TopIndex];
            }
            set
            {
                // A null or unknown item leaves the top row unchanged.
                if (value == null || !Items.Contains(value))
                    return;
                TopIndex = Items.IndexOf(value);
            }
        }

        public int DisplayLines
        {
            get 
            {
				// Counts the whole rows that fit, less one when the header takes the first row. A
				// 150-pixel client with 15-pixel rows gives 10 rows, or 9 with a header.
				int display_lines = ClientSize.Height / ItemHeight;
                if (HeaderStyle != ColumnHeaderStyle.None)
					display_lines--;
                return display_lines;
    }
        }

        public int LineWidth
        {
            get
            {
                // Sum of all column widths; zero-width columns add nothing.
                int width = 0;
                foreach (YColumnHeader header in Columns)
                    width += header.Width;
                return width;
            }
        }
        public event EventHandler ItemClicked;
        public event EventHandler ItemSelected;

        public Font Font
        {
            get { return base.Font; }
            set
            {
                // Row height is font height plus the margin above and below plus one pixel. A
                // 16-pixel font with margin 2 gives 21.
                TextMeasure measure = TextMeasure.GetMeasure(value);
                m_ItemHeight = measure.FontHeight + m_Margine * 2 + 1;
                base.Font = value;
            }
        }

        public int Margine
        {
            get { return m_Margine; }
            set 
            { 
                m_Margine = value;
                // Reassigning Font recomputes ItemHeight with the new margin.
                Font = Font; 
            }
        }

        public YListViewInternal(YListView parent)
        {
            m_Root = parent;
            // Both collections point at the outer YListView, not at this control.
            m_Columns.ListView = parent;
            m_Items.ListView = parent;
            Font = new Font("MS UI Gothic", 12, FontStyle.Regular);
            // Set, not inherited: the parent YListView reads its colours from here.
            ForeColor = SystemColors.WindowText;
            BackColor = SystemColors.Window;

            SuspendLayout();
            Controls.Add(m_VScrollBar);
            ResumeLayout();

            m_OddColor = Color.FromArgb(244, 244, 255);
            m_SelectedBackColor = Color.FromArgb(32, 32, 255);
            m_SelectedForeColor = Color.FromArgb(255, 255, 255);

            // Click selects the row under the cursor; the DoubleClick handler does nothing.
            Click +=new EventHandler(YListView_Click);
            DoubleClick += new EventHandler(YListView_DoubleClick);
        }

        internal void UpdateScrollInfo()
        {
            int display_lines = DisplayLines;
            // The bar is shown only when there are more items than whole rows that fit.
            if (Items.Count <= display_lines)
            {
                m_VScrollBar.Visible = false;
            }
            else
            {
                m_VScrollBar.Visible = true;
            }

            if (this.Height != m_VScrollBar.Height)
                m_VScrollBar.Height = this.Height;
            // The bar sits at the owner's right edge, one system scroll-bar width in from it.
            int w = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);
            int left = m_Root.Width - w;
            if (m_VScrollBar.Left != left)
                m_VScrollBar.Location = new Point(left, 0);

            // One click moves one row and one page moves one screen of rows. Minimum, Maximum and
            // Value are all offset by display_lines - 1, so the value is the index of the bottom
            // visible row.
            m_VScrollBar.SmallChange = 1;
            m_VScrollBar.LargeChange = display_lines;
            m_VScrollBar.Minimum = display_lines - 1;
            // Example: 10 rows and 50 items give Minimum 9, Maximum 58 and LargeChange 10. The
            // highest reachable value is 58 - 10 + 1 = 49, which puts the top at item 40.
            // With fewer items than rows Maximum stays at Minimum. A top index with no item (a list
            // just cleared) puts the value at Minimum, so it stays in range.
            m_VScrollBar.Maximum = Math.Max(Items.Count - 1, 0) + display_lines - 1;
            // Suppresses m_VScrollBar_ValueChanged, so setting the value here does not feed back
            // into Scroll.
            m_fDisableScroll = true;
            m_VScrollBar.Value = m_TopIndex < 0 || m_TopIndex >= Items.Count ? display_lines - 1 : m_TopIndex + display_lines - 1;
            m_fDisableScroll = false;
        }

        internal void UpdateScrollPosition()
        {
            m_fDisableScroll = true;
            int display_lines = DisplayLines;
            // Uses the same mapping as UpdateScrollInfo: a top of 40 with 10 rows gives a value of
            // 49.
            m_VScrollBar.Value = m_TopIndex + display_lines - 1;
            m_fDisableScroll = false;
        }

        public void UpdateItem(int index)
        {
            // A call with one int picks this overload over the params one. It skips rows that are
            // off screen and passes true to PaintItem, where the params overload passes false.
            if (IsVisible(index))
            {
                PaintInfo pi = new PaintInfo(this);
                PaintItem(pi, index, true);
                pi.Dispose();
            }
        }

        public void UpdateItem(params int[] indexes)
        {
            PaintInfo pi = new PaintInfo(this);

            foreach (int value in indexes)
            {
                if (IsVisible(value))
                {
                    PaintItem(pi, value, false);
                }
            }

            pi.Dispose();
        }

        internal void ItemAdded(int index, int count)
        {
            // Repaints only the inserted rows that are on screen, then recounts the scroll range.
            if (!m_fUpdating)
            {
                List<int> list = new List<int>();
                for (int i = index; i < index + count; i++)
                {
                    if (IsVisible(i))
                        list.Add(i);
                }
                UpdateItem(list.ToArray());

                UpdateScrollInfo();
            }
        }

        internal void ItemRemoved(int index, int count)
        {
            if (!m_fUpdating)
            {
                // Pulls the selection back onto the last item when a removal left it past the end.
                if (SelectedIndex >= Items.Count)
                    SelectedIndex = Items.Count - 1;
                UpdateScrollInfo();
            }
        }

        public bool IsVisible(int index)
        {
            // A negative top index shows nothing.
            if (m_TopIndex < 0)
                return false;
            int display_lines = DisplayLines;
            // Visible rows run from the top index up to, but not including, top plus DisplayLines.
            // A top of 5 with 10 rows covers items 5 to 14.
            if (m_TopIndex <= index && index < m_TopIndex + display_lines)
                return true;
            return false;
        }

        public void BeginUpdate()
        {
            // Hiding the control stops painting during bulk changes, so EndUpdate must follow to
            // show it again.
            Visible = false;
            m_fUpdating = true;
        }

        public void EndUpdate()
        {
            m_fUpdating = false;
            if (SelectedIndex >= Items.Count)
                SelectedIndex = Items.Count - 1;
            m_Root.ResizeInternal();
            Invalidate();
            Visible = true;
        }

        public YListViewItem GetItemAt(Point p)
        {
            int y = p.Y;
            // The header takes the first ItemHeight pixels, so points inside it return null. With
            // a header and 20-pixel rows, y 65 becomes 45, which is row 2 and so item top + 2.
            if (HeaderStyle != ColumnHeaderStyle.None)
                y -= ItemHeight;
            if (y < 0)
                return null;

            int index = y / ItemHeight;
            // Points below the last whole row, or on rows past the last item, give null.
            if (index < DisplayLines)
            {
                index += m_TopIndex;
                if (index < Items.Count)
                    return Items[index];
            }
            return null;
        }

        public void EnsureVisible(int index)
        {
            // An index above the top becomes the new top.
            if (index < m_TopIndex)
            {
                TopIndex = index;
                // Skipped while Scroll is moving the selection, since Scroll sets the bar itself
                // at the end.
                if (!m_fDisableScroll)
                    UpdateScrollPosition();
                return;
            }
            int display_lines = DisplayLines;
            if (index >= m_TopIndex + display_lines)
            {
                // An index below the screen becomes the bottom row. With 10 rows and a top of 0,
                // index 15 gives a top of 6.
                int new_top_index = index - display_lines + 1;
                if (new_top_index < 0)
                    new_top_index = 0;
                TopIndex = new_top_index;
            }
            if (!m_fDisableScroll)
                UpdateScrollPosition();
        }

        /// <summary>
        /// Left empty so the background is not erased before OnPaint. OnPaint fills the rows and
        /// the space below them itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }


        protected override void OnPaint(PaintEventArgs pe)
        {
            PaintInfo pi = null;
            // When the row count has changed since the last paint, the PaintInfo is built on the
            // control instead of on the event's Graphics.
            if (m_OldDisplayLines == DisplayLines)
            {
                pi = new PaintInfo(pe.Graphics);
            }
            else
            {
                pi = new PaintInfo(this);
            }

            m_OldDisplayLines = DisplayLines;
            Rectangle rect = ClientRectangle;

            // ヘッダの描画
            if (HeaderStyle != ColumnHeaderStyle.None)
                PaintHeader(pi);

			int display_lines = DisplayLines;

            // アイテムの描画
			for (int i = 0; i < display_lines; i++)
				PaintItem(pi, m_TopIndex + i, pe == null);

			int y = ItemHeight * display_lines;
            if (HeaderStyle != ColumnHeaderStyle.None)
                y += ItemHeight;
            
			// 枠外
            Rectangle rc = new Rectangle(rect.Left, y, rect.Width, rect.Bottom - y);
            // The fill goes through the HDC, which the paint event's clip does not limit; the
            // Graphics itself is busy while its HDC is out.
            pi.FillRect(rc, BackColor);

            pi.Dispose();
            // Recorded so the next PaintScroll shifts from what was just painted.
            m_OldTopItemIndex = m_TopIndex;
        }

        private void PaintHeader(PaintInfo pi)
        {
            Rectangle r = ClientRectangle;
            r.Height = ItemHeight;
            int left = r.Left;

            pi.FillRect(r, SystemColors.Control);
            // Draws a line in ControlText along the header's bottom pixel row. Each column then
            // gets a dark separator at its right edge.
            pi.FillRect(r.Left, ItemHeight - 1, r.Width, 1, SystemColors.ControlText);
            foreach (YColumnHeader header in Columns)
            {
                // Zero-width columns draw nothing and do not advance the x position.
                if (header.Width != 0)
                {
                    pi.FillRect(left + header.Width - 1, 1, 1, ItemHeight - 3, SystemColors.ControlDarkDark);
                    // The text box starts one pixel in and is three pixels narrower than the
                    // column, so it stays clear of the separator.
                    Rectangle rc = new Rectangle(left + 1, 0, header.Width - 3, ItemHeight - 1);

                    // A flag value of 0 means left and top aligned; only the other alignments add
                    // bits.
                    uint DT_FLAG = 0;
                    switch (header.TextAlign)
                    {
						case HorizontalAlignment.Center: DT_FLAG |= Win32.DT_CENTER; break;
						case HorizontalAlignment.Left: break;
						case HorizontalAlignment.Right: DT_FLAG |= Win32.DT_RIGHT; break;
                    }
                    switch (header.TextVAlign)
                    {
						case VerticalAlignment.Bottom: DT_FLAG |= Win32.DT_BOTTOM; break;
						case VerticalAlignment.Center: DT_FLAG |= Win32.DT_VCENTER; break;
						case VerticalAlignment.Top: break;
                    }
                    pi.DrawTextEx(header.Text, rc, Font, SystemColors.ControlText, SystemColors.Control, Margine, DT_FLAG);

                    left += header.Width;
                }
            }
        }
        private void PaintItem(PaintInfo p, int index, bool is_invalidate)
        {
            if (index  < 0)
                return;

			// Row position counts from the top index. With a header and 20-pixel rows, index 12 at
			// a top of 10 lands at y 60.
			int index2 = index- m_TopIndex;
            int y = index2 * ItemHeight;
            if (HeaderStyle != ColumnHeaderStyle.None)
                y += ItemHeight;

            // ClientRectangle 枠外
            Rectangle rect = ClientRectangle;
            // Rows that start at or below the client bottom are skipped.
            if (rect.Bottom <= y)
                return;

            // 背景
            Color back_color = BackColor;
            // The selection colour wins over striping. Striping follows the item index, not the
            // screen row, so the stripes move with the items when the list scrolls.
            if (index == m_SelectedIndex)
                back_color = SelectedBackColor;
            else if (index % 2 != 0)
                back_color = OddColor;

            // Slots past the last item are filled with the row's background colour so no old
            // content is left there.
            if (index >= Items.Count)
            {
                p.FillRect(0, y, ClientRectangle.Width, ItemHeight, back_color);
                return;
            }

            YListViewItem item = Items[index];
            
            int left = ClientRectangle.X;
            // With grid lines each cell is one pixel narrower and shorter, so text and fill stop
            // short of the lines drawn at its right and bottom edges.
            int ext = GridLines ? 1 : 0;
            Color fore_color = index == m_SelectedIndex ? SelectedForeColor : ForeColor;

            for (int i = 0; i < Columns.Count; i++)
            {
                YColumnHeader sub_header = Columns[i];
                if (sub_header.Width != 0)
                {
                    if (GridLines)
                    {
                        p.FillRect(left + sub_header.Width - 1, y, 1, ItemHeight, SystemColors.ControlDark);
                        p.FillRect(left, y + ItemHeight - 1, sub_header.Width, 1, SystemColors.ControlDark);
                    }
                    // An item with fewer sub-items than columns gets plain filled cells for the
                    // remaining columns.
                    if (item.SubItems.Count > i)
                    {
                        YListViewSubItem subItem = item.SubItems[i];

                        Rectangle rc = new Rectangle(left, y, sub_header.Width - ext, ItemHeight - ext);

                        uint DT_FLAG = 0;
						DT_FLAG |= 0x00008000/*DT_END_ELLIPSIS*/;

                        switch (sub_header.TextAlign)
                        {
							case HorizontalAlignment.Center: DT_FLAG |= Win32.DT_CENTER; break;
							case HorizontalAlignment.Left: break;
							case HorizontalAlignment.Right: DT_FLAG |= Win32.DT_RIGHT; break;
                        }
                        switch (sub_header.TextVAlign)
                        {
							case VerticalAlignment.Bottom: DT_FLAG |= Win32.DT_BOTTOM; break;
							case VerticalAlignment.Center: DT_FLAG |= Win32.DT_VCENTER; break;
							case VerticalAlignment.Top: break;
                        }
                        
                        p.DrawTextEx(subItem.Text, rc, Font, fore_color, back_color, Margine, DT_FLAG);
                    }
                    else
                    {
                        Rectangle rc = new Rectangle(left, y, sub_header.Width - ext, ItemHeight - ext);
                        p.FillRect(rc, back_color);
                    }
					left += sub_header.Width;
				}
				}
			}

        // 上下にスクロール
        private void PaintScroll()
        {
            // A shift of a full screen or more leaves nothing to copy, so the whole control is
            // invalidated instead.
            int lines = DisplayLines;
            if (m_OldTopItemIndex < m_TopIndex)
            {
                // 下方向にスクロール

                int move_lines = m_TopIndex - m_OldTopItemIndex;
                if (move_lines >= lines)
                {
                    Invalidate();
                    return;
                }

                // 画面の下方にスクロール

                PaintInfo p = new PaintInfo(this);
                IntPtr hDC = p.m_hDC;
                int top = this.ClientRectangle.Top;
                // The copy area starts below the header, so the header is never moved.
                if (HeaderStyle != ColumnHeaderStyle.None)
                    top += ItemHeight;

                // Scrolling down copies the rows that stay on screen up by move_lines rows within
                // the same DC. With 10 rows, an old top of 5 and a new top of 8, items 15 to 17
                // are then painted into the freed bottom.
                Rectangle r = new Rectangle(this.ClientRectangle.Left, top + move_lines * ItemHeight, this.ClientRectangle.Width, (lines - move_lines) * ItemHeight);
                Win32.BitBlt(hDC, r.Left, top, r.Width, r.Height, hDC, r.Left, r.Top, (uint)Rop.SRCCOPY);

                int nOldEnd = m_TopIndex + lines - move_lines;
                // 空いた個所を再描画
                for (int index = nOldEnd; index < m_TopIndex + lines; index++)
                {
                    PaintItem(p, index, false);
                }
                p.Dispose();
            }
            else if (m_OldTopItemIndex > m_TopIndex)
            {
                // 上方向にスクロール

                int move_lines = m_OldTopItemIndex - m_TopIndex;
                if (move_lines >= lines)
                {
                    Invalidate();
                    return;
                }

                // 画面の上方にスクロール
                PaintInfo p = new PaintInfo(this);
                IntPtr hDC = p.m_hDC;
                int top = this.ClientRectangle.Top;
                if (HeaderStyle != ColumnHeaderStyle.None)
                    top += ItemHeight;
                // Scrolling up copies the surviving rows down instead. With an old top of 8 and a
                // new top of 5, items 5 to 7 are painted into the freed top.
                Rectangle r = new Rectangle(this.ClientRectangle.Left, top, this.ClientRectangle.Width, (lines - move_lines) * ItemHeight);
                Win32.BitBlt(hDC, r.Left, top + move_lines * ItemHeight, r.Width, r.Height, hDC, r.Left, r.Top, (uint)Rop.SRCCOPY);

                int nEnd = m_TopIndex + move_lines;
                // 空いた個所を再描画
                for (int index = m_TopIndex; index < nEnd; index++)
                {
                    PaintItem(p, index, false);
                }
                p.Dispose();
            }
            m_OldTopItemIndex = m_TopIndex;
        }

        void YListView_DoubleClick(object sender, EventArgs e)
        {
        }

        void YListView_Click(object sender, EventArgs e)
        {
            // Click carries no position, so the cursor location at the time of handling is
            // converted to client coordinates. A click off any row keeps the current selection.
            Point pt = MousePosition;
            pt = this.PointToClient(pt);
            YListViewItem item = GetItemAt(pt);
            if (item != null)
            {
                SelectedItem = item;
            }
        }

        private void OnItemClicked(object sender, EventArgs e)
        {
            if (ItemClicked != null)
                ItemClicked(sender, e);
        }
        private void OnItemSelected(object sender, EventArgs e)
        {
            if (ItemSelected != null)
                ItemSelected(sender, e);
        }

        private volatile bool m_fDisableScroll = false;

        void m_VScrollBar_ValueChanged(object sender, EventArgs e)
        {
            if (m_fDisableScroll)
                return;
            // The bar's value is the bottom visible row, so subtracting DisplayLines - 1 gives the
            // wanted top. Scroll receives the difference from the current top and clamps the
            // result to the item range.
            int lines = m_VScrollBar.Value - DisplayLines + 1;
            Scroll(lines - TopIndex, false, false);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
        }
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
        }


        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Clicking takes focus, so FocusedItem and the key handling work after a click.
            if (!Focused)
                Focus();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// The arrow keys move the selection, so they reach OnKeyDown instead of moving the focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Left || keyData == Keys.Right || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            Keys keyCode = e.KeyCode;
            // Enter raises ItemClicked with the selected item as sender. In this class it is the
            // only place ItemClicked is raised; a mouse click only selects.
            if (keyCode == Keys.Enter)
            {
                if (SelectedItem != null)
                    OnItemClicked(SelectedItem, new EventArgs());
            }

            base.OnKeyDown(e);
        }



        /// <summary>
        /// Moves the selection (bSelect) or the top row by a relative number of lines. With
        /// bIgnoreBorder the result wraps: 10 items, selection 1 and -3 lines give 8. Otherwise it
        /// clamps: selection 8 plus 5 lines gives 9.
        /// </summary>
        internal void Scroll(int lines, bool bSelect, bool bIgnoreBorder)
        {
            // With no items there is nothing to move, so the control is only repainted.
            if (Items.Count == 0)
            {
                Invalidate();
                return;
            }

            // Holds off the bar's handler, and EnsureVisible's bar update, while the selection
            // moves. The bar is then set once at the end.
            if (bSelect)
                m_fDisableScroll = true;

            int start = bSelect ? SelectedIndex : TopIndex;
            int new_index = start + lines;
            if (bIgnoreBorder)
            {
                while (new_index < 0)
                    new_index += Items.Count;
                if (new_index >= Items.Count)
                    new_index -= Items.Count;
            }
            else
            {
                if (new_index < 0)
                    new_index = 0;
                if (new_index >= Items.Count)
                    new_index = Items.Count - 1;
            }

            if (bSelect)
            {
                SelectedIndex = new_index;
                if (SelectedIndex != start && !IsVisible(SelectedIndex))
                    EnsureVisible(SelectedIndex);

                m_VScrollBar.Value = TopIndex + DisplayLines - 1;
                m_fDisableScroll = false;
            }
            else
            {
                TopIndex = new_index;
                if (TopIndex != start && !IsVisible(TopIndex))
                    EnsureVisible(TopIndex);
            }
        }

        public void FitColumn(params int[] indexes)
        {
            TextMeasure measure = TextMeasure.GetMeasure(Font);
            foreach (YColumnHeader header in Columns)
            {
                // Only columns whose Index appears in the arguments are resized.
                if (Array.IndexOf<int>(indexes, header.Index) >= 0)
                {
                    int width = 0;

                    int w = measure.MeasureString(header.Text);
                    width = Math.Max(width, w);

                    foreach (YListViewItem item in Items)
                    {
                        // An item that has no sub-item for this column is passed over.
                        if (item.SubItems.Count <= header.Index)
                            continue;
                        w = measure.MeasureString(item.SubItems[header.Index].Text);
                        width = Math.Max(width, w);
                    }
                    // Padding matches the row height: the margin on both sides plus one pixel. A
                    // header 40 pixels wide, a longest cell of 73 and margin 2 give 78.
                    width = width + 2 * Margine + 1;
                    header.Width = width;
                }
            }
            // The owner lays itself out again for the new widths.
            m_Root.ResizeInternal();
        }
    }
}
