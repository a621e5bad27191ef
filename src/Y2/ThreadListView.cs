/*
 * Shows a board's thread list in a list control and keeps it filled, sorted and sized. Setting
 * BoardInfo is the entry point: it records the board in the history, clears the list, then loads
 * rows from a search result, from the board's cached list, or from a download. Download data
 * arrives in chunks; each chunk is parsed only up to its last complete line, and m_Offset
 * remembers where the next chunk must resume. The sort key, the column visibility flags and the
 * history are shared between the list, the menus built in InitMenu and the config saved in OnEnd
 * and restored in OnStart. Every status text goes to MainForm's message area.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;

using Lorvotor;
using Lorvotor.Windows;
using Lorvotor.Common;
using Lorvotor._2ch;
using System.Collections;

namespace Y2
{
    /// <summary>
    /// ｽﾚ一覧画面
    /// </summary>
    public class ThreadListView : ListViewBase
    {

        #region メンバ
        /// <summary>
        /// Board whose threads are listed; null until the setter first runs, and many members read
        /// it without a null check.
        /// </summary>
        private BoardInfo m_BoardInfo;
        private List<ThreadInfo> m_ThreadList;
        /// <summary>
        /// Byte index in the download buffer where the next unparsed line starts. It is reset to 0
        /// per download and advanced only past whole lines, and it is written from the data
        /// callback.
        /// </summary>
        private volatile int m_Offset;
        /// <summary>
        /// How many lines the main form's message area needs so the longest title fits; recomputed
        /// by UpdateColumnSize and pushed to MainForm when this view is shown.
        /// </summary>
        private int m_MessageLines = 1;
        private ThreadListViewMode m_ViewMode;
        private ThreadListColumn m_SortKey;
        /// <summary>
        /// Recently opened boards, oldest first and newest last; AddHistory trims it to the
        /// configured maximum from the front.
        /// </summary>
        List<BoardInfo> m_History = new List<BoardInfo>();

        MenuItemEx m_MenuRoot;
        MenuItemEx m_MenuSettingRoot;
        MenuItemEx m_MenuSelectItem;
        MenuItemEx[] m_MenuSelectItems;
        MenuItemEx m_MenuSelectSort;
        MenuItemEx[] m_MenuSelectSortItems;
        MenuItemEx m_ChangeViewMode;
        MenuItemEx m_MenuSeparator;
        MenuItemEx m_MenuNone;
        /// <summary>
        /// The main form's first two menu items, saved by ChangeMenu so UndoMenu can put them back.
        /// </summary>
        MenuItem[] m_OldMenu = new MenuItem[2];
        /// <summary>
        /// One flag per ThreadListColumn, indexed by the column's integer value; false hides that
        /// column in Normal view mode.
        /// </summary>
        bool[] m_ColumnShowFlags;
        private System.ComponentModel.IContainer components;
        #endregion

        private delegate void StringParamDelegate(string s);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ThreadListView()
        {
            // Builds one header per ThreadListColumn in enumeration order, so a column's index
            // equals its enum's position. The menu and sort code cast column enums straight to
            // indexes and rely on this.
            InitializeComponent();

            m_MainList.BeginUpdate();
            int columnIndex = 0;
            var list = Util.Enumerate<ThreadListColumn>();
            foreach (var type in list)
            {
                YColumnHeader header = new YColumnHeader();
                header.Text = Util.GetDescriptionAttribute(type);
                header.TextAlign = HorizontalAlignment.Right;
                header.TextVAlign = VerticalAlignment.Center;
                m_MainList.Columns.Add(header);
                columnIndex++;
            }
            // Fixed starting widths for the first five columns; column 1 is the wide, left-aligned
            // title column. UpdateColumnSize later recomputes them.
            m_MainList.Columns[0].Width = 26;
            m_MainList.Columns[1].Width = 600;
            m_MainList.Columns[1].TextAlign = HorizontalAlignment.Left;
            m_MainList.Columns[2].Width = 26;
            m_MainList.Columns[3].Width = 26;
            m_MainList.Columns[4].Width = 26;

            m_ColumnShowFlags = new bool[list.Count];

            // Every column starts visible; OnStart may overwrite these flags from the config.
            ArrayUtil.Fill(m_ColumnShowFlags, true);

            m_MainList.Resize += new System.EventHandler(MainList_Resize);
            m_MainList.KeyDown += new KeyEventHandler(m_MainList_KeyDown);
            m_MainList.ItemSelected += new EventHandler(m_MainList_ItemSelected);
            m_MainList.EndUpdate();
            
        }

        public string BoardName
        {
            get
            {
                // Null before any board has been set, so callers such as the caption code must
                // accept null here.
                if (m_BoardInfo == null)
                {
                    return null;
                }
                 return  m_BoardInfo.BoardName;
            }
        }

        /// <summary>
        /// 板情報を設定、今後コイツを使う
        /// </summary>
        public BoardInfo BoardInfo
        {
            get
            {
                return m_BoardInfo;
            }
            set
            {
                // Setting the board already shown does nothing, except for a search result, which
                // is always reloaded because its content is carried by the value itself.
                if (m_BoardInfo != null )
                {
                    if(!value.IsFind2ch)
                    {
                        if(m_BoardInfo.Equals(value))
                        {
                            return;
                        }
                    }
                }
                // The order matters: the history and caption are updated first, then Clear empties
                // the list so that the row numbers from LoadData restart at 1.
                m_BoardInfo = value;
                AddHistory(value);
                UpdateCaption();
                Clear();
                byte[] data;
                if (value.IsFind2ch)
                {
                    // Search-result threads are already built, so they are shown in their given
                    // order without calling Sort.
                    LoadData(value.SearchResult);
                    UpdateColumnSize();
                    if (m_MainList.Items.Count > 0)
                    {
                        // Clear set SelectedIndex to 0, so after a non-empty load the first row is
                        // selected and its title becomes the status message.
                        ThreadInfo first = (ThreadInfo)m_MainList.SelectedItem.Tag;
                        MainForm.GetInstance().Message = GetMessageTitle(first);
                    }
                    else
                    {
                        MainForm.GetInstance().Message = "";
                    }
                }
                else
                {
                    MainForm.GetInstance().Message = "ｽﾚ一覧 ｷｬｯｼｭ確認…";
                    // DoEvents lets the status text repaint before the blocking cache read.
                    Application.DoEvents();
                    // A null result means there is no cached list, which starts a network download
                    // instead.
                    data = m_BoardInfo.ReadThreadListCache();
                    if (data != null)
                    {
                        MainForm.GetInstance().Message = "ｽﾚ一覧 解析中…";
                        Application.DoEvents();
                        // The whole cache buffer is parsed in one pass; its last incomplete line,
                        // if any, is dropped.
                        LoadData(data, 0, data.Length);
                        Sort();
                        UpdateColumnSize();
                        if (m_MainList.Items.Count > 0)
                        {
                            ThreadInfo first = (ThreadInfo)m_MainList.SelectedItem.Tag;
                            MainForm.GetInstance().Message = GetMessageTitle(first);
                        }
                        else
                        {
                            MainForm.GetInstance().Message = "";
                        }
                    }
                    else
                    {
                        StartDownload();
                    }
                }
            }
        }

        /// <summary>
        /// The list itself is handed out and taken in, so the caller and this view share one
        /// instance.
        /// </summary>
        public List<BoardInfo> History
        {
            get { return m_History; }
            set { m_History = value; }
        }


        private MenuItemEx CreateMenu(string text)
        {
            MenuItemEx m = new MenuItemEx();
            m.Text = text;
            m.Enabled = true;
            return m;
        }

        /// <summary>
        /// Builds the menu tree only once; ChangeMenu calls this every time the view is shown, and
        /// the null check on m_MenuRoot makes the later calls return at once. Both submenus get one
        /// item per column, and each item's Tag is its ThreadListColumn so the click handlers know
        /// which column was picked.
        /// </summary>
        private void InitMenu()
        {
            if (m_MenuRoot != null)
            {
                return;
            }
            m_MenuRoot = CreateMenu("履歴/設定");
            var list = Util.Enumerate<ThreadListColumn>();
            m_MenuSelectItem = CreateMenu("表示項目選択");
            m_MenuSelectItems = new MenuItemEx[list.Count];
            m_MenuSelectSort = CreateMenu("ソート");
            m_MenuSelectSortItems = new MenuItemEx[list.Count];

            int n = 0;
            foreach (var type in list)
            {
                m_MenuSelectItems[n] = CreateMenu(Util.GetDescriptionAttribute(type));
                m_MenuSelectItems[n].Tag = type;
                m_MenuSelectItem.MenuItems.Add(m_MenuSelectItems[n]);
                m_MenuSelectItems[n].Click += new System.EventHandler(m_MenuSelectItem_Click);

                m_MenuSelectSortItems[n] = CreateMenu(Util.GetDescriptionAttribute(type));
                m_MenuSelectSortItems[n].Tag = type;
                m_MenuSelectSort.MenuItems.Add(m_MenuSelectSortItems[n]);
                m_MenuSelectSortItems[n].Click += new EventHandler(m_MenuSelectSort_Click);

                n++;
            }
            m_ChangeViewMode = CreateMenu("表示ﾓｰﾄﾞ切替");
            m_MenuSeparator = CreateMenu("-");
            m_MenuNone = CreateMenu("(なし)");
            m_MenuSeparator.Enabled = false;

            m_MenuSettingRoot = CreateMenu("表示設定");
            m_MenuSettingRoot.MenuItems.Add(m_MenuSelectSort);
            m_MenuSettingRoot.MenuItems.Add(m_MenuSelectItem);
            m_MenuSettingRoot.MenuItems.Add(m_ChangeViewMode);
            m_MenuRoot.MenuItems.Add(m_MenuSeparator);

            // The title column is always shown: its item is kept checked and disabled, and Normal
            // mode never hides the Title index.
            m_MenuSelectItems[1].Checked = true;
            m_MenuSelectItems[1].Enabled = false;

            m_MenuRoot.Popup += new EventHandler(m_MenuRoot_Popup);
            m_MenuSettingRoot.Popup += new EventHandler(m_MenuSettingRoot_Popup);
            m_MenuSelectItem.Popup += new EventHandler(m_MenuSelectItem_Popup);
            m_MenuSelectSort.Popup += m_MenuSelectSort_Popup;

            m_ChangeViewMode.Click += new EventHandler(m_MenuTitleOnly_Click);
        }

        void m_MenuSelectItem_Click(object sender, EventArgs e)
        {
            MenuItemEx menu = (MenuItemEx)sender;
            // Flips the flag of the clicked column and recomputes widths; in Normal mode a hidden
            // column gets width 0.
            m_ColumnShowFlags[(int)menu.Tag] = !m_ColumnShowFlags[(int)menu.Tag];
            UpdateColumnSize();
        }

        void m_MenuSelectItem_Popup(object sender, EventArgs e)
        {
            int n = 0;
            foreach (bool show in m_ColumnShowFlags)
            {
                // Syncs the check marks with the flags each time the submenu opens, since the
                // flags can also change in OnStart.
                m_MenuSelectItems[n++].Checked = show;
            }
        }

        void m_MenuSelectSort_Click(object sender, EventArgs e)
        {
            MenuItemEx menu = (MenuItemEx)sender;
            // Changes the sort key and re-sorts at once. The key is also kept for later loads and
            // saved in OnEnd.
            m_SortKey = (ThreadListColumn)menu.Tag;
            m_MainList.BeginUpdate();
            Sort();
            m_MainList.EndUpdate();
        }

        void m_MenuSelectSort_Popup(object sender, EventArgs e)
        {
            foreach (var type in Util.Enumerate<ThreadListColumn>())
            {
                // Indexes the item array by the enum's integer value, which only matches when the
                // enum values are 0, 1, 2… in declaration order.
                MenuItemEx item = m_MenuSelectSortItems[(int)type];
                item.Checked = ((ThreadListColumn)item.Tag) == m_SortKey;
            }
        }

        void m_MenuSettingRoot_Popup(object sender, EventArgs e)
        {
        }

        void m_MenuTitleOnly_Click(object sender, EventArgs e)
        {
            // Forwards to OnFunction, which moves the view mode to the next value.
            OnFunction(_2chFunction.TitleOnly);
        }


        void m_MenuRoot_Popup(object sender, EventArgs e)
        {
            // A temporary item is added first, and the loop below stops when one item remains. The
            // menu therefore never runs empty while it is rebuilt; the temporary item is removed
            // again at the end.
            MenuItem menu = new MenuItem();
            m_MenuRoot.MenuItems.Add(menu);
            while (m_MenuRoot.MenuItems.Count > 1)
            {
                MenuItem item = m_MenuRoot.MenuItems[0];
                m_MenuRoot.MenuItems.RemoveAt(0);
                // The history entries are disposed; the shared separator, settings menu and none
                // item are kept, since disposing a menu disposes its items too.
                if (item != m_MenuSeparator && item != m_MenuSettingRoot && item != m_MenuNone)
                {
                    item.Dispose();
                }
            }

            if (m_History.Count == 0)
            {
                m_MenuRoot.MenuItems.Add(m_MenuNone);
            }
            else
            {
                // The history is listed newest first. Each entry's text is "Category BoardName",
                // which History_Click splits back apart.
                for (int n = m_History.Count - 1; n >= 0; n--)
                {
                    BoardInfo info = m_History[n];
                    MenuItem item = CreateMenu(info.Category + " " + info.BoardName);
                    item.Click += new EventHandler(History_Click);
                    m_MenuRoot.MenuItems.Add(item);
                }
            }

            m_MenuRoot.MenuItems.Add(m_MenuSeparator);
            m_MenuRoot.MenuItems.Add(m_MenuSettingRoot);
            m_MenuRoot.MenuItems.Remove(menu);

        }

        void History_Click(object sender, EventArgs e)
        {
            MenuItem menu = (MenuItem)sender;
            string text = menu.Text;
            string[] sp;
            BoardInfo info;
            // Splits the menu text back into the category and board name joined with a space in
            // m_MenuRoot_Popup, then looks the board up again; an unknown board is ignored.
            sp = text.Split(' ');
            info = _2chManager.Instance.GetBoardInfo(sp[0], sp[1]);
            if (info != null)
            {
                // Goes through the property setter, so the board is reloaded and moved to the end
                // of the history.
                BoardInfo = info;
            }
        }


        /// <summary>
        /// 履歴を追加
        /// </summary>
        /// <param name="info"></param>
        void AddHistory(BoardInfo info)
        {
            if (info == null)
            {
                return;
            }
            // A board already present is moved to the end instead of being added twice. For
            // example, with a maximum of 3, [A,B,C] plus B gives [A,C,B], and adding D then trims
            // the front: [C,B,D].
            if (m_History.Contains(info))
            {
                m_History.Remove(info);
            }
            m_History.Add(info);
            while (m_History.Count > _2chManager.Instance.Config.HistoryMax)
            {
                m_History.RemoveAt(0);
            }
        }

        /// <summary>
        /// 表示のメニューを変更する
        /// </summary>
        void ChangeMenu()
        {
            // Swaps the first main-menu item for this view's history/settings menu and keeps the
            // second one. UndoMenu restores both, so ChangeMenu must have run before UndoMenu,
            // because m_OldMenu is filled only here.
            InitMenu();

            var parent = (MainForm)Util.GetParentForm(this);
            m_OldMenu[0] = parent.m_MenuMain.MenuItems[0];
            m_OldMenu[1] = parent.m_MenuMain.MenuItems[1];
            parent.m_MenuMain.MenuItems.Clear();
            parent.m_MenuMain.MenuItems.Add(m_MenuRoot);
            parent.m_MenuMain.MenuItems.Add(m_OldMenu[1]);
        }

        /// <summary>
        /// 表示のメニューを元に戻す
        /// </summary>
        void UndoMenu()
        {
            var parent = (MainForm)Util.GetParentForm(this);
            parent.m_MenuMain.MenuItems.Clear();
            parent.m_MenuMain.MenuItems.Add(m_OldMenu[0]);
            parent.m_MenuMain.MenuItems.Add(m_OldMenu[1]);
        }

        /// <summary>
        /// 表示/非表示通知
        /// </summary>
        /// <param name="show"></param>
        public override void OnVisible(bool show)
        {
            if (show)
            {
                // On show, the message area takes this view's line count and the caption and menu
                // are switched to this view; on hide, the menu is restored.
                MainForm.GetInstance().MessageLines = m_MessageLines;
                UpdateCaption();
                ChangeMenu();
            }
            else
            {
                UndoMenu();
            }
        }

        /// <summary>
        /// キャプションを更新
        /// </summary>
        void UpdateCaption()
        {
            if (m_BoardInfo == null)
            {
                MainForm.GetInstance().Text = "Y2";
            }
            else
            {
                MainForm.GetInstance().Text = "Y2 " + m_BoardInfo.BoardName;
            }
        }
        /// <summary>
        /// 既存表示を全て消す
        /// </summary>
        void Clear()
        {
            // Resetting the selection and the scroll position to the top keeps the SelectedItem
            // lookups after a load pointed at the first row; Update and DoEvents show the empty
            // list at once.
            m_MainList.Items.Clear();
            m_MainList.SelectedIndex = 0;
            m_MainList.TopIndex = 0;
            m_MainList.Update();
            Application.DoEvents();

        }
        /// <summary>
        /// ﾀﾞｳﾝﾛｰﾄﾞそ開始する
        /// </summary>
        void StartDownload()
        {
            Clear();
            DownloadThreadList();
        }

        /// <summary>
        /// ｽﾚ一覧のﾀﾞｳﾝﾛｰﾄﾞ開始
        /// </summary>
        public void DownloadThreadList()
        {
            MainForm.GetInstance().Message = "ｽﾚ一覧取得中…";
            Application.DoEvents();
            // Parsing restarts at byte 0 of the new download's buffer; StartDownload has already
            // cleared the list, so the numbers restart at 1.
            m_Offset = 0;
            try
            {
                // Chunks come back through client_DataArrived. A cancel or any other exception
                // raised here only changes the status text.
                _2chManager.Instance.GetThreadList(m_BoardInfo,
                    new _2chClient.DataArrivedEventHandler(client_DataArrived));
            }
            catch (DownloadCancelException)
            {
                // 取消え
                MainForm.GetInstance().Message = "ｽﾚ一覧取得中…キャンセルしました";
            }
            catch (Exception e)
            {
                MainForm.GetInstance().Message = "ｽﾚ一覧取得中…失敗 " + e.Message;
            }
        }

        void client_DataArrived(_2chClient client, byte[] buff, int yet, int total, bool last, HttpStatusCode status, ref bool cancel)
        {
            // The data callback can arrive on another thread, so it is marshalled to the control's
            // thread before the list is touched.
            if (this.InvokeRequired)
            {
                _2chClient.DataArrivedEventHandler e = new _2chClient.DataArrivedEventHandler(OnDataArrivedInternal);
                this.Invoke(e, client, buff, yet, total, last, status, cancel);
            }
            else
            {
                OnDataArrivedInternal(client, buff, yet, total,
                    last, status, ref cancel);
            }
        }

        void OnDataArrivedInternal(_2chClient client, byte[] buff, int yet, int total, bool last, HttpStatusCode status, ref bool cancel)
        {
            switch (status)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.PartialContent:
                    // Parses from the resume point through index yet. For example, m_Offset 0 and
                    // yet 99 pass 100 bytes; if the last newline is at index 80, m_Offset becomes
                    // 81 and the partial line is parsed with the next chunk. A return of -1 (no
                    // newline yet) leaves m_Offset unchanged.
                    if (m_Offset < yet)
                    {
                        int ret = LoadData(buff, m_Offset, yet - m_Offset + 1);
                        if (ret >= 0)
                        {
                            m_Offset = ret;
                        }
                    }
                    if (last)
                    {
                        // A finished download with a total of 0 means no list came back, so the
                        // code checks whether the board's server has moved and tells the user to
                        // fetch again.
                        if (total == 0)
                        {
                            MainForm.GetInstance().Message = "ｽﾚ一覧取得中…鯖追跡中";
                            Application.DoEvents();
                            if (BoardInfo.CheckServerMoved())
                            {
                                MainForm.GetInstance().Message = "鯖移転です。もう一度取得して！";
                            }
                            else
                            {
                                MainForm.GetInstance().Message = "ｽﾚ一覧取得中…一覧情報が無いです!!";
                            }
                        }
                        else
                        {
                            // Rows were numbered in arrival order, so sorting by ThreadNo would
                            // not change them and is skipped.
                            if (m_SortKey != ThreadListColumn.ThreadNo)
                            {
                                Sort();
                            }
                            UpdateColumnSize();
                            if (m_MainList.Items.Count > 0)
                            {
                                ThreadInfo first = (ThreadInfo)m_MainList.SelectedItem.Tag;
                                MainForm.GetInstance().Message = GetMessageTitle(first);
                            }
                            else
                            {
                                MainForm.GetInstance().Message = "ｽﾚ一覧取得中…終了";
                            }
                        }
                    }
                    else
                    {
                        // Progress is shown as received/total until the last chunk.
                        MainForm.GetInstance().Message = string.Format("ｽﾚ一覧取得中({0}/{1})", yet, total);
                    }
                    Application.DoEvents();
                    break;
                default:
                    // Any status other than 200 or 206 only reports the code; rows parsed so far
                    // stay in the list.
                    MainForm.GetInstance().Message = string.Format("ｽﾚ一覧取得中...失敗({0})", status.ToString());
                    Application.DoEvents();
                    break;
            }
        }

        /// <summary>
        /// 行を解析する
        /// </summary>
        /// <param name="no"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public YListViewItem ParseLine(int no, string line)
        {
            // Parses one line such as "1234567890.dat<>Title (123)". The dat name is the text
            // before the first '.', the title runs from after the '>' found from p1+4 up to the
            // last '(', and the count sits between the last '(' and the last ')'. Here that gives
            // "1234567890", "Title " and 123. A line missing any of these marks yields null and is
            // skipped.
            if (string.IsNullOrEmpty(line))
            {
                return null;
            }
            int p1 = line.IndexOf('.');
            if (p1 < 0)
            {
                return null;
            }
            int p2 = line.IndexOf('>', p1 + 4);
            int p3 = line.LastIndexOf('(', line.Length - 1, line.Length);
            int p4 = line.LastIndexOf(')', line.Length - 1, line.Length);
            if (p2 < 0 || p3 < 0 || p4 < 0)
            {
                return null;
            }
            string datfile = line.Substring(0, p1);
            string title = line.Substring(p2 + 1, p3 - p2 - 1);
            string rescount = line.Substring(p3 + 1, p4 - p3 - 1);
            // The ThreadInfo comes from _2chManager by board and dat name, so rows for the same
            // thread share one object with its read state.
            ThreadInfo info = _2chManager.Instance.GetThreadInfo(BoardInfo, datfile);
            info.No = no;
            info.Title = HttpUtility.HtmlDecode(title);
            int n = int.Parse(rescount);
            // The count only ever rises, so a larger value already known for the thread is kept.
            if (info.ResNum < n)
            {
                info.ResNum = n;
            }

            // Sub-items are added in column order: number, title, count, rate, then the new-count
            // text.
            YListViewItem item = new YListViewItem(no.ToString());
            item.Tag = info;
            item.SubItems.Add(new YListViewSubItem(info.Title));
            item.SubItems.Add(new YListViewSubItem(info.ResNum.ToString()));
            item.SubItems.Add(new YListViewSubItem(info.Rate.ToString("0.0")));
            item.SubItems.Add(new YListViewSubItem(info.NewResNumText));

            return item;
        }

        /// <summary>
        /// 行を解析する
        /// </summary>
        /// <param name="no"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        public YListViewItem ParseLineMachiBbs(int no, string line)
        {
            // Same as ParseLine, except that the title starts after the first ',' instead of '>';
            // for example, "1234567890.cgi,Title(12)" gives "1234567890", "Title" and 12.
            if (string.IsNullOrEmpty(line))
            {
                return null;
            }
            int p1 = line.IndexOf('.');
            if (p1 < 0)
            {
                return null;
            }
            int p2 = line.IndexOf(',');
            int p3 = line.LastIndexOf('(', line.Length - 1, line.Length);
            int p4 = line.LastIndexOf(')', line.Length - 1, line.Length);
            if (p2 < 0 || p3 < 0 || p4 < 0)
            {
                return null;
            }
            string datfile = line.Substring(0, p1);
            string title = line.Substring(p2 + 1, p3 - p2 - 1);
            string rescount = line.Substring(p3 + 1, p4 - p3 - 1);
            ThreadInfo info = _2chManager.Instance.GetThreadInfo(BoardInfo, datfile);
            info.No = no;
            info.Title = HttpUtility.HtmlDecode(title);
            int n = int.Parse(rescount);
            if (info.ResNum < n)
            {
                info.ResNum = n;
            }

            YListViewItem item = new YListViewItem(no.ToString());
            item.Tag = info;
            item.SubItems.Add(new YListViewSubItem(info.Title));
            item.SubItems.Add(new YListViewSubItem(info.ResNum.ToString()));
            item.SubItems.Add(new YListViewSubItem(info.Rate.ToString("0.0")));
            item.SubItems.Add(new YListViewSubItem(info.NewResNumText));

            return item;
        }

        /// <summary>
        /// ﾃﾞｰﾀを読込む
        /// </summary>
        /// <param name="data">ﾃﾞｰﾀ</param>
        /// <param name="start">読み込み開始位置</param>
        /// <param name="count">読み込む件数</param>
        /// <returns></returns>
        int LoadData(byte[] data, int start, int count)
        {
            // Row numbers continue from the rows already shown, so chunk after chunk keeps
            // numbering in sequence.
            List<YListViewItem> items = new List<YListViewItem>();
            int no = m_MainList.Items.Count + 1;
            // Searches backward over data[start .. start+count-1] for the last newline. Only
            // complete lines are decoded; for example, start 0, count 12 and a newline at 7 decode
            // bytes 0–7 and return 8 as the next start.
            int i = System.Array.LastIndexOf(data, (byte)'\n', start + count - 1, count);
            if (i < 0)
            {
                // 途中までしかﾊﾞｯﾌｧに入ってない
                return -1;
            }

            // Bytes are decoded with _2chManager.MS932. The split leaves an empty last piece after
            // the final '\n', which the parsers reject as empty.
            string s = _2chManager.MS932.GetString(data, start, i - start + 1);
            YListViewItem item;
            foreach (string line in s.Split('\n'))
            {
                item = null;
                // The parser is picked per line from the board type, since the two formats put
                // different marks before the title.
                if(BoardInfo.IsMachiBbs)
                {
                     item = ParseLineMachiBbs(no, line);
                }
                else
                {
                     item = ParseLine(no, line);
                }
                if (item != null)
                {
                    items.Add(item);
                    no++;
                }
            }
            if (items.Count > 0)
            {
                m_MainList.BeginUpdate();
                m_MainList.Items.AddRange(items);
                m_MainList.EndUpdate();
            }

            // Index just past the last newline, which the caller stores as the next resume point.
            return i + 1;
        }


        /// <summary>
        /// Builds rows straight from ThreadInfo objects, numbering them from the current row count;
        /// a null list leaves the view unchanged.
        /// </summary>
        void LoadData(List<ThreadInfo> list)
        {
            if (list == null)
            {
                return;
            }
            m_MainList.BeginUpdate();
            foreach (ThreadInfo th in list)
            {
                int n = m_MainList.Items.Count + 1;
                YListViewItem item = new YListViewItem(n.ToString());
                item.Tag = th;
                item.SubItems.Add(new YListViewSubItem(th.Title));
                item.SubItems.Add(new YListViewSubItem(th.ResNum.ToString()));
                item.SubItems.Add(new YListViewSubItem(th.Rate.ToString("0.0")));
                item.SubItems.Add(new YListViewSubItem(th.NewResNumText));
                m_MainList.Items.Add(item);
            }
            m_MainList.EndUpdate();
        }

        /// <summary>
        /// ｿｰﾄ
        /// </summary>
        public void Sort()
        {
            // Sorts by the column whose index equals the sort key, using a comparer for the same
            // column.
            m_MainList.Sort((int)m_SortKey, new ThreadListComparer((int)m_SortKey));
        }

        #region ｱｲﾃﾑ選択時
        /// <summary>
        /// ｱｲﾃﾑ選択時の処理
        /// </summary>
        void m_MainList_ItemSelected(object sender, EventArgs e)
        {
            // The sender here is the selected row, not the list; its ThreadInfo supplies the
            // status text.
            YListViewItem item = (YListViewItem)sender;
            ThreadInfo info = (ThreadInfo)item.Tag;
            MainForm.GetInstance().Message = GetMessageTitle(info);
        }
        #endregion

        #region ｷｰ操作
        /// <summary>
        /// ﾘｽﾄへのｷｰ操作時
        /// </summary>
        void m_MainList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            ThreadInfo info;
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    // Enter opens the focused thread in the thread view and marks the key as
                    // handled, so later handlers skip it.
                    if(m_MainList.FocusedItem != null && m_MainList.FocusedItem.Tag != null)
                    {
                        info = (ThreadInfo)m_MainList.FocusedItem.Tag;
                        MainForm.GetInstance().SetView(ViewType.Thread, info);
                        e.Handled = true;
                    }
                    break;
            }
        }

        void MainList_Resize(object sender, EventArgs e)
        {
            UpdateColumnSize();
        }
        #endregion

        public override void RefreshList()
        {
            // Only a real board can be refreshed: its stored list is removed first, so the
            // download starts from an empty cache. Search results are left as they are.
            if (m_BoardInfo != null && !m_BoardInfo.IsFind2ch)
            {
                m_BoardInfo.RemoveThreadList();
                StartDownload();
            }
        }
        /// <summary>
        /// 環境設定変更時の処理
        /// </summary>
        public override void OnConfigChanged()
        {
            base.OnConfigChanged();
            UpdateColumnSize();
        }

        internal override bool OnFunction(_2chFunction func)
        {
            // Functions the base view handles win; only TitleOnly is handled here.
            if (base.OnFunction(func))
            {
                return true;
            }
            switch (func)
            {
                case _2chFunction.TitleOnly:
                    // Moves to the next view mode and wraps from ColumnFit back to value 0, then
                    // redoes the widths under a wait cursor.
                    if (m_ViewMode == ThreadListViewMode.ColumnFit)
                    {
                        m_ViewMode = 0;
                    }
                    else
                    {
                        m_ViewMode++;
                    }
                    Cursor.Current = Cursors.WaitCursor;
                    UpdateColumnSize();
                    Cursor.Current = Cursors.Default;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 列幅を更新
        /// </summary>
        protected override void UpdateColumnSize()
        {
            // During construction the list has no columns yet, so only the line count is reset to
            // 1.
            if (m_MainList == null || m_MainList.Columns.Count == 0)
            {
                // ｺﾝｽﾄﾗｸﾀ中はﾘｽﾄ作ってない
                m_MessageLines = 1;
                // The main form's line count is changed only while the thread list is the current
                // view, so another view's layout is not disturbed.
                if (MainForm.GetInstance().ViewType == ViewType.ThreadList)
                {
                    MainForm.GetInstance().MessageLines = m_MessageLines;
                }
                return;
            }

            if (_2chManager.Instance.Config.MessageAutoFit)
            {
                // Finds the widest status text among all rows, adds two average character widths,
                // and divides by the list width, rounding up. For example, 714 px of text in a 240
                // px list gives 2 rem 234, so 3 lines.
                TextMeasure measure = TextMeasure.GetMeasure(_2chManager.Instance.Config.MessageFont);
                // 自動調整
                int maxWidth = 0;
                foreach (YListViewItem item in m_MainList.Items)
                {
                    ThreadInfo info = (ThreadInfo)item.Tag;
                    string text = GetMessageTitle(info);
                    int len = measure.MeasureString(text);
                    maxWidth = Math.Max(len, maxWidth);
                }
                maxWidth += measure.Metric.tmAveCharWidth * 2;
                m_MessageLines = maxWidth / m_MainList.Width;
                if (maxWidth % m_MainList.Width > 0)
                {
                    ++m_MessageLines;
                }
                // Guards the result with a minimum of one line, for example when the list is
                // empty.
                m_MessageLines = m_MessageLines <= 0 ? 1 : m_MessageLines;
                if (MainForm.GetInstance().ViewType == ViewType.ThreadList)
                {
                    MainForm.GetInstance().MessageLines = m_MessageLines;
                }
            }
            else
            {
                m_MessageLines = 1;
                if (MainForm.GetInstance().ViewType == ViewType.ThreadList)
                {
                    MainForm.GetInstance().MessageLines = m_MessageLines;
                }
            }
            m_MainList.BeginUpdate();
            var list = Util.Enumerate<ThreadListColumn>();

            int width = 0;
            int vscrollWidth = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);
            switch (m_ViewMode)
            {
                    // ﾘｽﾄのX端まで表示
                case ThreadListViewMode.AllColumn:
                    m_MainList.BeginUpdate();
                    m_MainList.FitColumn(new int[]{(int)ThreadListColumn.ThreadNo,(int)ThreadListColumn.ResNum,
                            (int)ThreadListColumn.Rate,(int)ThreadListColumn.NewResNum});
                    width = m_MainList.Width;
                    foreach (YColumnHeader header in m_MainList.Columns)
                    {
                        if (header.Index != (int)ThreadListColumn.Title)
                        {
                            width -= header.Width;
                        }
                    }
                    width -= vscrollWidth;

                    m_MainList.Columns[(int)ThreadListColumn.Title].Width = width;
                    m_MainList.EndUpdate();
                    break;

                // Like AllColumn, but a column whose flag is off is set to width 0 before its
                // width is subtracted, so the title takes that space too.
                case ThreadListViewMode.Normal:
                    m_MainList.BeginUpdate();
                    m_MainList.FitColumn(new int[]{(int)ThreadListColumn.ThreadNo,(int)ThreadListColumn.ResNum,
                            (int)ThreadListColumn.Rate,(int)ThreadListColumn.NewResNum});
                    width = m_MainList.Width;
                    foreach (YColumnHeader header in m_MainList.Columns)
                    {
                        if (header.Index != (int)ThreadListColumn.Title)
                        {
                            if (!m_ColumnShowFlags[header.Index])
                            {
                                header.Width = 0;
                            }
                            width -= header.Width;
                        }
                    }
                    width -= vscrollWidth;
                    m_MainList.Columns[(int)ThreadListColumn.Title].Width = width;
                    m_MainList.EndUpdate();
                    break;

                    // カラムを全て表示
                case ThreadListViewMode.ColumnFit:
                    m_MainList.FitColumn(new int[]{(int)ThreadListColumn.ThreadNo,(int)ThreadListColumn.Title,
                            (int)ThreadListColumn.ResNum,(int)ThreadListColumn.Rate,(int)ThreadListColumn.NewResNum});
                    m_MainList.SmallChange = m_MainList.Width / 4;
                    break;
            }
            m_MainList.EndUpdate();
        }

        /// <summary>
        /// 検索条件と一致してるか？
        /// </summary>
        public override bool CompareItem(YListViewItem item, string keyword)
        {
            // Matches when the keyword occurs anywhere in the title, ignoring case under the
            // current culture.
            ThreadInfo info = (ThreadInfo)item.Tag;
            if (info.Title.IndexOf(keyword,StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// お気に入りが出来るかのﾌﾗｸﾞ
        /// </summary>
        public override bool CanFavorite
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 実際にお気に入りに追加
        /// </summary>
        public override void OnFavoriteAdd()
        {
            var info = m_BoardInfo;
            if (info == null)
            {
                return;
            }
            // Adds the current board, not a thread, to the favorites.
            MainForm.GetInstance().FavoriteForm.AddFavorite(0, m_BoardInfo);
        }

        /// <summary>
        /// 開始時の処理
        /// </summary>
        public override void OnStart()
        {
            _2chConfig config = _2chManager.Instance.Config;
            // History entries are read from threadlist.his in the root folder. If the file is
            // missing or cannot be read, the method returns before the sort key and column flags
            // are restored, so they keep their defaults.
            string filename = config.RootPath + "\\threadlist.his";
            if (!System.IO.File.Exists(filename))
            {
                return;
            }
            var list = IniFile.ReadIniFile(filename);
            if (list == null)
            {
                return;
            }
            string[] sp;
            foreach (string input in list.Values)
            {
                sp = input.Split(' ');
                // Only "Category BoardName" values of exactly two parts that still match a known
                // board are restored.
                if (sp.Length == 2)
                {
                    var info = _2chManager.Instance.GetBoardInfo(sp[0], sp[1]);
                    if (info != null)
                    {
                        m_History.Add(info);
                    }
                }
            }
            m_SortKey = (ThreadListColumn)config.ThreadListSortKey;
            // Copies as many flags as both the config array and this view have; a missing or
            // shorter config array leaves the remaining columns visible.
            for (int n = 0; n < m_ColumnShowFlags.Length; n++)
            {
                if (config.ThreadListShowFlags == null)
                {
                    break;
                }
                if (config.ThreadListShowFlags.Length <= n)
                {
                    break;
                }
                m_ColumnShowFlags[n] = config.ThreadListShowFlags[n];
            }
        }

        /// <summary>
        /// 終了時の処理
        /// </summary>
        public override void OnEnd()
        {
            var config = _2chManager.Instance.Config;
            string filename = config.RootPath + "\\threadlist.his";
            SortedList list = new SortedList();
            for (int i = 0; i < m_History.Count; i++)
            {
                BoardInfo info = m_History[i];
                // Keys are zero-padded ("item000", "item001"…), so the SortedList's string order
                // matches the history order; "item010" sorts after "item009".
                list.Add("item" + i.ToString("000"), info.Category + " " + info.BoardName);
            }
            IniFile.WriteIniFile(filename, list);
            config.ThreadListSortKey = (int)m_SortKey;
            // The saved flag array has five entries, one for each column sized in the constructor.
            config.ThreadListShowFlags = new bool[5];
            for (int n = 0; n < m_ColumnShowFlags.Length; n++)
            {
                config.ThreadListShowFlags[n] = m_ColumnShowFlags[n];
            }
        }
        /// <summary>
        /// プロパティの処理
        /// </summary>
        public override void OnProperty()
        {
            if(m_BoardInfo == null)
            {
                return;
            }
            PropertyForm form = new PropertyForm();
            form.Text = "板情報";
            // Shows the board's name and URL in a property dialog; with no board set, nothing is
            // shown.
            form.Info = string.Format("Title:{0}\r\nURL:{1}\r\n",
                m_BoardInfo.BoardName, m_BoardInfo.Url);
            MainForm.GetInstance().ShowDialog(form);

        }

        string GetMessageTitle(ThreadInfo info)
        {
            if (info == null)
            {
                return "";
            }
            // In search mode the rows come from different boards, so the title is prefixed with
            // its own board, for example "[Board]Title".
            if (BoardInfo.IsFind2ch)
            {
                return "[" + info.BoardInfo.BoardName + "]" + info.Title;
            }
            return info.Title;
        }

        /// <summary>
        /// ｾﾚｸﾄした文字列をｺﾋﾟー
        /// </summary>
        public override void OnCopy()
        {
            var item = m_MainList.SelectedItem;
            if (item == null)
            {
                return;
            }
            // Copies the title sub-item of the selected row; a missing row or an empty title
            // copies nothing.
            if (string.IsNullOrEmpty(item.SubItems[1].Text))
            {
                return;
            }
            System.Windows.Forms.Clipboard.SetDataObject(item.SubItems[1].Text);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container, then lets the base class dispose the
            // rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ThreadListView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Name = "ThreadListView";
            this.Size = new System.Drawing.Size(255, 296);
            this.ResumeLayout(false);

        }
    }
}
