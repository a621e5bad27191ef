/*
 * Runs the main window of a board viewer: Main sets up TextMeasure with the configured log path,
 * runs the form and shuts TextMeasure down after the window closes. The form holds four views in
 * panelMain, shows one at a time through SetView, and keeps the view menu checks and the current
 * view in step. Key presses are turned into functions by _2chManager.KeyToFunc and then either
 * handled here or passed to the current view. A one-line bar at the top shows either the status
 * message or an incremental search box that drives the view's OnSearchItem. Menus change font,
 * margin, grid and full screen, and a once-a-minute timer calls the manager's Cleaning after an
 * interval with no key press.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Lorvotor.Common;

namespace Y2
{
	/// <summary>
	/// メインフォーム
	/// </summary>

	public class MainForm : Lorvotor.Windows.Y2FormBase
	{
		/// <summary>
		/// Set by the constructor, so GetInstance returns null until a MainForm has been built.
		/// </summary>
		static MainForm m_Instance;

		public static MainForm GetInstance()
		{
			return m_Instance;
		}

		//----------------------------------------------------
		// メイン
		//----------------------------------------------------

		/// <summary>
		/// メイン
		/// </summary>

		[MTAThread]
			static void Main()
		{
			// TextMeasure is initialized before the form exists because the constructor's
			// AutoFitMessageBox measures fonts through TextMeasure.GetMeasure.
			_2chManager _2ch = _2chManager.Instance;

			Lorvotor.Common.TextMeasure.Initialize(_2ch.Config.LogPath);

			System.Windows.Forms.Application.Run(new MainForm());

			Lorvotor.Common.TextMeasure.Terminate();
		}

		//----------------------------------------------------
		// フォーム
		//----------------------------------------------------

		List<ViewBase> m_ViewList = new List<ViewBase>();		// ビューリスト
		/// <summary>
		/// Null until the first SetView, which the Load handler performs, so handlers that can run
		/// earlier check it for null.
		/// </summary>
		ViewBase m_CurrentView;							// 現在のビュー
		ViewType m_ViewType;							// ビューの種類
		uint m_dwConversion;							//[ime]コンポジションの文字形式
		uint m_dwSentence;								//[ime]入力された文字の種類
		string m_Message = "";							// メッセージ
		/// <summary>
		/// IME state seen at the previous ProcessKey or Return key-down, compared with the current
		/// state in textSearch_KeyDown.
		/// </summary>
		bool m_IsImeInput;								//[ime]
		bool m_IsNoImeFlag;								//[ime]
		IntPtr m_DefaultIme = IntPtr.Zero;				//[ime]
		/// <summary>
		/// Search text at the last ProcessKey or Return key-down; KeyUp closes the box only if the
		/// text has not changed since.
		/// </summary>
		String m_OldImeText = "";						//[ime]
		/// <summary>
		/// Number of font lines the message bar is sized for.
		/// </summary>
		int m_MessageLines = 1;							//[ime]
		/// <summary>
		/// Text at the previous TextChanged, used to tell whether the new text extends it.
		/// </summary>
		String m_OldSearchText = "";					//[search]
		/// <summary>
		/// Set once a search has run from inside the box, so leaving the box does not search a
		/// second time.
		/// </summary>
		bool m_SearchInBox;								//[search]
		/// <summary>
		/// Starts true so the first watchdog tick only clears it and does not clean.
		/// </summary>
		bool m_AnyKeyPressed = true;					//[WatchDog]
		FavoriteListForm m_FavoriteForm;				// お気に入りリストフォーム

		/// <summary>
		/// Built once with the form and reused; Initialize is called before each showing.
		/// </summary>
		Search2chForm m_Search2chform = new Search2chForm();

		delegate void StringParamDelegate(string s);

		/// <summary>
		/// コンストラクタ
		/// </summary>

		public MainForm()
		{
			// Set first so code running during construction can already reach the form through
			// GetInstance.
			m_Instance = this;

			// The manager is initialized before the controls and views are built, since the rest
			// of the constructor reads its Config.
			_2chManager.Instance.Initialize();

			InitializeComponent();

			// ビューのリストを作成
			m_ViewList.Add(new CategoryView());
			// Order matters: a view's index in m_ViewList must equal its ViewType value, because
			// SetView and the view properties look views up by that index.
			m_ViewList.Add(new BoardListView());
			m_ViewList.Add(new ThreadListView());
			m_ViewList.Add(new ThreadView());

			// Each view starts hidden and docked to fill panelMain; SetView later shows exactly
			// the one selected.
			foreach (ViewBase view in m_ViewList) {
				view.Visible = false;
				view.Parent = panelMain;
				view.Dock = DockStyle.Fill;
				view.Enabled = true;
				view.OnStart();
			}

			// ハンドラー登録
			textSearch.KeyUp += new KeyEventHandler(textSearch_KeyUp);
			textSearch.KeyDown += new KeyEventHandler(textSearch_KeyDown);
			textSearch.KeyPress += new KeyPressEventHandler(textSearch_KeyPress);
			textSearch.TextChanged += new EventHandler(textSearch_TextChanged);
			textSearch.GotFocus += new EventHandler(textSearch_GotFocus);
			textSearch.LostFocus += new EventHandler(textSearch_LostFocus);
			this.KeyDown += new KeyEventHandler(MainForm_KeyDown);
			this.KeyUp += new KeyEventHandler(MainForm_KeyUp);
			// Focus landing on a panel or the message label is passed on to the current view, so
			// keys keep reaching it.
			panel1.GotFocus += new EventHandler(Redirect_GotFocus);
			panelMain.GotFocus += new EventHandler(Redirect_GotFocus);
			panelToolBar.GotFocus += new EventHandler(Redirect_GotFocus);
			textBoxMessage.GotFocus += new EventHandler(Redirect_GotFocus);

			textBoxMessage.Dock = DockStyle.Fill;
			textBoxMessage.Font = new Font(Config.Font.Name, Config.MessageFontSize, FontStyle.Regular);

			textSearch.Dock = DockStyle.Fill;
			// borderless, the box is one font line high and fits the message bar
			textSearch.BorderStyle = BorderStyle.None;
			// Hidden until EnterSearch swaps it in for the message label.
			textSearch.Visible = false;
			textSearch.Text = Config.SearchWord;
			textSearch.DisableUpDown = true;
			textSearch.Font = textBoxMessage.Font;
			// Assigning the label's first text as the message rebuilds it with the saved search
			// word in front.
			Message = textBoxMessage.Text;

			// Sizes the bar from the measured font height and MessageLines.
			AutoFitMessageBox();

			// お気に入りリストを作っておく
			FavoriteListForm form = FavoriteForm;

			// 最初はIMEを閉じておく
			ImeManager.ImmAssociateContextEx(Handle, IntPtr.Zero, ImeManager.IACE_CHILDREN);

			// The timer ticks every 60000 ms; see timerWatchDog_Tick.
			timerWatchDog.Enabled = true;
		}

		/// <summary>
		/// ウォッチドッグ
		/// </summary>

		void WatchDog()
		{
		}

		/// <summary>
		/// ビューの種類
		/// </summary>

		public ViewType ViewType
		{
			set
			{
				// Storing the value and then calling SetView, which stores it again, keeps the
				// field and the shown view in step.
				m_ViewType = value;
				SetView(value);
			}

			get
			{
				return m_ViewType;
			}
		}

		/// <summary>
		/// カテゴリービュー
		/// </summary>

		public CategoryView CategoryView
		{
			// Works only while the list order matches ViewType; a reordered list makes these casts
			// throw.
			get { return (CategoryView)m_ViewList[0]; }
		}

        /// <summary>
        /// 板一覧ビュー
        /// </summary>

        public BoardListView BoardListView
        {
            get { return (BoardListView)m_ViewList[1]; }
        }

		/// <summary>
		/// スレッドリストビュー
		/// </summary>

		public ThreadListView ThreadListView
		{
			get { return (ThreadListView)m_ViewList[2]; }
		}

		/// <summary>
		/// スレッドビュー
		/// </summary>

		public ThreadView ThreadView
		{
			get { return (ThreadView)m_ViewList[3]; }
		}

		/// <summary>
		/// サーチワード
		/// </summary>

		public string SearchWord
		{
			get { return textSearch.Text; }
			set
			{
				// Calls from another thread are marshalled to the UI thread with Invoke, which
				// waits until the text is set.
				if (InvokeRequired) {
					this.Invoke(new StringParamDelegate(InternalSetSearchWord),
								new object[] { value });
				}
				else {
					InternalSetSearchWord(value);
				}
			}
		}

		void InternalSetSearchWord(string s)
		{
			// Null is stored as an empty string so the search box never holds null.
			if (s == null)
				s = "";

			textSearch.Text = s;
		}

		/// <summary>
		/// メッセージ
		/// </summary>

		public string Message
		{
			set
			{
				// Same marshalling as SearchWord, so worker threads may post status text.
				if (InvokeRequired) {
					this.Invoke(new StringParamDelegate(InternalSetMessage),
								new object[] { value });
				}
				else {
					InternalSetMessage(value);
				}
			}
			get { return m_Message; }
		}

		void InternalSetMessage(string s)
		{
			m_Message = s;

			// With search text "foo" and message "bar" the label shows "foo | bar"; with an empty
			// search it shows "bar".
			if (string.IsNullOrEmpty(textSearch.Text)) {
				textBoxMessage.Text = m_Message;
			}
			else {
				textBoxMessage.Text = textSearch.Text + " | " + m_Message;
			}
		}

		/// <summary>
		/// お気に入りリストフォーム
		/// </summary>

		public FavoriteListForm FavoriteForm
		{
			get
			{
				// Created on first use; the constructor reads this property once, so later code
				// can use m_FavoriteForm directly.
				if (m_FavoriteForm == null) {
					m_FavoriteForm = new FavoriteListForm();
				}

				return m_FavoriteForm;
			}
		}

		public _2chConfig Config
		{
			get { return _2chManager.Instance.Config; }
		}

		/// <summary>
		/// メッセージ行数
		/// </summary>

		public int MessageLines
		{
			set
			{
				// Re-fits the bar only when the count changes; with FontHeight 12, two lines give
				// a height of 12 * 2 + 2 = 26.
				if (m_MessageLines != value) {
					m_MessageLines = value;
					AutoFitMessageBox();
				}
			}
			get { return m_MessageLines; }
		}

		//----------------------------------------------------
		// パブリック メソッド
		//----------------------------------------------------

		/// <summary>
		/// ビューの変更
		/// </summary>
		/// <param name="viewType">ビューの種類</param>

		public void SetView(ViewType viewType, params object[] args)
		{
			// Focus moves to the form before the old view is hidden.
			Focus();

			// The outgoing view is hidden and told through OnVisible(false) before the new one is
			// shown.
			if (m_CurrentView != null) {
				m_CurrentView.Visible = false;
				m_CurrentView.OnVisible(false);
			}

			// Picks the view whose index equals viewType; ViewType.Max matches none of the four.
			for (int i = 0; i < (int)ViewType.Max; i++) {
				if (viewType == (ViewType)i) {
					m_CurrentView = m_ViewList[i];
					m_CurrentView.Visible = true;
					m_CurrentView.OnVisible(true);
					break;
				}
			}

			m_ViewType = viewType;

			// Each case checks only its own menu item, and may take one argument: a category
			// string, a BoardInfo or a ThreadInfo. Casting a wrong type throws.
			switch (viewType) {
			case ViewType.Category:
				menuItemCategory.Checked = true;
				menuItemBoardList.Checked = false;
				menuItemThreadList.Checked = false;
				menuItemThread.Checked = false;
				break;

			case ViewType.BoardList:
				menuItemCategory.Checked = false;
				menuItemBoardList.Checked = true;
				menuItemThreadList.Checked = false;
				menuItemThread.Checked = false;

				// Without an argument the view keeps whatever it showed before.
				if (args.Length > 0) {
					BoardListView.Category = (string)args[0];
				}
				break;

			case ViewType.ThreadList:
				menuItemCategory.Checked = false;
				menuItemBoardList.Checked = false;
				menuItemThreadList.Checked = true;
				menuItemThread.Checked = false;

				if (args.Length > 0) {
					BoardInfo boardInfo = (BoardInfo)args[0];
					ThreadListView.BoardInfo = boardInfo;
				}
				break;

			case ViewType.Thread:
				menuItemCategory.Checked = false;
				menuItemBoardList.Checked = false;
				menuItemThreadList.Checked = false;
				menuItemThread.Checked = true;

				if (args.Length > 0) {
					ThreadView.Info = (ThreadInfo)args[0];
				}
				break;
			}

			// Focus goes to the new view last, after its content has been set.
			m_CurrentView.Focus();
		}

		/// <summary>
		/// フォントとマージンの更新
		/// </summary>

		void ChangeFontAndMargine()
		{
			// The wait cursor shows while views reload their settings.
			Cursor.Current = Cursors.WaitCursor;

			int m = Config.Margine;
			bool g = Config.GridLines;
			Font f = Config.Font;

			AutoFitMessageBox();

			// Every view re-reads the config through OnConfigChanged, after the bar has been
			// re-fitted.
			foreach (ViewBase view in m_ViewList) {
				view.OnConfigChanged();
			}

			// The favorite list is not a view, so its font and margin are set here from the values
			// read above.
			m_FavoriteForm.m_MainList.Font = f;
			m_FavoriteForm.m_MainList.Margine = m;
			m_FavoriteForm.m_MainList.Refresh();

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// サーチを開始する
		/// </summary>

		void EnterSearch()
		{
			// Cleared so that leaving the box without searching inside it runs one search on
			// LostFocus.
			m_SearchInBox = false;
			textSearch.Visible = true;
			textBoxMessage.Visible = false;

			textSearch.Focus();
		}

		/// <summary>
		/// サーチを終了する
		/// </summary>

		void LeaveSearch()
		{
			// Assigning Message to itself rebuilds the label so it shows the current search word
			// in front.
			Message = Message;
			textSearch.Visible = false;
			textBoxMessage.Visible = true;
			// Brought to front because the label and the search box share the same docked area.
			textBoxMessage.BringToFront();
			m_CurrentView.Focus();
		}

		/// <summary>
		/// メッセージボックスの高さを計算
		/// </summary>

		void AutoFitMessageBox()
		{
			// The font is rebuilt from the config each time, so a changed font name or message
			// size takes effect here.
			textBoxMessage.Font = new Font(Config.Font.Name, Config.MessageFontSize, FontStyle.Regular);
			textSearch.Font = textBoxMessage.Font;
			TextMeasure tm = TextMeasure.GetMeasure(textBoxMessage.Font);
			// For example, FontHeight 13 with one line gives a bar 13 * 1 + 2 = 15 pixels high.
			panelToolBar.Height = tm.FontHeight * MessageLines + 2;
		}

		/// <summary>
		/// ダイアログを表示します
		/// </summary>
		/// <param name="f">フォーム</param>
		/// <returns>ダイアログの結果</returns>

		public DialogResult ShowDialog(Form f)
		{
			// Setting the owner keeps the dialog above this form. It is let go when the dialog
			// closes, and so are the message boxes the dialog showed (they take it as their
			// owner), so a dialog that is kept, or finalized later, reaches no other form.
			f.Owner = this;
			DialogResult result = f.ShowDialog();
			f.Owner = null;
			foreach (Form box in f.OwnedForms) box.Owner = null;
			return result;
		}

		//----------------------------------------------------
		// プロテクテッド・オーバーライド
		//----------------------------------------------------

		/// <summary>
		/// フォームを閉じるとき
		/// </summary>
		/// <param name="e">ハンドルされていない情報</param>

		protected override void OnClosing(CancelEventArgs e)
		{
			// DoEvents lets the wait cursor appear before the slower shutdown work.
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			// ベースを呼び出しておく（リサイズ情報　などの保存）
			base.OnClosing(e);

			// サーチワードを保存しておく
			Config.SearchWord = textSearch.Text;

			// Views finish through OnEnd before the manager is disposed.
			foreach (ViewBase view in m_ViewList) {
				view.OnEnd();
			}

			_2chManager.Instance.Dispose();

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// ハンドルの作成
		/// </summary>

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
		}

		/// <summary>
		/// フォーカスを受け取った時の前処理の作成
		/// </summary>

		private void Redirect_GotFocus(object sender, System.EventArgs e)
		{
			// Sends focus to the current view so keys reach it.
			if (m_CurrentView != null) {
				m_CurrentView.Focus();
			}
		}

		/// <summary>
		/// フォーカスを受け取った時の後処理の作成
		/// </summary>

		protected override void OnGotFocus(EventArgs e)
		{
			if (m_CurrentView != null) {
				m_CurrentView.Focus();
			}
		}


		/// <summary>
		/// フォーカス
		/// </summary>

		protected override void OnActivated(EventArgs e)
		{
			if (m_CurrentView != null) {
				m_CurrentView.Focus();
			}
		}

		//----------------------------------------------------
		// フォームイベント
		//----------------------------------------------------

		// フォームキーダウン

		/// <summary>
		/// キーイベント
		/// </summary>

		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Every key-down counts as activity for the watchdog, even one already handled.
			m_AnyKeyPressed = true;
			if (e.Handled)
				return;

			// With KeyPreview on, the form sees the search box's keys first; returning here leaves
			// them to the box's own handlers.
			if (textSearch.Focused) {
				return;
			}

			// A null Menu means full screen without a menu (see menuItemFullScreen_Click).
			if (this.Menu == null) {
				// With the menu hidden in full screen, F1 or F2 first
				// restore the menu and the normal window. The same key is then sent again as a
				// down and an up event, so the restored menu receives the press the user meant for
				// it.
				if (e.KeyCode == Keys.F1 || e.KeyCode == Keys.F2) {
					Menu = m_MenuMain;
					WindowState = FormWindowState.Normal;
					Application.DoEvents();
					Lorvotor.Windows.Win32.keybd_event((byte)e.KeyValue, 0, 0, 0);
					Lorvotor.Windows.Win32.keybd_event((byte)e.KeyValue, 0, 2, 0);
					e.Handled = true;
					return;
				}
			}

			// KeyData includes modifiers, so a key with Shift or Ctrl can map to a different
			// function.
			_2chFunction function = _2chManager.Instance.KeyToFunc(e.KeyData);
			if (function == _2chFunction.None)
				return;

			switch (function) {
			case _2chFunction.ViewNext:
				{
					// Steps forward through the enum but stops at Thread (Max - 1); from Thread
					// nothing changes, yet the key is still handled.
					int viewType = (int)ViewType;
					if (viewType < (int)ViewType.Max - 1) {
						viewType++;
						ViewType = (ViewType)viewType;
					}

					e.Handled = true;
				}
				break;

			case _2chFunction.ViewPrev:
				{
					// Steps back, stopping at Category (0).
					int viewType = (int)ViewType;
					if (viewType > 0) {
						viewType--;
						ViewType = (ViewType)viewType;
					}

					e.Handled = true;
				}
				break;

			case _2chFunction.SearchStart:
				{
					EnterSearch();
					e.Handled = true;
				}
				break;

			case _2chFunction.FavoritSetting:
				{
					// Runs the same code as the menu item, showing the favorite list as a dialog.
					menuItemFavoriteList_Click(menuItemFavoriteList, new EventArgs());

					e.Handled = true;
				}
				break;

			case _2chFunction.SearchPrev:
				{
					if (!string.IsNullOrEmpty(textSearch.Text)) {
						// The last argument is false here and true for SearchNext, and nothing is
						// searched for an empty search word.
						m_CurrentView.OnSearchItem(textSearch.Text, false, false, false);
					}

					e.Handled = true;
				}
				break;

			case _2chFunction.SearchNext:
				{
					if (!string.IsNullOrEmpty(textSearch.Text)) {
						m_CurrentView.OnSearchItem(textSearch.Text, false, false, true);
					}

					e.Handled = true;
				}
				break;

			case _2chFunction.FullScreen:
				{
					menuItemFullScreen_Click(this, new EventArgs());
					e.Handled = true;
				}
				break;

			case _2chFunction.JumpTop:
				{
					m_CurrentView.JumpTop();
					e.Handled = true;
				}
				break;

			case _2chFunction.JumpEnd:
				{
					m_CurrentView.JumpEnd();
					e.Handled = true;
				}
				break;

			case _2chFunction.Refresh:
				{
					m_CurrentView.RefreshList();
					e.Handled = true;
				}
				break;

			default:
				{
					// Other functions go to the current view, and the key is marked handled only
					// if the view reports it used it.
					if (m_CurrentView.OnFunction(function)) {
						e.Handled = true;
					}

				}
				break;
			}

		}

		// フォームキーアップ

		private void MainForm_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			Keys key = e.KeyCode;
		}

		//----------------------------------------------------
		// メニュー
		//----------------------------------------------------

		private void MainForm_Load(object sender, EventArgs e)
		{
			// The category view is shown first; this is where m_CurrentView first becomes
			// non-null.
			ViewType = ViewType.Category;
		}

		private void menuItemCategory_Click(object sender, EventArgs e)
		{
			ViewType = ViewType.Category;
		}

        private void menuItemBoardList_Click(object sender, EventArgs e)
        {
            ViewType = ViewType.BoardList;
        }

		private void menuItemThreadList_Click(object sender, EventArgs e)
		{
			ViewType = ViewType.ThreadList;
		}

		private void menuItemThread_Click(object sender, EventArgs e)
		{
			ViewType = ViewType.Thread;
		}

		private void menuItemGrid_Click(object sender, EventArgs e)
		{
			// Whenever the grid is toggled, a zero margin becomes 1, and choosing margin 0 turns
			// the grid off, so these menu paths never leave grid lines on with a zero margin.
			menuItemGrid.Checked = !menuItemGrid.Checked;
			Config.GridLines = menuItemGrid.Checked;
			if (Config.Margine == 0) {
				Config.Margine = 1;
			}
			ChangeFontAndMargine();
		}

		private void menuItemSetting_Click(object sender, EventArgs e)
		{
			SettingForm form = new SettingForm();
			form.Config = Config;

			// The modal form is disposed afterwards, because ShowDialog does not dispose it on
			// close.
			if (ShowDialog(form) == DialogResult.OK) {
				// Most setters do not mark the config, so OK does, and Y2.config is written at exit.
				Config.Updated = true;
				ChangeFontAndMargine();
			}
			form.Dispose();
		}

		private void menuItemExit_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		private void menuItemUpdate_Click(object sender, EventArgs e)
		{
			// DoEvents lets the wait cursor paint before the refresh.
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			m_CurrentView.RefreshList();

			Cursor.Current = Cursors.Default;
		}

		private void menuItemFavoriteList_Click(object sender, EventArgs e)
		{
			// The list is rebuilt from the config before each showing, and focus goes back to the
			// view afterwards.
			FavoriteForm.UpdateForm(Config);

			ShowDialog(FavoriteForm);
			m_CurrentView.Focus();
		}

		private void menuItemSetUp_Popup(object sender, EventArgs e)
		{
			// A submenu opened by a click may get no Popup of its own, so the 表示 submenus are
			// prepared here, when 設定 opens.
			menuItemView_Popup(sender, e);
			menuItemFont_Popup(sender, e);
			menuItemMargine_Popup(sender, e);
		}

		private void menuItemOffline_Click(object sender, EventArgs e)
		{
			// Only flips the flag; code elsewhere reads it.
			Config.OfflineMode = !Config.OfflineMode;
		}

		private void menuItemJumpTop_Click(object sender, EventArgs e)
		{
			m_CurrentView.JumpTop();
		}

		private void menuItemJumpBottom_Click(object sender, EventArgs e)
		{
			m_CurrentView.JumpEnd();
		}

		//----------------------------------------------------
		// サーチ
		//----------------------------------------------------

		private void textSearch_GotFocus(object sender, EventArgs e)
		{
			// Gives the window its default IME context while the search box is focused; the
			// constructor and LostFocus detach it again with a zero context and IACE_CHILDREN.
			ImeManager.ImmAssociateContextEx(this.Handle, IntPtr.Zero, ImeManager.IACE_DEFAULT);

			textSearch.SelectAll();
		}

		private void textSearch_LostFocus(object sender, EventArgs e)
		{
			LeaveSearch();

			// Leaving the box after typing without searching runs one forward search with the
			// typed word.
			if (!m_SearchInBox && !string.IsNullOrEmpty(textSearch.Text)) {
				m_CurrentView.OnSearchItem(textSearch.Text, false, false, true);
			}

			ImeManager.ImmAssociateContextEx(this.Handle, IntPtr.Zero, ImeManager.IACE_CHILDREN);
		}

		private void textSearch_TextChanged(object sender, EventArgs e)
		{
			// No search runs on text still being composed in the IME, and m_OldSearchText is left
			// unchanged.
			if (ImeManager.IsImeInput(textSearch)) {
				return;
			}

			string text = textSearch.Text;

			if (textSearch.Visible && !string.IsNullOrEmpty(text)) {
				// The third argument is true when the new text does not contain the old, such as
				// "ab" to "x", and false when it does, such as "ab" to "abc".
				if (string.IsNullOrEmpty(m_OldSearchText) || text.IndexOf(m_OldSearchText) < 0) {
					m_CurrentView.OnSearchItem(text, true, true, true);
				}
				else {
					m_CurrentView.OnSearchItem(text, true, false, true);
				}
				m_SearchInBox = true;
			}

			m_OldSearchText = text;
		}

		private void textSearch_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Handled) {
				return;
			}

			// A Return or ProcessKey press allows KeyUp to close the box only if the IME was
			// inactive both at the previous such press and now, so a Return that completes a
			// composition does not close it.
			if (e.KeyCode == Keys.ProcessKey || e.KeyCode == Keys.Return) {
				// 前回の状態が保存されている
				bool before = m_IsImeInput;
				// 現在の状態
				m_IsImeInput = ImeManager.IsImeInput(textSearch);
				// 前回と現在の状態が同じでfalseなら処理
				if ((before == false) && (m_IsImeInput == false))
					m_IsNoImeFlag = true;
				else
					m_IsNoImeFlag = false;

				m_OldImeText = textSearch.Text;
				e.Handled = true;
			}
			else
				m_IsNoImeFlag = true;

			// Up and PageUp search backward and Down and PageDown search forward without leaving
			// the box.
			if (e.KeyCode == Keys.Prior || e.KeyCode == Keys.Up) {
				m_CurrentView.OnSearchItem(textSearch.Text, false, false, false);
				m_SearchInBox = true;
				e.Handled = true;
			}

			if (e.KeyCode == Keys.Next || e.KeyCode == Keys.Down) {
				m_CurrentView.OnSearchItem(textSearch.Text, false, false, true);
				m_SearchInBox = true;
				e.Handled = true;
			}
		}

		private void textSearch_KeyUp(object sender, KeyEventArgs e)
		{
			// These keys are consumed so they are not processed further.
			if (e.KeyCode == Keys.ProcessKey || e.KeyCode == Keys.Return
				|| e.KeyCode == Keys.Up || e.KeyCode == Keys.Down) {
				e.Handled = true;
			}

			// The box closes only if the text is unchanged since key-down; for example, Return
			// after "abc" typed without the IME closes it.
			if (e.KeyCode == Keys.F23 || e.KeyCode == Keys.Return) {
				if (m_IsNoImeFlag && m_OldImeText == this.textSearch.Text) {
					LeaveSearch();
					e.Handled = true;
					m_IsNoImeFlag = false;
				}
				m_OldImeText = textSearch.Text;
			}
		}

		//
		// キーの入力で発生するイベント
		//

		private void textSearch_KeyPress(object sender, KeyPressEventArgs e)
		{
			// The carriage return is consumed so the box does not take it as input.
			if (e.KeyChar == '\r') {
				e.Handled = true;
			}
		}

		private void menuItemVersion_Click(object sender, EventArgs e)
		{
			string s = string.Format("Y2\r\n - lorvotor's 2channel viewer Version {0}" + "\r\n\r\nCopyright(C) 2006-2009 by lorvotor.", _2chManager.Y2_VERSION);
			MessageBox.Show(s, "バージョン情報", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
		}

		private void menuItemFavoriteAdd_Click(object sender, EventArgs e)
		{
			if (m_CurrentView.CanFavorite) {
				m_CurrentView.OnFavoriteAdd();
			}
		}

		private void menuItemOperate_Popup(object sender, EventArgs e)
		{
			// The write item is enabled only in the thread view and is relabelled in the thread
			// list, where it stays disabled.
			menuItemFavoriteAdd.Enabled = m_CurrentView.CanFavorite;

			menuItemWrite.Text = "書き込む";

			if (m_ViewType == ViewType.Thread) {
				menuItemWrite.Enabled = true;
			}
			else if (m_ViewType == ViewType.ThreadList) {
				menuItemWrite.Text = "ｽﾚ立て";
				menuItemWrite.Enabled = false;
			}
			else {
				menuItemWrite.Enabled = false;
			}

			menuItemRemoveLog.Enabled = (m_ViewType == ViewType.Thread);

			if (m_ViewType == ViewType.ThreadList || m_ViewType == ViewType.Thread) {
				menuItemProperty.Enabled = true;
			}
			else {
				menuItemProperty.Enabled = false;
			}
		}

		private void menuItemFont_Popup(object sender, EventArgs e)
		{
			// The five items show sizes starting two below the current size, with the start kept
			// within 4 to 20; FontSize 10 gives 8 to 12 with 10 checked, and FontSize 5 gives 4 to
			// 8.
			int fontSize = Config.FontSize - 2;
			fontSize = (fontSize < 4) ? 4 : fontSize;
			fontSize = (fontSize > 20) ? 20 : fontSize;

			foreach (MenuItem m in menuItemFont.MenuItems) {
				m.Text = " " + fontSize.ToString() + " pt";
				if (fontSize == Config.FontSize) {
					m.Checked = true;
				}
				else {
					m.Checked = false;
				}
				fontSize++;
			}
		}

		private void menuItemFontSize_Click(object sender, EventArgs e)
		{
			// Depends on the " 10 pt" text written by menuItemFont_Popup: Split(' ') gives "",
			// "10" and "pt", so index 1 holds the size.
			string s = ((MenuItem)sender).Text;
			string[] array = s.Split(' ');

			int size = int.Parse(array[1]);
			Config.FontSize = size;

			ChangeFontAndMargine();
		}

		private void menuItemMargine_Popup(object sender, EventArgs e)
		{
			// Margins outside 0 to 5 show 3 as checked.
			int margine = Config.Margine;

			menuItemMargine0.Checked = false;
			menuItemMargine1.Checked = false;
			menuItemMargine2.Checked = false;
			menuItemMargine3.Checked = false;
			menuItemMargine4.Checked = false;
			menuItemMargine5.Checked = false;

			switch (margine) {
			case 0:
				menuItemMargine0.Checked = true;
				break;

			case 1:
				menuItemMargine1.Checked = true;
				break;

			case 2:
				menuItemMargine2.Checked = true;
				break;

			case 3:
				menuItemMargine3.Checked = true;
				break;

			case 4:
				menuItemMargine4.Checked = true;
				break;

			case 5:
				menuItemMargine5.Checked = true;
				break;

			default:
				menuItemMargine3.Checked = true;
				break;
			}
		}

		private void menuItemMargine0_Click(object sender, EventArgs e)
		{
			// Margin 0 turns off grid lines.
			Config.Margine = 0;
			if (Config.GridLines) {
				Config.GridLines = false;
			}
			ChangeFontAndMargine();
		}

		private void menuItemMargine1_Click(object sender, EventArgs e)
		{
			Config.Margine = 1;
			ChangeFontAndMargine();
		}

		private void menuItemMargine2_Click(object sender, EventArgs e)
		{
			Config.Margine = 2;
			ChangeFontAndMargine();
		}

		private void menuItemMargine3_Click(object sender, EventArgs e)
		{
			Config.Margine = 3;
			ChangeFontAndMargine();
		}

		private void menuItemMargine4_Click(object sender, EventArgs e)
		{
			Config.Margine = 4;
			ChangeFontAndMargine();
		}

		private void menuItemMargine5_Click(object sender, EventArgs e)
		{
			Config.Margine = 5;
			ChangeFontAndMargine();
		}

		private void menuItemView_Popup(object sender, EventArgs e)
		{
			// The full-screen check reads the form's own WindowState record, not the window
			// manager's.
			menuItemGrid.Checked = (Config.GridLines);
			menuItemFullScreen.Checked = (WindowState == FormWindowState.Maximized);
		}

		/// <summary>
		/// The window state as this form last set it: what Form.WindowState reads back comes from
		/// the window manager, which need not follow (a phone's windows always fill the screen).
		/// </summary>
		FormWindowState m_WindowState;
		new FormWindowState WindowState {
			get { return m_WindowState; }
			set { m_WindowState = value; base.WindowState = value; }
		}

		private void menuItemFullScreen_Click(object sender, EventArgs e)
		{
			// Going full screen drops the menu only when FullScreenWithoutMenu is set; going back
			// always restores it.
			if (WindowState == FormWindowState.Normal) {
				if (Config.FullScreenWithoutMenu) {
					Menu = null;
				}

				WindowState = FormWindowState.Maximized;
			}
			else {
				if (Menu == null)
					Menu = m_MenuMain;
				WindowState = FormWindowState.Normal;
			}
		}

		private void menuItemConnect_Click(object sender, EventArgs e)
		{
			// Connects or disconnects depending on whether the site is reachable, with a 10000 ms
			// timeout; a result of 0 means success, and each outcome is shown in the message bar.
			if (Lorvotor.Net.NetUtil.CanConnect("http://www.2ch.net/")) {
				m_Instance.Message = "切断しています...";
				int result = Lorvotor.Net.NetUtil.Disconnect(1000 * 10);
				if (result == 0) {
					m_Instance.Message = "切断しました。";
				}
				else {
					m_Instance.Message = "切断できません。";
				}
			}
			else {
				m_Instance.Message = "接続しています...";
				int result = Lorvotor.Net.NetUtil.Connect("http://www.2ch.net/", 1000 * 10);
				if (result == 0) {
					m_Instance.Message = "接続しました。";
				}
				else {
					m_Instance.Message = "接続できません。";
				}
			}
		}

		private void menuItemWriteAnchor_Click(object sender, EventArgs e)
		{
			if (m_CurrentView == null) {
				return;
			}

			if (ViewType == ViewType.Thread) {
				// These handlers pass 1 for the anchor item, 2 for quote and 0 for a new reply,
				// and do so only in the thread view.
				ThreadView.OnWriteRes(1, 0);
			}
		}

		private void menuItemWriteQuote_Click(object sender, EventArgs e)
		{
			if (m_CurrentView == null) {
				return;
			}

			if (ViewType == ViewType.Thread) {
				ThreadView.OnWriteRes(2, 0);
			}
		}

		private void menuItemWriteNew_Click(object sender, EventArgs e)
		{
			if (m_CurrentView == null) {
				return;
			}

			if (ViewType == ViewType.Thread) {
				ThreadView.OnWriteRes(0, 0);
			}
		}

		private void menuItemProperty_Click(object sender, EventArgs e)
		{
			if (m_CurrentView != null) {
				m_CurrentView.OnProperty();
			}
		}

		private void menuItemRemoveLog_Click(object sender, EventArgs e)
		{
			if (m_CurrentView != null) {
				m_CurrentView.OnRemoveLog();
			}
		}

		private void menuItemBackAnchor_Click(object sender, EventArgs e)
		{
			// Goes back through the view's function handler, as a key press would.
			m_CurrentView.OnFunction(_2chFunction.AnchorBack);
		}

		private void menuItemSearch2ch_Click(object sender, EventArgs e)
		{
			// On OK the thread list opens with BoardInfo.Find2chInfo as its board.
			m_Search2chform.Initialize();
			if (ShowDialog(m_Search2chform) == DialogResult.OK) {
				SetView(ViewType.ThreadList, BoardInfo.Find2chInfo);
			}
		}

		private void menuItemCopy_Click(object sender, EventArgs e)
		{
			m_CurrentView.OnCopy();
		}

		private void menuItemPrev100_Click(object sender, EventArgs e)
		{
			m_CurrentView.OnFunction(_2chFunction.JumpPrev100);
		}

		private void menuItemNext100_Click(object sender, EventArgs e)
		{
			m_CurrentView.OnFunction(_2chFunction.JumpNext100);
		}

		private void timerWatchDog_Tick(object sender, EventArgs e)
		{
			// 起きたとき、アクティブなら何もしない
			if (m_AnyKeyPressed) {
				m_AnyKeyPressed = false;
			}
			else {
				_2chManager.Instance.Cleaning();
			}
		}

		private void MainForm_KeyDown_1(object sender, KeyEventArgs e)
		{
		}

		//----------------------------------------------------
		// デザイナ
		//----------------------------------------------------

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuItem menuItemOperate;
		private System.Windows.Forms.MenuItem menuItemSetUp;
		private System.Windows.Forms.Panel panelToolBar;
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.MenuItem menuSeparator3;
		private System.Windows.Forms.MenuItem menuItemCategory;
		private System.Windows.Forms.MenuItem menuItemBoardList;
		private System.Windows.Forms.MenuItem menuItemThreadList;
		private System.Windows.Forms.MenuItem menuItemThread;
		private System.Windows.Forms.MenuItem menuItemUpdate;
		private System.Windows.Forms.MenuItem menuItemJump;
		private System.Windows.Forms.MenuItem menuItemJumpTop;
		private System.Windows.Forms.MenuItem menuItemJumpBottom;
		private System.Windows.Forms.MenuItem menuItemView;
		private System.Windows.Forms.MenuItem menuItemFont;
		private System.Windows.Forms.MenuItem menuItemFavoriteList;
		private System.Windows.Forms.MenuItem menuItemFavoriteAdd;
		private System.Windows.Forms.MenuItem menuSeparator4;
		private System.Windows.Forms.MenuItem menuItemWrite;
		private System.Windows.Forms.MenuItem menuItemProperty;
		private System.Windows.Forms.MenuItem menuSeparator2;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemVersion;
		private System.Windows.Forms.MenuItem menuItemSetting;
		private System.Windows.Forms.MenuItem menuItemSeparator1;
		private Lorvotor.Windows.TextBoxIme textSearch;
		private Lorvotor.Windows.YLabel textBoxMessage;
		private System.Windows.Forms.MenuItem menuItemMargine;
		private System.Windows.Forms.MenuItem menuItemMargine1;
		private System.Windows.Forms.MenuItem menuItemMargine2;
		private System.Windows.Forms.MenuItem menuItemMargine3;
		private System.Windows.Forms.MenuItem menuItemMargine4;
		private System.Windows.Forms.MenuItem menuItemMargine5;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.MenuItem menuItemGrid;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItemMargine0;
		internal System.Windows.Forms.MainMenu m_MenuMain;
		private System.Windows.Forms.MenuItem menuItemFullScreen;
		private System.Windows.Forms.MenuItem menuItemRemoveLog;
		private System.Windows.Forms.MenuItem menuItemBackAnchor;
		private System.Windows.Forms.MenuItem menuItemViewSelect;
		private System.Windows.Forms.MenuItem menuItemSearch2ch;
		private System.Windows.Forms.MenuItem menuItemCopy;
		private System.Windows.Forms.MenuItem menuItemPrev100;
		private System.Windows.Forms.MenuItem menuItemNext100;
		private System.Windows.Forms.Timer timerWatchDog;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>

		protected override void Dispose(bool disposing)
		{
			// Disposes designer components before the base form.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer setup: builds both menus and the top bar, sets KeyPreview so the form sees keys
		/// before its controls, and shows "1" to "5" on the font items until menuItemFont_Popup
		/// relabels them.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.m_MenuMain = new System.Windows.Forms.MainMenu();
			this.menuItemSetUp = new System.Windows.Forms.MenuItem();
			this.menuItemView = new System.Windows.Forms.MenuItem();
			this.menuItemFont = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemMargine = new System.Windows.Forms.MenuItem();
			this.menuItemMargine0 = new System.Windows.Forms.MenuItem();
			this.menuItemMargine1 = new System.Windows.Forms.MenuItem();
			this.menuItemMargine2 = new System.Windows.Forms.MenuItem();
			this.menuItemMargine3 = new System.Windows.Forms.MenuItem();
			this.menuItemMargine4 = new System.Windows.Forms.MenuItem();
			this.menuItemMargine5 = new System.Windows.Forms.MenuItem();
			this.menuItemGrid = new System.Windows.Forms.MenuItem();
			this.menuItemFullScreen = new System.Windows.Forms.MenuItem();
			this.menuItemSetting = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuItemVersion = new System.Windows.Forms.MenuItem();
			this.menuItemOperate = new System.Windows.Forms.MenuItem();
			this.menuItemFavoriteList = new System.Windows.Forms.MenuItem();
			this.menuItemFavoriteAdd = new System.Windows.Forms.MenuItem();
			this.menuItemUpdate = new System.Windows.Forms.MenuItem();
			this.menuSeparator4 = new System.Windows.Forms.MenuItem();
			this.menuItemViewSelect = new System.Windows.Forms.MenuItem();
			this.menuItemCategory = new System.Windows.Forms.MenuItem();
			this.menuItemBoardList = new System.Windows.Forms.MenuItem();
			this.menuItemThreadList = new System.Windows.Forms.MenuItem();
			this.menuItemThread = new System.Windows.Forms.MenuItem();
			this.menuItemJump = new System.Windows.Forms.MenuItem();
			this.menuItemJumpTop = new System.Windows.Forms.MenuItem();
			this.menuItemJumpBottom = new System.Windows.Forms.MenuItem();
			this.menuItemPrev100 = new System.Windows.Forms.MenuItem();
			this.menuItemNext100 = new System.Windows.Forms.MenuItem();
			this.menuItemBackAnchor = new System.Windows.Forms.MenuItem();
			this.menuSeparator3 = new System.Windows.Forms.MenuItem();
			this.menuItemProperty = new System.Windows.Forms.MenuItem();
			this.menuItemRemoveLog = new System.Windows.Forms.MenuItem();
			this.menuItemCopy = new System.Windows.Forms.MenuItem();
			this.menuItemWrite = new System.Windows.Forms.MenuItem();
			this.menuItemSearch2ch = new System.Windows.Forms.MenuItem();
			this.menuSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.panelToolBar = new System.Windows.Forms.Panel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.textBoxMessage = new Lorvotor.Windows.YLabel();
			this.textSearch = new Lorvotor.Windows.TextBoxIme();
			this.panelMain = new System.Windows.Forms.Panel();
			this.timerWatchDog = new System.Windows.Forms.Timer();
			this.panelToolBar.SuspendLayout();
			this.SuspendLayout();
			//
			// m_MenuMain
			//
			this.m_MenuMain.MenuItems.Add(this.menuItemSetUp);
			this.m_MenuMain.MenuItems.Add(this.menuItemOperate);
			//
			// menuItemSetUp
			//
			this.menuItemSetUp.MenuItems.Add(this.menuItemView);
			this.menuItemSetUp.MenuItems.Add(this.menuItemSetting);
			this.menuItemSetUp.MenuItems.Add(this.menuItemSeparator1);
			this.menuItemSetUp.MenuItems.Add(this.menuItemVersion);
			this.menuItemSetUp.Text = "設定";
			this.menuItemSetUp.Popup += new System.EventHandler(this.menuItemSetUp_Popup);
			//
			// menuItemView
			//
			this.menuItemView.MenuItems.Add(this.menuItemFont);
			this.menuItemView.MenuItems.Add(this.menuItemMargine);
			this.menuItemView.MenuItems.Add(this.menuItemGrid);
			this.menuItemView.MenuItems.Add(this.menuItemFullScreen);
			this.menuItemView.Text = "表示";
			this.menuItemView.Popup += new System.EventHandler(this.menuItemView_Popup);
			//
			// menuItemFont
			//
			this.menuItemFont.MenuItems.Add(this.menuItem1);
			this.menuItemFont.MenuItems.Add(this.menuItem2);
			this.menuItemFont.MenuItems.Add(this.menuItem3);
			this.menuItemFont.MenuItems.Add(this.menuItem4);
			this.menuItemFont.MenuItems.Add(this.menuItem5);
			this.menuItemFont.Text = "フォント";
			this.menuItemFont.Popup += new System.EventHandler(this.menuItemFont_Popup);
			//
			// menuItem1
			//
			this.menuItem1.Text = "1";
			this.menuItem1.Click += new System.EventHandler(this.menuItemFontSize_Click);
			//
			// menuItem2
			//
			this.menuItem2.Text = "2";
			this.menuItem2.Click += new System.EventHandler(this.menuItemFontSize_Click);
			//
			// menuItem3
			//
			this.menuItem3.Text = "3";
			this.menuItem3.Click += new System.EventHandler(this.menuItemFontSize_Click);
			//
			// menuItem4
			//
			this.menuItem4.Text = "4";
			this.menuItem4.Click += new System.EventHandler(this.menuItemFontSize_Click);
			//
			// menuItem5
			//
			this.menuItem5.Text = "5";
			this.menuItem5.Click += new System.EventHandler(this.menuItemFontSize_Click);
			//
			// menuItemMargine
			//
			this.menuItemMargine.MenuItems.Add(this.menuItemMargine0);
			this.menuItemMargine.MenuItems.Add(this.menuItemMargine1);
			this.menuItemMargine.MenuItems.Add(this.menuItemMargine2);
			this.menuItemMargine.MenuItems.Add(this.menuItemMargine3);
			this.menuItemMargine.MenuItems.Add(this.menuItemMargine4);
			this.menuItemMargine.MenuItems.Add(this.menuItemMargine5);
			this.menuItemMargine.Text = "マージン";
			this.menuItemMargine.Popup += new System.EventHandler(this.menuItemMargine_Popup);
			//
			// menuItemMargine0
			//
			this.menuItemMargine0.Text = " 0 pt";
			this.menuItemMargine0.Click += new System.EventHandler(this.menuItemMargine0_Click);
			//
			// menuItemMargine1
			//
			this.menuItemMargine1.Text = " 1 pt";
			this.menuItemMargine1.Click += new System.EventHandler(this.menuItemMargine1_Click);
			//
			// menuItemMargine2
			//
			this.menuItemMargine2.Text = " 2 pt";
			this.menuItemMargine2.Click += new System.EventHandler(this.menuItemMargine2_Click);
			//
			// menuItemMargine3
			//
			this.menuItemMargine3.Text = " 3 pt";
			this.menuItemMargine3.Click += new System.EventHandler(this.menuItemMargine3_Click);
			//
			// menuItemMargine4
			//
			this.menuItemMargine4.Text = " 4 pt";
			this.menuItemMargine4.Click += new System.EventHandler(this.menuItemMargine4_Click);
			//
			// menuItemMargine5
			//
			this.menuItemMargine5.Text = " 5 pt";
			this.menuItemMargine5.Click += new System.EventHandler(this.menuItemMargine5_Click);
			//
			// menuItemGrid
			//
			this.menuItemGrid.Text = "グリッド";
			this.menuItemGrid.Click += new System.EventHandler(this.menuItemGrid_Click);
			//
			// menuItemFullScreen
			//
			this.menuItemFullScreen.Text = "フルスクリーン";
			this.menuItemFullScreen.Click += new System.EventHandler(this.menuItemFullScreen_Click);
			//
			// menuItemSetting
			//
			this.menuItemSetting.Text = "設定";
			this.menuItemSetting.Click += new System.EventHandler(this.menuItemSetting_Click);
			//
			// menuItemSeparator1
			//
			this.menuItemSeparator1.Text = "-";
			//
			// menuItemVersion
			//
			this.menuItemVersion.Text = "バージョン";
			this.menuItemVersion.Click += new System.EventHandler(this.menuItemVersion_Click);
			//
			// menuItemOperate
			//
			this.menuItemOperate.MenuItems.Add(this.menuItemFavoriteList);
			this.menuItemOperate.MenuItems.Add(this.menuItemFavoriteAdd);
			this.menuItemOperate.MenuItems.Add(this.menuItemUpdate);
			this.menuItemOperate.MenuItems.Add(this.menuSeparator4);
			this.menuItemOperate.MenuItems.Add(this.menuItemViewSelect);
			this.menuItemOperate.MenuItems.Add(this.menuItemJump);
			this.menuItemOperate.MenuItems.Add(this.menuSeparator3);
			this.menuItemOperate.MenuItems.Add(this.menuItemProperty);
			this.menuItemOperate.MenuItems.Add(this.menuItemRemoveLog);
			this.menuItemOperate.MenuItems.Add(this.menuItemCopy);
			this.menuItemOperate.MenuItems.Add(this.menuItemWrite);
			this.menuItemOperate.MenuItems.Add(this.menuItemSearch2ch);
			this.menuItemOperate.MenuItems.Add(this.menuSeparator2);
			this.menuItemOperate.MenuItems.Add(this.menuItemExit);
			this.menuItemOperate.Text = "操作";
			this.menuItemOperate.Popup += new System.EventHandler(this.menuItemOperate_Popup);
			//
			// menuItemFavoriteList
			//
			this.menuItemFavoriteList.Text = "お気に入り表示";
			this.menuItemFavoriteList.Click += new System.EventHandler(this.menuItemFavoriteList_Click);
			//
			// menuItemFavoriteAdd
			//
			this.menuItemFavoriteAdd.Text = "お気に入り登録";
			this.menuItemFavoriteAdd.Click += new System.EventHandler(this.menuItemFavoriteAdd_Click);
			//
			// menuItemUpdate
			//
			this.menuItemUpdate.Text = "最新取得";
			this.menuItemUpdate.Click += new System.EventHandler(this.menuItemUpdate_Click);
			//
			// menuSeparator4
			//
			this.menuSeparator4.Text = "-";
			//
			// menuItemViewSelect
			//
			this.menuItemViewSelect.MenuItems.Add(this.menuItemCategory);
			this.menuItemViewSelect.MenuItems.Add(this.menuItemBoardList);
			this.menuItemViewSelect.MenuItems.Add(this.menuItemThreadList);
			this.menuItemViewSelect.MenuItems.Add(this.menuItemThread);
			this.menuItemViewSelect.Text = "ビュー";
			//
			// menuItemCategory
			//
			this.menuItemCategory.Checked = true;
			this.menuItemCategory.Text = "カテゴリー一覧";
			this.menuItemCategory.Click += new System.EventHandler(this.menuItemCategory_Click);
			//
			// menuItemBoardList
			//
			this.menuItemBoardList.Text = "板一覧";
			this.menuItemBoardList.Click += new System.EventHandler(this.menuItemBoardList_Click);
			//
			// menuItemThreadList
			//
			this.menuItemThreadList.Text = "スレ一覧";
			this.menuItemThreadList.Click += new System.EventHandler(this.menuItemThreadList_Click);
			//
			// menuItemThread
			//
			this.menuItemThread.Text = "スレ";
			this.menuItemThread.Click += new System.EventHandler(this.menuItemThread_Click);
			//
			// menuItemJump
			//
			this.menuItemJump.MenuItems.Add(this.menuItemJumpTop);
			this.menuItemJump.MenuItems.Add(this.menuItemJumpBottom);
			this.menuItemJump.MenuItems.Add(this.menuItemPrev100);
			this.menuItemJump.MenuItems.Add(this.menuItemNext100);
			this.menuItemJump.MenuItems.Add(this.menuItemBackAnchor);
			this.menuItemJump.Text = "ジャンプ";
			//
			// menuItemJumpTop
			//
			this.menuItemJumpTop.Text = "先頭";
			this.menuItemJumpTop.Click += new System.EventHandler(this.menuItemJumpTop_Click);
			//
			// menuItemJumpBottom
			//
			this.menuItemJumpBottom.Text = "最後";
			this.menuItemJumpBottom.Click += new System.EventHandler(this.menuItemJumpBottom_Click);
			//
			// menuItemPrev100
			//
			this.menuItemPrev100.Text = "100レス↑";
			this.menuItemPrev100.Click += new System.EventHandler(this.menuItemPrev100_Click);
			//
			// menuItemNext100
			//
			this.menuItemNext100.Text = "100レス↓";
			this.menuItemNext100.Click += new System.EventHandler(this.menuItemNext100_Click);
			//
			// menuItemBackAnchor
			//
			this.menuItemBackAnchor.Text = "前のﾚｽへ戻る";
			this.menuItemBackAnchor.Click += new System.EventHandler(this.menuItemBackAnchor_Click);
			//
			// menuSeparator3
			//
			this.menuSeparator3.Text = "-";
			//
			// menuItemProperty
			//
			this.menuItemProperty.Text = "プロパティ";
			this.menuItemProperty.Click += new System.EventHandler(this.menuItemProperty_Click);
			//
			// menuItemRemoveLog
			//
			this.menuItemRemoveLog.Text = "ログ削除";
			this.menuItemRemoveLog.Click += new System.EventHandler(this.menuItemRemoveLog_Click);
			//
			// menuItemCopy
			//
			this.menuItemCopy.Text = "コピー";
			this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
			//
			// menuItemWrite
			//
			this.menuItemWrite.Text = "書き込み";
			this.menuItemWrite.Click += new System.EventHandler(this.menuItemWriteNew_Click);
			//
			// menuItemSearch2ch
			//
			this.menuItemSearch2ch.Text = "２ちゃんねる検索";
			this.menuItemSearch2ch.Click += new System.EventHandler(this.menuItemSearch2ch_Click);
			//
			// menuSeparator2
			//
			this.menuSeparator2.Text = "-";
			//
			// menuItemExit
			//
			this.menuItemExit.Text = "終了";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			//
			// panelToolBar
			//
			this.panelToolBar.BackColor = System.Drawing.Color.White;
			this.panelToolBar.Controls.Add(this.panel1);
			this.panelToolBar.Controls.Add(this.textBoxMessage);
			this.panelToolBar.Controls.Add(this.textSearch);
			this.panelToolBar.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelToolBar.Location = new System.Drawing.Point(0, 0);
			this.panelToolBar.Name = "panelToolBar";
			this.panelToolBar.Size = new System.Drawing.Size(240, 16);
			//
			// panel1
			//
			this.panel1.BackColor = System.Drawing.Color.Black;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 15);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(240, 1);
			//
			// textBoxMessage
			//
			this.textBoxMessage.BackColor = System.Drawing.Color.AliceBlue;
			this.textBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxMessage.Font = new System.Drawing.Font("Tahoma", 6.5F, System.Drawing.FontStyle.Regular);
			this.textBoxMessage.ForeColor = System.Drawing.Color.Black;
			this.textBoxMessage.Location = new System.Drawing.Point(0, 0);
			this.textBoxMessage.Name = "textBoxMessage";
			this.textBoxMessage.Size = new System.Drawing.Size(240, 16);
			this.textBoxMessage.TabIndex = 1;
			this.textBoxMessage.Text = "起動しました。";
			this.textBoxMessage.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.textBoxMessage.WordWrap = true;
			//
			// textSearch
			//
			this.textSearch.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textSearch.Font = new System.Drawing.Font("Tahoma", 6.5F, System.Drawing.FontStyle.Regular);
			this.textSearch.ForeColor = System.Drawing.SystemColors.ControlText;
			this.textSearch.Location = new System.Drawing.Point(0, 0);
			this.textSearch.MaxLength = 64;
			this.textSearch.Name = "textSearch";
			this.textSearch.Size = new System.Drawing.Size(240, 16);
			this.textSearch.TabIndex = 1;
			this.textSearch.WordWrap = false;
			this.textSearch.GotFocus += new System.EventHandler(this.textSearch_GotFocus);
			this.textSearch.LostFocus += new System.EventHandler(this.textSearch_LostFocus);
			//
			// panelMain
			//
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point(0, 16);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(240, 250);
			//
			// timerWatchDog
			//
			this.timerWatchDog.Interval = 60000;
			this.timerWatchDog.Tick += new System.EventHandler(this.timerWatchDog_Tick);
			//
			// MainForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(240, 266);
			this.Controls.Add(this.panelMain);
			this.Controls.Add(this.panelToolBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Menu = this.m_MenuMain;
			this.Name = "MainForm";
			this.Text = "Y2";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.panelToolBar.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}

	/// <summary>
	/// ビューの種類
	/// </summary>

	public enum ViewType
	{
		/// <summary>
		/// Each value is the index of its view in m_ViewList.
		/// </summary>
		Category = 0,
        BoardList,
		ThreadList,
		Thread,

		/// <summary>
		/// Counts the views; SetView and ViewNext use it as their upper bound.
		/// </summary>
		Max
	}
}
