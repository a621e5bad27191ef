/*
 * Holds the rows of a YListView together with their cells. Each mutating call on the row
 * collection stamps the owning view onto the items and then reports the changed range to that view
 * through ItemAdded or ItemRemoved, so the view can resize and repaint. Setting a row's ListView
 * pushes the view and the row down to its subitem collection, and from there to every cell. That
 * lets a cell find its column, work out its on-screen rectangle, and ask the view to redraw its
 * row when its image changes. Add, AddRange and Clear marshal onto the view's UI thread when they
 * are called from another thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;   //Importing the interop services to a lib
using System.Drawing;
using System.Windows.Forms;

using Lorvotor.Common;

namespace Lorvotor.Windows
{
	public class YListViewItemCollection : List<YListViewItem>
	{
        YListView m_ListView = null;
        public YListView ListView
        {
            get { return m_ListView; }
            set { m_ListView = value; }
        }

        /// <summary>
        /// The view is assigned before the add so the row's cells already know their view when the
        /// notification arrives.
        /// </summary>
        public new void Add(YListViewItem item)
		{
            item.ListView = this.ListView;
            base.Add (item);

            if (m_ListView != null)
            {
                // Invoke is synchronous, so the view has processed the new row before Add returns.
                // The index passed is Count - 1, the slot the row was just appended to.
                if (m_ListView.InvokeRequired) {
                    m_ListView.Invoke(new ItemAddedDelegate(m_ListView.ItemAdded), new object[] { this.Count - 1, 1 });
                } else {
                    this.ListView.ItemAdded(this.Count - 1, 1);
                }
            }
		}

        /// <param name="list">listは要素数を予め備えている必要がある</param>
        public new void AddRange(IEnumerable<YListViewItem> list)
        {
            // The whole add, not just the notification, runs on the UI thread, so the list and the
            // view change together.
            if (m_ListView.InvokeRequired)
            {
                m_ListView.Invoke(new AddRangeDelegate(this._AddRange), new object[] { list });
            }
            else
            {
                this._AddRange(list);
            }
        }

        delegate void AddRangeDelegate(IEnumerable<YListViewItem> list);
        delegate void ItemAddedDelegate(int index, int count);

        /// <summary>
        /// The input is walked once to stamp the view and count the rows, and then again by
        /// base.AddRange. With 5 rows present and 3 added, Count becomes 8 and the view is told
        /// ItemAdded(5, 3).
        /// </summary>
        void _AddRange(IEnumerable<YListViewItem> list)
        {
            int count = 0;
            int orgCount = this.Count;
            foreach (YListViewItem item in list)
            {
                item.ListView = this.ListView;
                count++;
            }
            base.AddRange(list);

            if (ListView != null)
            {
                this.ListView.ItemAdded(this.Count - count, count);
            }

            // When the list was empty before this call, the first row becomes the selection.
            if (orgCount == 0)
            {
                m_ListView.SelectedIndex = 0;
            }
        }

        public new void Insert(int index, YListViewItem item)
        {
            item.ListView = this.ListView;
            base.Insert(index, item);

            if (ListView != null)
            {
                // The view is told about one new row at the given index, and the rows after it
                // shift down.
                this.ListView.ItemAdded(index, 1);
            }
        }

        public new void InsertRange(int index, IEnumerable<YListViewItem> list)
        {
            int count = 0;
            foreach(YListViewItem item  in list) 
            {
                item.ListView = this.ListView;
                count++;
            }
            base.InsertRange(index, list);

            if (ListView != null)
            {
                this.ListView.ItemAdded(index, count);
            }
        }

        public new void Remove(YListViewItem item)
        {
            // The index must be read before removal, because afterwards IndexOf no longer finds
            // the item.
            int index = this.IndexOf(item);

            base.Remove(item);
            if (this.ListView != null)
            {
                this.ListView.ItemRemoved(index, 1);
            }
        }

        public new void RemoveAt(int index)
        {
            base.RemoveAt(index);

            if (this.ListView != null)
            {
                this.ListView.ItemRemoved(index, 1);
            }
        }

        /// <summary>
        /// 削除した場合はInvalidate
        /// </summary>
        public new int RemoveAll(Predicate<YListViewItem> match)
        {
            // The removed rows need not be contiguous, so no range is reported. Instead the whole
            // view is repainted, and only when at least one row was removed.
            int count = base.RemoveAll(match);
            if (count > 0 && m_ListView != null)
            {
                m_ListView.Invalidate();
            }
            return count;
        }

        public new void RemoveRange(int index, int count)
        {
            base.RemoveRange(index, count);

            if (this.ListView != null)
            {
                this.ListView.ItemRemoved(index, count);
            }
        }

        public new void Clear()
        {
            base.Clear();

            if (ListView != null)
            {
                // BeginInvoke queues the resize and then the repaint in that order, without
                // waiting. On the UI thread both run directly.
                if (m_ListView.InvokeRequired)
                {
                    m_ListView.BeginInvoke(new NoParamDelegate(m_ListView.ResizeInternal));
                    m_ListView.BeginInvoke(new NoParamDelegate(m_ListView.Invalidate));
                }
                else
                {
                    m_ListView.ResizeInternal();
                    m_ListView.Invalidate();
                }
            }
        }
    }

    public class YListViewItem
    {
        YListViewSubItemCollection m_SubItems = new YListViewSubItemCollection();
        YListView m_ListView = null;
        public YListView ListView
        {
            get { return m_ListView; }
            // Pushes the view and this row to the subitem collection, which copies them onto every
            // cell already added.
            set
            {
                m_ListView = value;
                m_SubItems.ListView = value;
                m_SubItems.Item = this;
            }
        }

        public List<YListViewSubItem> SubItems
        {
            get { return m_SubItems;}
        }

        public string Text
        {
            get
            {
                // Reads the first cell. The constructor always adds one, so it exists unless the
                // cells were removed through SubItems.
                return this.SubItems[0].Text;
            }
            set
            {
                // Recreates the first cell when it is missing, so that setting the value cannot
                // index an empty list. ImageIndex, ImageKey and Tag follow the same pattern.
                if (SubItems.Count == 0)
                {
                    SubItems.Add(new YListViewSubItem());
                }
                SubItems[0].Text = value;
            }
        }

        public int ImageIndex
        {
            get
            {
                return SubItems[0].ImageIndex;
            }
            set
            {
                if (SubItems.Count == 0)
                {
                    SubItems.Add(new YListViewSubItem());
                }
                SubItems[0].ImageIndex = value;
            }
        }

        public string ImageKey
        {
            get
            {
                return SubItems[0].ImageKey;
            }
            set
            {
                if (SubItems.Count == 0)
                {
                    SubItems.Add(new YListViewSubItem());
                }
                SubItems[0].ImageKey = value;
            }
        }

        public object Tag
        {
            get
            {
                return SubItems[0].Tag;
            }
            set
            {
                if (SubItems.Count == 0)
                {
                    SubItems.Add(new YListViewSubItem());
                }
                SubItems[0].Tag = value;
            }
        }

        public int Index
        {
            get
            {
                if (ListView == null)
                {
                    return -1;
                }
                // Position in the view's row list, found by a linear search. It is -1 when the row
                // is not attached to a view.
                return ListView.Items.IndexOf(this);
            }
        }

        public Rectangle Bounds
        {
            get
            {
                int index = this.Index;
                // The result is empty when the row is unattached or the view has no top row.
                if (index < 0 || (ListView != null && ListView.TopIndex < 0))
                {
                    return Rectangle.Empty;
                }
                // The result is also empty when the row lies outside the visible window from
                // TopIndex up to TopIndex + DisplayLines - 1.
                if (ListView.TopIndex > index ||
                    index >= ListView.TopIndex + ListView.DisplayLines)
                {
                    return Rectangle.Empty;
                }
                // With TopIndex 10, DisplayLines 8, ItemHeight 20 and index 12, disp is 2, so the
                // row starts 40 pixels below the client top and spans the full client width.
                int disp = index - ListView.TopIndex;
                Rectangle rect = ListView.ClientRectangle;

                return new Rectangle(rect.Left, rect.Top + ListView.ItemHeight * disp, rect.Width, ListView.ItemHeight);
            }
        }

        public YListViewItem(string text)
        {
            SubItems.Add(new YListViewSubItem(text));
        }
    }

    public class YListViewSubItemCollection : List<YListViewSubItem>
    {
        YListView m_ListView = null;
        public YListView ListView
        {
            get { return m_ListView; }
            // Assigning the view also updates every cell already in the collection, so cells added
            // before the row joined a view still get it.
            set
            {
                m_ListView = value;
                foreach (YListViewSubItem item in this)
                {
                    item.ListView = value;
                }
            }
        }

        YListViewItem m_Item = null;
        public YListViewItem Item
        {
            get
            {
                return m_Item;
            }
            set 
            {
                m_Item = value;
                foreach (YListViewSubItem item in this)
                {
                    item.Item = value;
                }
            }
        }

        /// <summary>
        /// Each new cell takes the collection's current view and row, so it can resolve its column
        /// and bounds at once.
        /// </summary>
        public new void Add(YListViewSubItem sub)
        {
            sub.ListView = this.ListView;
            sub.Item = this.Item;

            base.Add(sub);
        }
    }

    public class YListViewSubItem
    {
        YListView m_ListView = null;
        public YListView ListView
        {
            get { return m_ListView; }
            set { m_ListView = value; }
        }

        YListViewItem m_Item = null;
        public YListViewItem Item
        {
            get { return m_Item; }
            set { m_Item = value; }
        }

        string m_Text;
        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        int m_ImageIndex;
        public int ImageIndex
        {
            get { return m_ImageIndex; }
            set
            {
                // -1はフィルム無し
                m_ImageIndex = value;
                // A non-negative index clears the key. It writes the field rather than the
                // ImageKey property, so the two setters do not call each other back and forth.
                if (m_ImageIndex >= 0)
                {
                    m_ImageKey = "";
                }

                // Asks the view to redraw this cell's row. This only happens when the cell is
                // attached to both a view and a row.
                if (ListView != null && Item != null)
                {
                    ListView.UpdateItem(Item.Index);
                }
            }
        }

        string m_ImageKey;
        public string ImageKey
        {
            get { return m_ImageKey; }
            set 
            {
                // Null is stored as an empty string.
                m_ImageKey = (value == null ? string.Empty : value);
                if (m_ImageKey == string.Empty)
                {
                    // An empty key resets the index to -1, and that setter also requests a redraw,
                    // so the row can be redrawn twice. A non-empty key leaves ImageIndex
                    // unchanged.
                    ImageIndex = -1;
                }

                if (ListView != null && Item != null)
                {
                    ListView.UpdateItem(Item.Index);
                }
            }
        }

        Color m_BackColor;
        public Color BackColor
        {
            get
            {
                return m_BackColor;
            }
            set
            {
                m_BackColor = value;
            }
        }

        Color m_ForeColor;
        public Color ForeColor
        {
            get
            {
                return m_ForeColor;
            }
            set
            {
                m_ForeColor = value;
            }
        }

        public Rectangle Bounds
        {
            get
            {
                if (Item == null)
                {
                    return Rectangle.Empty;
                }

                // An empty row rectangle means the row is off screen, and it is returned as is.
                Rectangle rect = Item.Bounds;
                if (rect.IsEmpty)
                {
                    return rect;
                }

                YColumnHeader col = Column;
                if (col == null)
                {
                    return Rectangle.Empty;
                }

                // The row rectangle is narrowed to this cell's column. A row at (0, 40, 240, 20),
                // with a column offset of 160 and a width of 40, gives (160, 40, 40, 20).
                return new Rectangle(rect.Left + col.GetOffset(), rect.Top, col.Width, rect.Height);
            }
        }

        public YListViewSubItem() : this("", -1)
        {
        }

        public YListViewSubItem(string text) : this(text, -1) 
        {
        }

        /// <summary>
        /// Defaults are white background and black text. ImageKey starts as null until it is set.
        /// </summary>
        public YListViewSubItem(string text, int imageIndex)
        {
            m_Text = text;
            m_ImageIndex = imageIndex;
            m_BackColor = Color.White;
            m_ForeColor = Color.Black;
        }

        YColumnHeader m_Column = null;
        public YColumnHeader Column
        {
            get
            {
                if (ListView == null || Item == null)
                {
                    return null;
                }
                int index = ColumnIndex;
                if (index < 0)
                {
                    return null;
                }
                // A row can have more cells than the view has columns. An extra cell has no
                // column, so its bounds are empty.
                if (index >= ListView.Columns.Count)
                {
                    return null;
                }
                return ListView.Columns[ColumnIndex];
            }
        }

        public int ColumnIndex
        {
            get
            {
                if (Item == null)
                {
                    return -1;
                }
                // The column number is the cell's position among its row's cells, found by a
                // linear search.
                return Item.SubItems.IndexOf(this);
            }
        }

        object m_Tag;
        public object Tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }
    }

    public class YImageList
    {
    }
}
