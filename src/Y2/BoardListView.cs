/*
 * A list of boards from the 2ch menu, one row per board with its category and name, each row's Tag
 * holding the BoardInfo that selection, search, Enter and copy read back. LoadList rebuilds the
 * rows from the menu, and setting Category selects and scrolls to the first board in that
 * category; RefreshList reapplies it after a reload.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Lorvotor.Windows;
using Lorvotor._2ch;

namespace Y2
{
    public class BoardListView : ListViewBase
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// BoardListView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "BoardListView";
			this.ResumeLayout(false);

		}
		#endregion


		#region インスタンス変数
		private string m_Category = "";
		#endregion

		#region プロパティ
		public string Category
        {
            get
            {
                return m_Category;
            }
            set
            {
				m_Category = value;
				// Stops at the first board in list order whose category equals value, making it
				// selected and the top visible row; if none matches, selection and scroll stay as
				// they were though the stored category still changes.
				foreach (YListViewItem item in m_MainList.Items)
				{
					BoardInfo info = (BoardInfo)item.Tag;
					if (info.Category == value)
					{
						m_MainList.SelectedItem = item;
						m_MainList.TopIndex = item.Index;
						break;
					}
				}
            }
        }
		#endregion
		public BoardListView()
        {
			InitializeComponent();

			// Both columns are added inside one BeginUpdate/EndUpdate pair so the list redraws
			// once.
			m_MainList.BeginUpdate();
			// カラムを作成
			m_MainList.Columns.Add(new YColumnHeader("ｶﾃ", 0, 60));
			m_MainList.Columns[0].TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			m_MainList.Columns[0].TextVAlign = VerticalAlignment.Center;
			m_MainList.Columns.Add(new YColumnHeader("板", 0, 60));
			m_MainList.Columns[1].TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			m_MainList.Columns[1].TextVAlign = VerticalAlignment.Center;
			m_MainList.KeyDown += new KeyEventHandler(listBoard_KeyDown);
			m_MainList.EndUpdate();

			// Rows are loaded straight away from the menu available at construction time.
			LoadList();
		}
        /// <summary>
        /// The list is cleared first, so it can be reloaded after the menu is downloaded.
        /// </summary>
        public void LoadList()
        {
            m_MainList.BeginUpdate();
            m_MainList.Items.Clear();
            foreach (string category in _2chManager.Instance.Menu.Categories)
            {
                foreach (BoardInfo board in _2chManager.Instance.Menu.GetBoards(category))
                {
                    // Category goes in the first column and board name in the second, which OnCopy
                    // reads as SubItems[1].
                    YListViewItem item = new YListViewItem(category);
                    item.SubItems.Add(new YListViewSubItem(board.BoardName));

                    item.Tag = board;
                    m_MainList.Items.Add(item);
                }
            }
            m_MainList.EndUpdate();
        }

        public override void RefreshList()
        {
            // Reassigning the stored category reruns the setter, reselecting its first board after
            // the rows are rebuilt; an empty category leaves the selection alone.
            if (m_Category != null && m_Category != String.Empty)
            {
                Category = m_Category;
            }
        }

        #region 検索
        public override bool CompareItem(YListViewItem item, string keyword)
        {
            BoardInfo board = (BoardInfo)item.Tag;
            // Case-insensitive substring match on the board name only, under the current culture;
            // a keyword of "news" matches a name containing "News".
            if (board.BoardName.IndexOf(keyword,StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region お気に入り
        public override bool CanFavorite
        {
            get
            {
                return false;
            }
        }

        public override void OnFavoriteAdd()
        {

        }
        #endregion

        private void listBoard_KeyDown(object sender, KeyEventArgs e)
        {
            // A key already marked handled by an earlier handler is ignored.
            if (e.Handled)
            {
                return;
            }

            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Return:
                    if (m_MainList.FocusedItem == null)
                    {
                        break;
                    }
                    // Enter opens the thread list view for the focused board; with no focused item
                    // nothing happens.
                    BoardInfo board = (BoardInfo)m_MainList.FocusedItem.Tag;
                    MainForm.GetInstance().SetView(ViewType.ThreadList, board);
                    break;
            }
        }

		private void BoardListView_GotFocus(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(Category) && MainForm.GetInstance().ThreadListView.BoardInfo != null)
			{
				Category = MainForm.GetInstance().ThreadListView.BoardInfo.Category;
			}
			m_MainList.Focus();
			if (m_MainList.FocusedItem == null && m_MainList.Items.Count > 0)
			{
				m_MainList.SelectedIndex = 0;
				m_MainList.FocusedIndex = 0;
			}
		}

		public override void OnVisible(bool show)
		{
			if (show)
			{
				MainForm.GetInstance().MessageLines = 1;
				MainForm.GetInstance().Text = "Y2";
			}
		}

		public override void OnCopy()
		{
			YListViewItem item = m_MainList.SelectedItem;
			// Nothing is put on the clipboard when no row is selected or its board name is empty.
			if (item != null && !string.IsNullOrEmpty(item.SubItems[1].Text))
			{
				Clipboard.SetDataObject(item.SubItems[1].Text);
			}
		}
	}
}
