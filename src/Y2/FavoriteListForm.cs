/*
 * Shows the saved board and thread favorites in a list view and persists them as favorite.xml
 * under the configured root path. Each row carries its FavoriteItem in Tag, and adds, removes and
 * moves change the rows and FavoriteInformation.Items at the same index so both stay in one order;
 * UpdateList then renumbers rows and refreshes unread counts. Adding saves at once, while removing
 * and moving only set m_Edited, which is flushed on Back or on close. Round downloads each
 * favorite thread in turn, pumping messages until the download callback reports the last chunk.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Net;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Lorvotor.Common;
using Lorvotor.Net;

namespace Y2
{
	/// <summary>
	/// お気に入り一覧画面
	/// </summary>
	public class FavoriteListForm : Form
	{
		public YListView m_MainList = new YListView();

		/// <summary>
		/// Filled by LoadFavorite in the constructor; its Items run in the same order as the list
		/// view rows.
		/// </summary>
		private FavoriteInformation m_Info = null;
		/// <summary>
		/// Set by remove and move, cleared after a save; adding a favorite saves directly and does
		/// not set it.
		/// </summary>
		private bool m_Edited = false;
		/// <summary>
		/// Polled by Round's wait loop and set by round_DataArrived when the final chunk of a
		/// download arrives.
		/// </summary>
		private volatile bool m_OneRoundOver = false;
		/// <summary>
		/// Set by the Cancel menu item; Round checks it after each favorite, and round_DataArrived
		/// turns it into a download cancel.
		/// </summary>
		private volatile bool m_RoundStop = false;
		/// <summary>
		/// Not part of the designer menu; Round swaps it in for the normal menu while it runs.
		/// </summary>
		private MenuItem menuItemCancel;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuItemBack;
		private System.Windows.Forms.MenuItem menuItemOperate;
		private System.Windows.Forms.MenuItem menuItemRemove;
		private System.Windows.Forms.MenuItem menuItemUp;
		private System.Windows.Forms.MenuItem menuItemDown;
		private System.Windows.Forms.MenuItem menuItemOpen;
		private System.Windows.Forms.MenuItem menuSeparator1;
		private System.Windows.Forms.MenuItem menuSeparator2;
		private System.Windows.Forms.MenuItem menuItemBack2;
		private System.Windows.Forms.MenuItem menuItemRoundThread;

		/// <summary>
		/// お気に入りの情報
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public FavoriteInformation Info
		{
			get { return this.m_Info; }
			set { this.m_Info = value; }
		}

		/// <summary>
		/// 選択項目の情報を取得する
		/// </summary>
		public YListViewItem SelectedItem
		{
			get
			{
				// A negative index means no row is selected.
				if (this.m_MainList.SelectedIndex < 0)
					return null;
				else
					return this.m_MainList.SelectedItem;
			}
		}


		/// <summary>
		/// フォント
		/// </summary>
		public override Font Font
		{
			get { return base.Font; }
			set
			{
				base.Font = value;
				this.m_MainList.Font = value;
			}
		}

		/// <summary>
		/// The IME context detached in OnHandleCreated, so that OnClosing can reattach it.
		/// </summary>
		private IntPtr m_DefaultIme = IntPtr.Zero;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FavoriteListForm()
		{
			InitializeComponent();

			if(Util.InDesigner)
				return;

            // Must run before the loop below, which reads Info.Items.
            LoadFavorite();

			this.Controls.Add(this.m_MainList);
			this.m_MainList.Dock = DockStyle.Fill;

			this.m_MainList.HeaderStyle = ColumnHeaderStyle.Nonclickable;

			// Column order matters: code elsewhere writes the unread text into SubItems[3]. These
			// widths are replaced by UpdateColumnSize.
			this.m_MainList.Columns.Add(new YColumnHeader("No", 0, 32));
			this.m_MainList.Columns.Add(new YColumnHeader("種", 0, 32));
			this.m_MainList.Columns.Add(new YColumnHeader("タイトル", 0, this.m_MainList.Width-32));
			this.m_MainList.Columns.Add(new YColumnHeader("未", 0, 32));

			foreach (FavoriteItem fi in this.Info.Items)
			{
				// Row numbers are 1-based, taken from the current row count.
				YListViewItem lVI = CreateListViewItem( this.m_MainList.Items.Count + 1, fi );

				this.m_MainList.Items.Add( lVI );
			}

			this.menuItemCancel = new MenuItem();
			this.menuItemCancel.Text = "中止";
			this.menuItemCancel.Click += new EventHandler(menuItemCancel_Click);

			this.m_MainList.ItemClicked += new EventHandler(m_MainList_ItemClicked);
			this.m_MainList.KeyDown += new KeyEventHandler(m_MainList_KeyDown);
			this.m_MainList.Resize += new EventHandler(m_MainList_Resize);
		}

		/// <summary>カラムの幅をセットする</summary>
		private void UpdateColumnSize()
		{
			// Returns early when the list or its columns are not set up yet.
			if (this.m_MainList == null || this.m_MainList.Columns.Count == 0)
				return;

			TextMeasure tM = TextMeasure.GetMeasure(this.m_MainList.Font);

			// The first two columns share this width; the unread column is sized to fit "1000"
			// plus margins.
			int wLine = tM.MeasureString("No") + this.m_MainList.Margine * 2 + 6;
			int wUnread = tM.MeasureString("1000") + this.m_MainList.Margine * 2;
			// The scroll bar's width is kept off the title column so the vertical scrollbar does not
			// push the unread column out of view.
			int wVScroll = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);

			this.m_MainList.BeginUpdate();
			this.m_MainList.Columns[0].Width = wLine;
			this.m_MainList.Columns[1].Width = wLine;
			// The title column takes the rest: a list 240 wide with wLine 30, wUnread 40 and a
			// scrollbar width of 13 gives 240 - 100 - 13 = 127.
			this.m_MainList.Columns[2].Width = (this.m_MainList.Width - (wLine*2 + wUnread) - wVScroll);
			this.m_MainList.Columns[3].Width = wUnread;
			this.m_MainList.EndUpdate();

		}

		internal void UpdateForm(_2chConfig config)
		{
			// Widths are measured with the list's font, so they are recomputed after the config is
			// applied.
			config.SetConfigToObject(this.m_MainList);

			this.UpdateList();
			this.UpdateColumnSize();


		}

		/// <summary>
		/// お気に入りを読み込む
		/// </summary>
		private void LoadFavorite()
		{
			string path = _2chManager.Instance.Config.RootPath + @"\favorite.xml";

			try
			{
				// Any failure here, such as a missing or unreadable file, falls back to an empty
				// favorites list.
				m_Info = Util.DeserializeObject<FavoriteInformation>(path);
			}
			catch
			{
				this.m_Info = new FavoriteInformation();
				this.m_Info.Initialize();
			}

		}

		/// <summary>
		/// お気に入りを書き出す
		/// </summary>
		private void SaveFavorite()
		{
			string path = _2chManager.Instance.Config.RootPath + @"\favorite.xml";

			// Writes an empty list rather than nothing when no information was loaded.
			if(this.m_Info == null)
			{
				this.m_Info = new FavoriteInformation();
				this.m_Info.Initialize();
			}

			try
			{
                // The result, success or failure, is reported only as a message on the main form.
                Util.SerializeObject<FavoriteInformation>(path, this.m_Info);
				MainForm.GetInstance().Message = "お気に入り情報を保存しました。";
			}
			catch
			{
				MainForm.GetInstance().Message = "お気に入り情報の保存に失敗しました。";
			}
		}

		/// <summary>
		/// 記事をお気に入りに登録する
		/// </summary>
		/// <param name="info"></param>
		public void AddFavorite( ThreadInfo info )
		{
			FavoriteItem fIAdd = new FavoriteItem();

			fIAdd.BoardName = info.BoardInfo.BoardName; 
			fIAdd.CategoryName = info.BoardInfo.Category;
			fIAdd.ThreadKey = info.ThreadKey;
			fIAdd.ItemType = FavoriteItemType.THREAD;
			fIAdd.Title = info.Title;

			// Duplicates are matched on board, category, thread key and type; the title is not
			// compared.
			if (this.ExistsFavorite(fIAdd))
			{
				MainForm.GetInstance().Message = "「"+fIAdd.Title+"」はもう登録済ですぞ！";
				return;
			}

			// The row and the item are appended at the same time so that row index and item index
			// stay equal.
			YListViewItem lvItem = this.CreateListViewItem(this.m_MainList.Items.Count + 1, fIAdd );
			this.m_MainList.Items.Add( lvItem );

			this.Info.Items.Add( fIAdd );
			this.SaveFavorite();
		}

		/// <summary>
		/// 板をお気に入りに登録する
		/// </summary>
		/// <param name="info"></param>
		public void AddFavorite( int no, BoardInfo info )
		{
			// Boards flagged IsFind2ch are not added to favorites.
			if ( info.IsFind2ch )
				return;

			FavoriteItem fIAdd = new FavoriteItem();

			fIAdd.BoardName = info.BoardName; 
			fIAdd.CategoryName = info.Category;
			// Boards carry an empty thread key, so two board favorites match when board and
			// category are equal.
			fIAdd.ThreadKey = "";
			fIAdd.ItemType = FavoriteItemType.BOARD;
			fIAdd.Title = info.BoardName + " [" + info.Category + "]";

			if (this.ExistsFavorite(fIAdd))
			{
				MainForm.GetInstance().Message = "「"+fIAdd.Title+"」はもう登録済ですぞ！";
				return;
			}

			YListViewItem lvItem = this.CreateListViewItem(this.m_MainList.Items.Count + 1, fIAdd );
			this.m_MainList.Items.Add( lvItem );
			this.Info.Items.Add( fIAdd );
			this.SaveFavorite();
		}

		/// <summary>
		/// お気に入りに登録されているかどうかを返す
		/// </summary>
		/// <param name="f"></param>
		/// <returns></returns>
		public bool ExistsFavorite( FavoriteItem f )
		{
			// Scans the rows' Tag items rather than Info.Items; this relies on each row holding
			// its FavoriteItem.
			foreach ( YListViewItem lvItem in this.m_MainList.Items )
			{
				FavoriteItem fItem = (FavoriteItem)lvItem.Tag;

				if (!(f.BoardName != fItem.BoardName || f.CategoryName != fItem.CategoryName || f.ThreadKey != fItem.ThreadKey || f.ItemType != fItem.ItemType))
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// YListViewItemを生成する
        /// </summary>
        /// <param name="f"></param>
        /// <returns></returns>
        private YListViewItem CreateListViewItem(int no, FavoriteItem f)
        {
            YListViewItem lVIAddItem = new YListViewItem(no.ToString());

            // Board rows get three cells with a light yellow number cell; thread rows also get a
            // fourth unread cell.
            if (f.ItemType == FavoriteItemType.BOARD)
            {
                lVIAddItem.SubItems.Add(new YListViewSubItem(f.ItemType == FavoriteItemType.THREAD ? "ｽﾚ" : "板"));
                lVIAddItem.SubItems.Add(new YListViewSubItem(f.Title));
                lVIAddItem.SubItems[0].BackColor = Color.LightYellow;
                lVIAddItem.Tag = f;
            }
            else
            {
                ThreadInfo ti = _2chManager.Instance.GetThreadInfo(f.CategoryName, f.BoardName, f.ThreadKey);
                lVIAddItem.SubItems.Add(new YListViewSubItem(f.ItemType == FavoriteItemType.THREAD ? "ｽﾚ" : "板"));
                lVIAddItem.SubItems.Add(new YListViewSubItem(f.Title));

				// With no thread info returned, the unread cell starts out empty.
				if (ti != null)
				{
					lVIAddItem.SubItems.Add(new YListViewSubItem(ti.RemainText));
				}
				else
				{
					lVIAddItem.SubItems.Add(new YListViewSubItem(""));
				}

                lVIAddItem.SubItems[0].BackColor = Color.White;
                lVIAddItem.Tag = f;
            }
            return lVIAddItem;
        }

		/// <summary>
		/// リストを更新する
		/// </summary>
		private void UpdateList()
		{
			// Run after every removal or move so that the numbers in the first column follow the
			// new order.
			for (int i = 0; i < this.m_MainList.Items.Count; i++)
			{
				YListViewItem lVI = this.m_MainList.Items[i];
				FavoriteItem fI = (FavoriteItem)lVI.Tag;

				lVI.SubItems[0].Text = (i + 1).ToString();

				// Only thread rows have a fourth cell, so board rows are not touched here.
				if (fI.ItemType == FavoriteItemType.THREAD)
				{
					ThreadInfo ti = _2chManager.Instance.GetThreadInfo(fI.CategoryName, fI.BoardName, fI.ThreadKey);

					if (ti != null)
					{
						lVI.SubItems[3].Text = ti.RemainText;
					}
				}

				this.m_MainList.UpdateItem( i );
			}

			this.m_MainList.Refresh();
		}

		private void m_MainList_Resize(object sender, EventArgs e)
		{
            UpdateColumnSize();
		}

		/// <summary>
		/// キーが押された場合の付加処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_MainList_KeyDown(object sender, KeyEventArgs e)
		{
			// Keys are handled in two stages: Back and Delete are fixed, and any other key goes
			// through the configured key-to-function mapping.
			if (e.Handled)
				return;


			e.Handled = true;
			switch (e.KeyCode)
			{
				case Keys.Back:
					menuItemBack_Click( menuItemBack, new EventArgs() );
					break;
				case Keys.Delete:
					menuItemRemove_Click( menuItemRemove, new System.EventArgs() );
					break;
				default:
					e.Handled = false;
					break;
			}

			if (e.Handled)
				return;

			_2chFunction func = _2chManager.Instance.KeyToFunc( e.KeyData );

			// Handled is preset and reset in the default case, so keys with no mapping pass
			// through unhandled.
			e.Handled = true;

			switch (func)
			{
				case _2chFunction.ViewPrev:
					menuItemUp_Click( menuItemUp, new EventArgs() );
					break;
				case _2chFunction.ViewNext:
					menuItemDown_Click( menuItemDown, new EventArgs() );
					break;
				// The FullScreen function removes the selected favorite here.
				case _2chFunction.FullScreen:
					menuItemRemove_Click( menuItemRemove, new EventArgs() );
					break;
				case _2chFunction.Up:
					this.m_MainList.Scroll( - 1, true, true);
					break;
				case _2chFunction.Down:
					this.m_MainList.Scroll( 1, true, true);
					break;
				case _2chFunction.Left:
					// Scrolls sideways when the horizontal bar is shown; otherwise it moves half a
					// page, for example 4 rows when DisplayLines is 9.
					if (this.m_MainList.HScrollBarVisible)
						this.m_MainList.ScrollHorizontal(false);
					else
						this.m_MainList.Scroll( - this.m_MainList.DisplayLines/2, true, false);
					break;
				case _2chFunction.Right:
					if (this.m_MainList.HScrollBarVisible)
						this.m_MainList.ScrollHorizontal(true);
					else
						this.m_MainList.Scroll( this.m_MainList.DisplayLines/2, true, false);
					break;
				case _2chFunction.PageDown:
					this.m_MainList.Scroll( this.m_MainList.DisplayLines/2, true, false);
					break;
				case _2chFunction.PageUp:
					this.m_MainList.Scroll( - (this.m_MainList.DisplayLines/2), true, false);
					break;
				case _2chFunction.ResPrev:
					this.m_MainList.Scroll( - (this.m_MainList.DisplayLines/2), true, false);
					break;
				case _2chFunction.ResNext:
					this.m_MainList.Scroll( this.m_MainList.DisplayLines/2, true, false);
					break;
				case _2chFunction.JumpPrev100:
					this.m_MainList.Scroll( - (this.m_MainList.DisplayLines/2), true, false);
					break;
				case _2chFunction.JumpNext100:
					this.m_MainList.Scroll( this.m_MainList.DisplayLines/2, true, false);
					break;
				// The refresh function starts a round over the favorite threads.
				case _2chFunction.Refresh:
					this.Round(false);
					break;
				default:
					e.Handled = false;
					break;
			}
		}

		/// <summary>
		/// リスト項目がクリックされた場合の付加処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_MainList_ItemClicked(object sender, EventArgs e)
		{
			// The sender is the clicked row; menuItemOpen_Click passes the selected row the same
			// way.
			if (sender == null)
				return;

			YListViewItem cItem = (YListViewItem)sender;
			FavoriteItem fItem = (FavoriteItem)cItem.Tag;

			if (fItem.ItemType == FavoriteItemType.BOARD)
			{
				BoardInfo b = _2chManager.Instance.Menu.GetBoardInfo(fItem.CategoryName, fItem.BoardName);
				if (b == null)
				{
					MainForm.GetInstance().Message = "「"+fItem.Title+"」の板が見つかりません。";
					return;
				}

				MainForm.GetInstance().SetView(ViewType.ThreadList, b);
				// Setting DialogResult ends the form when it is shown with ShowDialog; a missing
				// board leaves it open.
				this.DialogResult = DialogResult.OK;
			}
			else if(fItem.ItemType == FavoriteItemType.THREAD)
			{
				BoardInfo bInfo = _2chManager.Instance.Menu.GetBoardInfo( fItem.CategoryName, fItem.BoardName );
				// A board that the menu no longer holds is reported, and the list stays open.
				if (bInfo == null)
				{
					MainForm.GetInstance().Message = "「"+fItem.Title+"」の板が見つかりません。";
					return;
				}
				// The thread is looked up with the category and board name that the menu currently
				// holds, not the stored ones.
				ThreadInfo tInfo = _2chManager.Instance.GetThreadInfo(bInfo.Category, bInfo.BoardName, fItem.ThreadKey);

				// The favorite's stored title replaces the title on the thread info before the
				// view opens.
				tInfo.Title = fItem.Title;

				MainForm.GetInstance().SetView(ViewType.Thread, tInfo);
				this.DialogResult = DialogResult.OK;
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			// Detaches the IME from this window while the list is shown; OnClosing reattaches the
			// saved context.
			m_DefaultIme = ImeManager.ImmAssociateContext( this.Handle, IntPtr.Zero );
		}


		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing(e);
			ImeManager.ImmAssociateContext( this.Handle, m_DefaultIme );

		}


		private void FavoriteListForm_Closed(object sender, System.EventArgs e)
		{
			// Pending removals or moves are saved when the form closes.
			if (this.m_Edited)
			{
				this.SaveFavorite();
				this.m_Edited = false;
			}
		}

		private void menuItemOperate_Popup(object sender, System.EventArgs e)
		{
			// With no selection every operation is disabled except Back; otherwise Up is disabled
			// at the top row and Down at the last row.
			bool flgExist = (this.SelectedItem != null);
			int cItem = this.m_MainList.Items.Count;

			foreach(MenuItem item in menuItemOperate.MenuItems)
			{
				item.Enabled = flgExist;
			}

			this.menuItemBack2.Enabled = true;

			YListViewItem listItem = this.SelectedItem;
			if (listItem != null)
			{
				int iIndex = this.m_MainList.Items.IndexOf( listItem );

				if (iIndex == 0)
				{
					this.menuItemUp.Enabled = false;
				}

				if (iIndex == this.m_MainList.Items.Count - 1)
				{
					this.menuItemDown.Enabled = false;
				}
			}
		}

		private void menuItemOpen_Click(object sender, System.EventArgs e)
		{
            YListViewItem cItem = this.SelectedItem;

            if (cItem != null)
            {
                this.m_MainList_ItemClicked(cItem, new EventArgs());
            }
		}

		private void menuItemRemove_Click(object sender, System.EventArgs e)
		{
			YListViewItem cItem = this.SelectedItem;
			if (cItem == null)
				return;

			FavoriteItem fItem = (FavoriteItem)cItem.Tag;

			string msg = "「"+fItem.Title + "」を削除しますか？";
			DialogResult result;
			
			result = MessageBox.Show(msg,"お気に入り削除", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
			
			if (result == DialogResult.OK)
			{
				// Removes the item from both collections, then renumbers the remaining rows.
				this.m_Info.Items.Remove( (FavoriteItem)cItem.Tag );
				this.m_MainList.Items.Remove(cItem);
				this.UpdateList();
				this.m_Edited = true;
			}
		}

		private void menuItemUp_Click(object sender, System.EventArgs e)
		{
			YListViewItem cItem = this.SelectedItem;
			if (cItem == null)
				return;

			// Moves the row and its item to i-1 in both collections, so a favorite at index 2
			// moves to index 1 and the selection follows it.
			int i = this.m_MainList.Items.IndexOf( cItem );

			if (i == 0)
				return;

			this.m_MainList.Items.Remove(cItem);
			this.m_MainList.Items.Insert( i-1, cItem);

			this.m_Info.Items.Remove( (FavoriteItem)cItem.Tag );
			this.m_Info.Items.Insert( i-1, (FavoriteItem)cItem.Tag );

			this.m_MainList.SelectedIndex = i-1;

			this.UpdateList();

			this.m_Edited = true;
		}

		private void menuItemDown_Click(object sender, System.EventArgs e)
		{
			YListViewItem cItem = this.SelectedItem;
			if (cItem == null)
				return;

			int i = this.m_MainList.Items.IndexOf( cItem );

			// The last row cannot move further down.
			if (i == this.m_MainList.Items.Count - 1)
				return;

			this.m_MainList.Items.Remove(cItem);
			this.m_MainList.Items.Insert( i+1, cItem);

			this.m_Info.Items.Remove( (FavoriteItem)cItem.Tag );
			this.m_Info.Items.Insert( i+1, (FavoriteItem)cItem.Tag );

			this.m_MainList.SelectedIndex = i+1;

			this.UpdateList();

			this.m_Edited = true;
		}

		private void menuItemBack_Click(object sender, System.EventArgs e)
		{
			if (this.m_Edited)
			{
				SaveFavorite();
				this.m_Edited = false;
			}

			// Saves pending edits before closing with Cancel.
			this.DialogResult = DialogResult.Cancel;
		}

		private void menuItemBack2_Click(object sender, System.EventArgs e)
		{
			menuItemBack_Click( this.menuItemBack2, e );
		}

		private void menuItemRoundAll_Click(object sender, System.EventArgs e)
		{
			this.Round(false);
		}

		private void menuItemRoundThread_Click(object sender, System.EventArgs e)
		{
			this.Round(false);
		}

		/// <summary>
		/// bAll decides whether board favorites are also fetched; every caller here passes false,
		/// so only threads are downloaded. The first two main menu items are saved, replaced by
		/// Cancel, and restored at the end, while a label over the top of the list shows progress.
		/// </summary>
		private void Round(bool bAll)
		{
			this.m_RoundStop = false;

			Cursor.Current = Cursors.WaitCursor;
			this.m_MainList.Enabled = false;
			MenuItem[] items = new MenuItem[2]{this.mainMenu.MenuItems[0], this.mainMenu.MenuItems[1]};

			this.mainMenu.MenuItems.Clear();
			this.mainMenu.MenuItems.Add( this.menuItemCancel );

			YLabel label = new YLabel();

			label.PaintOnTextChanged = true;
			label.Size = new Size(this.Width, this.m_MainList.ItemHeight);
			label.Font = this.m_MainList.Font;
			label.BackColor = _2chManager.Instance.Config.BackColor;
			label.ForeColor = _2chManager.Instance.Config.ForeColor;

			this.Controls.Add( label );
			label.Location = new Point(0, this.m_MainList.Top);
			label.BringToFront();

			this.m_MainList.TopIndex = 0;

			TextMeasure tM = TextMeasure.GetMeasure(label.Font);
			// Reserves room for the longest suffix, so the shortened title plus a new-post count
			// fits in the label.
			int wAdd = tM.MeasureString("…新着1000件");
			label.Text = "ネットワークに接続します。";
			Application.DoEvents();
			// Checks connectivity first; on failure no favorite is visited.
			if (!NetUtil.ConnectForUrl("http://www.2ch.net/"))
			{
				label.Text = "接続できません。";
				System.Threading.Thread.Sleep( 500 );
			}
			else
			{
				label.Text = "巡回開始";
				System.Threading.Thread.Sleep( 500 );

				foreach (YListViewItem lvItem in this.m_MainList.Items)
				{
					FavoriteItem fi = (FavoriteItem)lvItem.Tag;

					string tmpPrev = "巡回中 " + fi.Title;
					// Number of characters that fit in the label width minus the reserved suffix;
					// the title is cut there and an ellipsis is added.
					int c = tM.CalcStringCount(tmpPrev, 0, label.Width - wAdd);
					tmpPrev = tmpPrev.Substring(0, c) + "…";

					if (fi.ItemType == FavoriteItemType.THREAD)
					{
						this.m_MainList.EnsureVisible( lvItem.Index );
						this.m_MainList.SelectedIndex = lvItem.Index;

						Application.DoEvents();
						this.m_MainList.UpdateAllItems();

						// An exception for one thread is swallowed, leaving its row unchanged, and
						// the round moves on to the next favorite.
						try
						{
							ThreadInfo ti = _2chManager.Instance.GetThreadInfo(fi.CategoryName, fi.BoardName, fi.ThreadKey);

							// A thread that is already downloading is skipped; the continue also
							// skips the stop check for this item.
							if (ti.Downloading)
							{
								continue;
							}

							// Reset before each download so that the wait loop waits for this
							// download's final chunk.
							this.m_OneRoundOver = false;

							// DL前のレス数を保持
							int old = ti.Remain;

							ti.DownloadThread(this.round_DataArrived);

							// Waits until the callback has seen the last chunk and the download
							// flag is clear; DoEvents lets the Cancel click through.
							while (!m_OneRoundOver || ti.Downloading)
							{
								System.Threading.Thread.Sleep( 100 );
								Application.DoEvents();
							}
							ThreadView tV = MainForm.GetInstance().ThreadView;
							// When the thread view shows this thread, its Info is set to null and
							// then back to the thread so the view takes in the new posts.
							if (tV.Info != null && tV.Info.Equals(ti))
							{
								tV.Info = null;
								tV.Info = ti;
							}

							lvItem.SubItems[3].Text = ti.RemainText;
							this.m_MainList.UpdateItem( lvItem.Index );

							// For example, 120 posts before and 135 after shows 15 new posts.
							if (ti.Remain > old)
							{
								label.Text = string.Format("{0}新着{1}件" , tmpPrev, ti.Remain - old);
							}
							else
							{
								label.Text = tmpPrev + "新着なし";
							}
						}
						catch (Exception)
						{
						}
					}
					else
					{
						// Board favorites are fetched only when bAll is true.
						if (!bAll)
							continue;

						label.Text = string.Format("{0} を取得中",fi.Title);
						Application.DoEvents();

						_2chManager.Instance.GetBoardInfo(fi.CategoryName, fi.BoardName);
					}

					// A stop request takes effect after the current favorite finishes.
					if (this.m_RoundStop)
					{
						label.Text = "中止しました";
						break;
					}

				}
			}

			// Teardown removes the label, restores the saved menu items and selects the first row.
			System.Threading.Thread.Sleep( 500 );
			label.Text = "終了。";
			System.Threading.Thread.Sleep( 500 );
			this.Controls.Remove( label );

			this.mainMenu.MenuItems.Clear();
			this.mainMenu.MenuItems.Add( items[0] );
			this.mainMenu.MenuItems.Add( items[1] );

			this.m_MainList.Enabled = true;
			Cursor.Current = Cursors.Default;

			this.m_MainList.Focus();
			this.m_MainList.TopIndex = 0;
			this.m_MainList.SelectedIndex = 0;

			Application.DoEvents();
			this.m_MainList.UpdateAllItems();
		}

		private void menuItemCancel_Click(object sender, EventArgs e)
		{
			this.m_RoundStop = true;
		}

		/// <summary>
		/// Called for each chunk of a download: the last chunk signals Round, and any other chunk
		/// cancels the download once a stop has been requested.
		/// </summary>
		private void round_DataArrived(_2chClient client, byte[] buff, int yet, int total, bool last, HttpStatusCode result, ref bool cancel)
		{
			if (last)
			{
				m_OneRoundOver = true;
				return;
			}

			if (m_RoundStop)
			{
				cancel = true;
			}
		}

		/// <summary>
		/// 使用されているリソースを解放します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItemBack = new System.Windows.Forms.MenuItem();
            this.menuItemOperate = new System.Windows.Forms.MenuItem();
            this.menuItemOpen = new System.Windows.Forms.MenuItem();
            this.menuSeparator1 = new System.Windows.Forms.MenuItem();
            this.menuItemUp = new System.Windows.Forms.MenuItem();
            this.menuItemDown = new System.Windows.Forms.MenuItem();
            this.menuItemRemove = new System.Windows.Forms.MenuItem();
            this.menuItemRoundThread = new System.Windows.Forms.MenuItem();
            this.menuSeparator2 = new System.Windows.Forms.MenuItem();
            this.menuItemBack2 = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.Add(this.menuItemBack);
            this.mainMenu.MenuItems.Add(this.menuItemOperate);
            // 
            // menuItemBack
            // 
            this.menuItemBack.Text = "戻る";
            this.menuItemBack.Click += new System.EventHandler(this.menuItemBack_Click);
            // 
            // menuItemOperate
            // 
            this.menuItemOperate.MenuItems.Add(this.menuItemOpen);
            this.menuItemOperate.MenuItems.Add(this.menuSeparator1);
            this.menuItemOperate.MenuItems.Add(this.menuItemUp);
            this.menuItemOperate.MenuItems.Add(this.menuItemDown);
            this.menuItemOperate.MenuItems.Add(this.menuItemRemove);
            this.menuItemOperate.MenuItems.Add(this.menuItemRoundThread);
            this.menuItemOperate.MenuItems.Add(this.menuSeparator2);
            this.menuItemOperate.MenuItems.Add(this.menuItemBack2);
            this.menuItemOperate.Text = "操作";
            this.menuItemOperate.Popup += new System.EventHandler(this.menuItemOperate_Popup);
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Text = "開く";
            this.menuItemOpen.Click += new System.EventHandler(this.menuItemOpen_Click);
            // 
            // menuSeparator1
            // 
            this.menuSeparator1.Text = "-";
            // 
            // menuItemUp
            // 
            this.menuItemUp.Text = "上へ";
            this.menuItemUp.Click += new System.EventHandler(this.menuItemUp_Click);
            // 
            // menuItemDown
            // 
            this.menuItemDown.Text = "下へ";
            this.menuItemDown.Click += new System.EventHandler(this.menuItemDown_Click);
            // 
            // menuItemRemove
            // 
            this.menuItemRemove.Text = "削除";
            this.menuItemRemove.Click += new System.EventHandler(this.menuItemRemove_Click);
            // 
            // menuItemRoundThread
            // 
            this.menuItemRoundThread.Text = "ｽﾚ巡回";
            this.menuItemRoundThread.Click += new System.EventHandler(this.menuItemRoundThread_Click);
            // 
            // menuSeparator2
            // 
            this.menuSeparator2.Text = "-";
            // 
            // menuItemBack2
            // 
            this.menuItemBack2.Text = "戻る";
            this.menuItemBack2.Click += new System.EventHandler(this.menuItemBack2_Click);
            // 
            // FavoriteListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true; 
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Menu = this.mainMenu;
            this.Name = "FavoriteListForm";
            this.Text = "お気に入り";
            this.Closed += new System.EventHandler(this.FavoriteListForm_Closed);
            this.ResumeLayout(false);

		}
		#endregion
	}

	#region お気に入り情報
	/// <summary>
	/// お気に入り情報
	/// </summary>
	[Serializable]
	public class FavoriteInformation
	{
		/// <summary>
		/// Serialized to favorite.xml; its order is the order shown in the list.
		/// </summary>
		private System.Collections.Generic.List<FavoriteItem> m_Items = new System.Collections.Generic.List<FavoriteItem>();

		public System.Collections.Generic.List<FavoriteItem> Items
		{
			get { return this.m_Items; }
			set { this.m_Items = value; }
		}

		public void Initialize()
		{
			this.m_Items.Clear();
		}

	}

	/// <summary>
	/// お気に入りの１記事分の項目
	/// </summary>
	[Serializable]
	public class FavoriteItem
	{
		/// <summary>
		/// Defaults are a thread favorite with empty strings.
		/// </summary>
		private FavoriteItemType m_ItemType = FavoriteItemType.THREAD;
		private string m_CategoryName = "";
		private string m_BoardName = "";
		private string m_Title = "";
		private string m_ThreadKey = "";

		public FavoriteItemType ItemType
		{
			get { return m_ItemType; }
			set { this.m_ItemType = value; }
		}

		public string CategoryName
		{
			get { return m_CategoryName; }
			set { this.m_CategoryName = value; }
		}

		public string BoardName
		{
			get { return m_BoardName; }
			set { this.m_BoardName = value; }
		}

		public string Title
		{
			get { return m_Title; }
			set { this.m_Title = value; }
		}

		public string ThreadKey
		{
			get { return m_ThreadKey; }
			set { this.m_ThreadKey = value; }
		}
	}
	#endregion
}
