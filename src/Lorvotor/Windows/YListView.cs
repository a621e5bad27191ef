/*
 * Wraps a YListViewInternal list in an auto-scrolling Panel, with a separate VScrollBar beside the
 * panel that is handed to the inner list, and forwards nearly all properties and methods to that
 * inner list. Horizontal scrolling moves the panel's AutoScrollPosition, while vertical scrolling
 * belongs to the inner list through the shared scrollbar. ResizeInternal runs on every resize and
 * Refresh; it decides which scrollbars are needed from the item count, item height and line width,
 * then sizes the panel and the list. Item click, selection and key events from the inner list are
 * raised again from this control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Lorvotor.Common;

namespace Lorvotor.Windows
{
	public class YListView : Control
	{
		private YListViewInternal m_ListView;
		/// <summary>
		/// Default horizontal step, in pixels, for ScrollHorizontal.
		/// </summary>
		private const int defaultSmallChange = 16 * 2;
		private int m_SmallChange = defaultSmallChange;
		private Panel m_Panel;
		private VScrollBar m_VScrollBar;

		public int ItemHeight { get { return m_ListView.ItemHeight; } }
		public YListViewItemCollection Items
		{
			get
			{
				return m_ListView.Items;
			}
			set
			{
				m_ListView.Items = value;
			}
		}
		public Color OddColor
		{
			get
			{
				return m_ListView.OddColor;
			}
			set
			{
				m_ListView.OddColor = value;
			}
		}
		public Color SelectedForeColor
		{
			get
			{
				return m_ListView.SelectedForeColor;
			}
			set
			{
				m_ListView.SelectedForeColor = value;
			}
		}
		public Color SelectedBackColor
		{
			get
			{
				return m_ListView.SelectedBackColor;
			}
			set
			{
				m_ListView.SelectedBackColor = value;
			}
		}
		public int SelectedIndex
		{
			get
			{
				return m_ListView.SelectedIndex;
			}
			set
			{
				m_ListView.SelectedIndex = value;
			}
		}
		public int TopIndex
		{
			get
			{
				return m_ListView.TopIndex;
			}
			set
			{
				m_ListView.TopIndex = value;
			}
		}
		public YColumnHeaderCollection Columns
		{
			get
			{
				return m_ListView.Columns;
			}
		}
		public YListViewItem FocusedItem
		{
			get
			{
				return m_ListView.FocusedItem;
			}
			set
			{
				m_ListView.FocusedItem = value;
			}
		}
		public int FocusedIndex
		{
			get
			{
				return m_ListView.FocusedIndex;
			}
			set
			{
				m_ListView.FocusedIndex = value;
			}
		}
		public bool FullRowSelect
		{
			get
			{
				return m_ListView.FullRowSelect;
			}
			set
			{
				m_ListView.FullRowSelect = value;
			}
		}
		public bool GridLines
		{
			get
			{
				return m_ListView.GridLines;
			}
			set
			{
				m_ListView.GridLines = value;
			}
		}
		public ColumnHeaderStyle HeaderStyle
		{
			get
			{
				return m_ListView.HeaderStyle;
			}
			set
			{
				m_ListView.HeaderStyle = value;
			}
		}
		public YImageList ImageList
		{
			get
			{
				return m_ListView.ImageList;
			}
			set
			{
				m_ListView.ImageList = value;
			}
		}
		public bool Scrollable
		{
			get
			{
				return m_ListView.Scrollable;
			}
			set
			{
				m_ListView.Scrollable = value;
			}
		}
		public YListViewItem SelectedItem
		{
			get
			{
				return m_ListView.SelectedItem;
			}
			set
			{
				m_ListView.SelectedItem = value;
			}
		}
		public YListViewItem TopItem
		{
			get
			{
				return m_ListView.TopItem;
			}
			set
			{
				m_ListView.TopItem = value;
			}
		}
		public int DisplayLines
		{
			get
			{
				return m_ListView.DisplayLines;
			}
		}
		public int LineWidth
		{
			get
			{
				return m_ListView.LineWidth;
			}
		}
		public int Margine
		{
			get
			{
				return m_ListView.Margine;
			}
			set
			{
				m_ListView.Margine = value;
			}
		}
		public override Font Font
		{
			get
			{
				return m_ListView.Font;
			}
			set
			{
				m_ListView.Font = value;
			}
		}
		public override Color ForeColor
		{
			get
			{
				return m_ListView.ForeColor;
			}
			set
			{
				m_ListView.ForeColor = value;
			}
		}
		public override Color BackColor
		{
			get
			{
				return m_ListView.BackColor;
			}
			set
			{
				m_ListView.BackColor = value;
			}
		}
		/// <summary>
		/// True when the inner list is wider than the panel, which is when the panel has horizontal
		/// content to scroll.
		/// </summary>
		public bool HScrollBarVisible
		{
			get
			{
				return m_ListView.Width > m_Panel.Width;
			}
		}

		public int SmallChange
		{
			get
			{
				return m_SmallChange;
			}
			set
			{
				m_SmallChange = value;
			}
		}

		public event EventHandler ItemClicked;
		public event EventHandler ItemSelected;

		public YListView()
		{
			this.m_ListView = new YListViewInternal(this);

			m_Panel = new Panel();
			m_Panel.AutoScroll = true;

			m_VScrollBar = new VScrollBar();
			m_VScrollBar.Visible = false;
			// Only the 96 DPI case sets the scrollbar width to the system metric here; the 192 DPI
			// case is set in m_ListView_HandleCreated, and other DPI values keep the default
			// width.
			if(!Util.InDesigner)
			{
				int dpix = Win32.GetDeviceCaps(IntPtr.Zero, Win32.LOGPIXELSX);
				int width = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);
				if(dpix == 96)
				{
					m_VScrollBar.Width = width;
				}
			}
			this.Controls.Add(m_VScrollBar);
			this.Controls.Add(m_Panel);
			m_ListView.Location = new Point(0, 0);
			m_ListView.Height = this.m_Panel.Height;
			m_ListView.VScrollBar = this.m_VScrollBar;
			m_ListView.Size = m_Panel.Size;
			m_Panel.Controls.Add(m_ListView);


			if(!Util.InDesigner)
			{
				m_ListView.KeyDown += new KeyEventHandler(m_ListView_KeyDown);
				m_ListView.ItemClicked += new EventHandler(this.m_ListView_ItemClicked);
				m_ListView.ItemSelected += new EventHandler(this.m_ListView_ItemSelected);
				m_ListView.HandleCreated += new EventHandler(m_ListView_HandleCreated);
				// Associating a null input context detaches the IME from this control, the panel
				// and the list. Reading each Handle creates that window if it does not exist yet.
				Lorvotor.Common.ImeManager.ImmAssociateContext(this.Handle, IntPtr.Zero);
				Lorvotor.Common.ImeManager.ImmAssociateContext(this.m_Panel.Handle,IntPtr.Zero);
				Lorvotor.Common.ImeManager.ImmAssociateContext(this.m_ListView.Handle,IntPtr.Zero);
			}

		}

		public void Scroll(int lines, bool bSelect, bool bIgnoreBorder)
		{
			m_ListView.Scroll(lines, bSelect, bIgnoreBorder);
		}

		public void ScrollHorizontal(bool bRight)
		{
			// AutoScrollPosition reads back as negative offsets but is set with positive ones,
			// hence the sign flips. With a read X of -64 and SmallChange 32, moving right sets 96
			// and moving left sets 32; the vertical position stays as it is.
			if(!HScrollBarVisible)return;

			if(bRight)
			{
				Point pt = m_Panel.AutoScrollPosition;
				Point pt2 = new Point(SmallChange-pt.X, -pt.Y);
				m_Panel.AutoScrollPosition = pt2;
			}else
			{
				Point pt = m_Panel.AutoScrollPosition;
				Point pt2 = new Point(-pt.X-SmallChange, -pt.Y);
				m_Panel.AutoScrollPosition = pt2;
			}
		}

		void m_ListView_HandleCreated(object sender, EventArgs e)
		{
			if(!Util.InDesigner)
			{
				int dpix = Win32.GetDeviceCaps(IntPtr.Zero, Win32.LOGPIXELSX);
				int width = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);
				if(dpix == 192)
				{
					m_VScrollBar.Width = width;
				}
			}
		}

		void m_ListView_ItemClicked(object sender, EventArgs e)
		{
			if(ItemClicked != null)
			{
				ItemClicked(sender, e);
			}
		}

		void m_ListView_ItemSelected(object sender, EventArgs e)
		{
			if(ItemSelected != null)
			{
				ItemSelected(sender, e);
			}
		}

		void m_ListView_KeyDown(object sender, KeyEventArgs e)
		{
			this.OnKeyDown(e);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			ResizeInternal();
		}
		internal void ResizeInternal()
		{
			// Focus is read before anything is resized and given back to the inner list at the end
			// if it had it.
			bool focused = m_ListView.Focused;
			int hscrw = Win32.GetSystemMetrics(Win32.SM_CYHSCROLL);
			int vscrw = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);

			int panelWidth = m_Panel.Width;
			int panelHeight = m_Panel.Height;
			bool hscr = Width < m_ListView.LineWidth;
			// c is the full content height: one row per item, plus one more for the header unless
			// HeaderStyle is None.
			int c = m_ListView.Items.Count * m_ListView.ItemHeight;
			if(m_ListView.HeaderStyle != ColumnHeaderStyle.None)
			{
				c += m_ListView.ItemHeight;
			}
			int tHeight = Height;
			if(hscr)
			{
				tHeight -= hscrw;
			}
			bool vscr = tHeight < c;
			// A vertical bar takes vscrw pixels of width, which may push the lines past the
			// visible width and so call for a horizontal bar, which in turn takes height; both
			// checks are redone once. Example: Width 240, LineWidth 230 and vscrw 13 give 227 <
			// 230, so the horizontal bar appears and tHeight shrinks.
			if(vscr && !hscr)
			{
				hscr = Width - vscrw < m_ListView.LineWidth;
				if(hscr)
				{
					tHeight -= hscrw;
				}
				vscr = tHeight < c;
			}
			int vw = Width;
			if(vscr)
			{
				m_VScrollBar.Visible = true;
				m_VScrollBar.Height = this.Height - (hscr ? hscrw : 0);
				vw -= vscrw;
			}else
			{
				m_VScrollBar.Visible = false;
			}

			// The panel and list are resized only when the panel's size no longer matches; the
			// list is never made narrower than LineWidth here.
			if(panelHeight != Height || panelWidth != vw)
			{
				m_Panel.Size = new Size(vw, this.Height);
				Size sz = new Size(vw, tHeight);
				if(m_ListView.LineWidth > sz.Width)sz.Width = m_ListView.LineWidth;
				// Setting the size to zero first makes the assignment of sz always a real size
				// change, even when sz equals the current size.
				m_ListView.Size = new Size(0, 0);
				m_ListView.Size = sz;
			}

			// The list's width ends up equal to LineWidth whatever size was set above.
			if(m_ListView.Width != m_ListView.LineWidth)
			{
				m_ListView.Width = m_ListView.LineWidth;
			}

			// When the horizontal bar is shown, the list is shortened by that bar's height.
			if(hscr)
			{
				m_ListView.Height = m_Panel.Height - hscrw;
			}else
			{
				m_ListView.Height = m_Panel.Height;
			}

			m_ListView.UpdateScrollInfo();
			if(focused)
			{
				m_ListView.Focus();
			}

		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			m_ListView.Focus();
		}

		/// <summary>
		/// The inner list takes focus before any MouseDown handlers run.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			m_ListView.Focus();
			base.OnMouseDown(e);
		}
		public void AddRange(IEnumerable<YListViewItem> list)
		{
			this.Items.AddRange(list);
		}
		public override void Refresh()
		{
			base.Refresh();
			ResizeInternal();
			this.Invalidate();
		}
		/// <summary>
		/// sortIndex is only checked against Columns.Count; the order comes entirely from comparer.
		/// An out-of-range index or a null comparer leaves the items as they are.
		/// </summary>
		public void Sort(int sortIndex, IComparer<YListViewItem> comparer)
		{
			if(sortIndex <0 || sortIndex >= this.Columns.Count)return;
			if(comparer == null)return;

			Items.Sort(comparer);
			this.Refresh();

		}

		/// <summary>
		/// Collects the indexes of the visible rows, from TopIndex for DisplayLines rows, stopping
		/// at the last item. TopIndex 10, DisplayLines 8 and 14 items give 10 to 13; with no rows,
		/// nothing is updated.
		/// </summary>
		public void UpdateAllItems()
		{
			List<int> invalidItemIndexes = new List<int>();
			for (int i = TopIndex; i < TopIndex + DisplayLines; i++)
			{
				if (i >= Items.Count)
					break;
				invalidItemIndexes.Add(i);
			}
			if (invalidItemIndexes.Count > 0)
				UpdateItem(invalidItemIndexes.ToArray());
		}
		public void UpdateItem(params int[] indexes)
		{
			m_ListView.UpdateItem(indexes);
		}
		public bool IsVisible(int index)
		{
			return m_ListView.IsVisible(index);
		}
		/// <summary>
		/// When called from another thread, the call is sent to the inner list's UI thread with
		/// Invoke, which waits for it to finish; EndUpdate does the same.
		/// </summary>
		public void BeginUpdate()
		{
			if(m_ListView.InvokeRequired)
			{
				m_ListView.Invoke(new NoParamDelegate(m_ListView.BeginUpdate));
			}else
			{
				m_ListView.BeginUpdate();
			}
		}
		public void EndUpdate()
		{
			if(m_ListView.InvokeRequired)
			{
				m_ListView.Invoke(new NoParamDelegate(m_ListView.EndUpdate));
			}else
			{
				m_ListView.EndUpdate();
			}
		}
		public YListViewItem GetItemAt(Point p)
		{
			return m_ListView.GetItemAt(p);
		}
		public void EnsureVisible(int index)
		{
			m_ListView.EnsureVisible(index);
		}
		public void FitColumn(params int[] indexes)
		{
			m_ListView.FitColumn(indexes);
		}
		/// <summary>
		/// ItemAdded and ItemRemoved pass item-collection change notices on to the inner list.
		/// </summary>
		internal void ItemAdded(int index, int count)
		{
			m_ListView.ItemAdded(index, count);
		}
		internal void ItemRemoved(int index, int count)
		{
			m_ListView.ItemRemoved(index, count);
		}
	}
}
