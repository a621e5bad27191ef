/*
 * Shows one thread's dat text in a Y2chBox that fills the view, and acts on the word selected in
 * it: anchors, URLs, response numbers and IDs. Setting Info drives everything: it clears the box
 * and records the thread in the history list. It then appends the stored dat, or attaches to or
 * starts a download whose chunks reach client_DataArrived, and only whole lines are appended,
 * tracked by m_Offset. While the view is visible it replaces the first main-menu item with a
 * history menu that is rebuilt on each popup. History persists across runs through thread.his,
 * written by OnEnd and read back by OnStart.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Common;
using Lorvotor.Windows;

namespace Y2 {
	/// <summary>viewクラスのスレ用実装</summary>
	public class ThreadView : ViewBase {
		private System.ComponentModel.IContainer components;
		private Lorvotor._2ch.ThreadInfo m_Info;
		private Y2chBox m_TextBox = new Y2chBox();
		private ResWriteForm m_ResWriteForm = new ResWriteForm();
		/// <summary>
		/// History list, oldest first and newest last. AddHistory moves revisited threads to the
		/// end and trims from the front, and the history popup lists it in reverse.
		/// </summary>
		private List<Lorvotor._2ch.ThreadInfo> m_History = new List<Lorvotor._2ch.ThreadInfo>();
		/// <summary>
		/// Index in the current download buffer of the first byte not yet appended to the box. It
		/// is reset to 0 before each download starts or is joined, because that download's buffer
		/// is read from its start.
		/// </summary>
		private int m_Offset;
		/// <summary>
		/// The two main-menu items saved by ChangeMenu, so that UndoMenu can put them back when the
		/// view is hidden.
		/// </summary>
		private MenuItem[] m_OldMenu = new MenuItem[2];
		private MenuItem m_MenuRoot;
		private MenuItem m_MenuSeparator;
		private MenuItem m_MenuNone;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ThreadView() {
			// The view's Font is copied from the config first, so the box matches it and
			// OnConfigChanged can detect a change by comparing against it.
			Font = _2chManager.Instance.Config.Font;
			m_TextBox.Dock = DockStyle.Fill;
			m_TextBox.Font = Font;
			Controls.Add(m_TextBox);
			InitializeComponent();
			m_TextBox.KeyDown += new KeyEventHandler(m_TextBox_KeyDown);
		}

		/// <summary>
		/// ﾘｿｰｽ解放
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// デザインサポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// ThreadView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Name = "ThreadView";
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// 表示情報
		/// </summary>
		public Lorvotor._2ch.ThreadInfo Info {
			get {
				return m_Info;
			}
			set {
				// Assigning the thread that is already shown does nothing, so it neither reloads
				// nor downloads again.
				if (m_Info != null && m_Info.Equals(value)) {
					return;
				}
				// Detaches this view from the old thread's running download, so later chunks of
				// that thread are not appended into the box after the switch.
				if (m_Info != null && m_Info.Downloading) {
					m_Info.RemoveHandler(client_DataArrived);
				}
				m_Info = value;
				UpdateCaption();
				// Null leaves a blank view with the plain caption, and nothing is added to
				// history.
				if (value == null) {
					m_TextBox.Clear();
					m_TextBox.Info = value;
					return;
				}
				AddHistory(value);
				m_TextBox.Clear();
				m_TextBox.Info = value;
				// Stored dat bytes, if any, are shown at once and no download starts. DoEvents
				// lets the status message paint before the append, which may take a while.
				byte[] buff = m_Info.GetDat();
				if (buff != null && buff.Length > 0) {
					MainForm.GetInstance().Message = "ｽﾚ読込中...";
					Application.DoEvents();
					m_TextBox.AppendDatAndShowRes(buff, 0, buff.Length - 1, m_Info.CurNo);
					MainForm.GetInstance().Message = "ｽﾚ読込中...終了";
				} else {
					try {
						// A download already running for this thread is not started again: it feeds
						// this view anew, from its first byte.
						if (m_Info.Downloading) {
							m_Offset = 0;
							m_Info.AddHandler(client_DataArrived);
							return;
						}
						MainForm.GetInstance().Message = "接続中...";
						// Any exception from connecting or from starting the download lands in the
						// catch below and shows the failure message.
						Lorvotor.Net.NetUtil.ConnectForUrl(m_Info.Url);
						m_Offset = 0;
						// The download reports its chunks to client_DataArrived. When
						// DownloadThread returns false, no progress message is shown.
						if (m_Info.DownloadThread(client_DataArrived)) {
							MainForm.GetInstance().Message = "ｽﾚ取得中...";
						}
					} catch (Exception) {
						MainForm.GetInstance().Message = "ｽﾚ取得中...失敗";
					}
				}
			}
		}

		private void client_DataArrived(_2chClient client, byte[] buff, int yet, int total, bool last, HttpStatusCode status, ref bool cancel) {
			// Chunks may arrive on a non-UI thread. Invoke runs the handler synchronously on the
			// UI thread that owns the box.
			if (InvokeRequired) {
				_2chClient.DataArrivedEventHandler handler = OnDataArrivedInternal;
				Invoke(handler, new object[] { client, buff, yet, total, last, status, cancel });
				return;
			}
			OnDataArrivedInternal(client, buff, yet, total, last, status, ref cancel);
		}

		private void OnDataArrivedInternal(_2chClient client, byte[] buff, int yet, int total, bool last, System.Net.HttpStatusCode status, ref bool cancel) {
			// 416 and 304 mean there is nothing new, so only the status changes and the box is
			// left as it is.
			if (status == HttpStatusCode.RequestedRangeNotSatisfiable || status == HttpStatusCode.NotModified) {
				MainForm.GetInstance().Message = String.Format("ｽﾚ取得中...誰も書いてない！");
				Application.DoEvents();
			} else if (status == HttpStatusCode.InternalServerError) {
				MainForm.GetInstance().Message = String.Format("ｽﾚ取得中...失敗(通信出来ない!)");
				Application.DoEvents();
			} else if (status == HttpStatusCode.ServiceUnavailable) {
				// On 503 a second download is tried with the extra true argument. This happens
				// only when the board is not Machi BBS, MaruUse is on, the thread has fewer than
				// 1000 responses and Range is under 512 KB (524288 bytes). Otherwise the thread is
				// reported as dropped.
				if (!Info.BoardInfo.IsMachiBbs && _2chManager.Instance.Config.MaruUse && Info.ResNum < 1000 && Info.Range < 512 * 1024) {
					MainForm.GetInstance().Message = String.Format("ｽﾚ取得中...過去ﾛｸﾞ検索中");
					Application.DoEvents();
					if (!m_Info.DownloadThread(client_DataArrived, true)) {
						MainForm.GetInstance().Message = String.Format("ｽﾚ取得中...過去ﾛｸﾞ読込失敗");
					}
				} else {
					MainForm.GetInstance().Message = String.Format("ｽﾚ取得中...失敗(DAT落ち?)");
					Application.DoEvents();
				}
			} else if (status == HttpStatusCode.OK || status == HttpStatusCode.PartialContent) {
				// A client with a Referer set, arriving after data was already appended, makes the
				// box start over from an empty state at offset 0.
				if (!String.IsNullOrEmpty(client.Referer) && m_Offset > 0) {
					m_Offset = 0;
					m_TextBox.Clear();
					m_TextBox.Info = Info;
				}
				// Only complete lines are appended. For example, with m_Offset 100, yet 250 and
				// the last '\n' at 240, bytes 100 to 240 (141 bytes) are appended and m_Offset
				// becomes 241. Bytes 241 to 249 wait for a later chunk.
				if (m_Offset < yet) {
					// Records whether the title was unknown before this append, so the caption is
					// refreshed once, when the first line supplies the title.
					bool firstFlag = String.IsNullOrEmpty(Info.Title);
					int end;
					for (end = yet - 1; end >= 0; end--) {
						if (buff[end] == '\n') break;
					}
					// With no newline past m_Offset, the handler returns before updating the
					// status text.
					if (end < 0 || end <= m_Offset) return;
					int start = m_Offset;
					m_TextBox.AppendDat(buff, start, end - start + 1);
					m_Offset = end + 1;
					if (firstFlag && !String.IsNullOrEmpty(Info.Title)) {
						UpdateCaption();
					}
				}
				// The last chunk shows the finished message. Other chunks show bytes received so
				// far against the total.
				if (last) {
					MainForm.GetInstance().Message = "ｽﾚ取得中...終了";
				} else {
					MainForm.GetInstance().Message = String.Format("ｽﾚ取得中({0}/{1})", yet, total);
				}
				Application.DoEvents();
			} else {
				MainForm.GetInstance().Message = String.Format("ｽﾚ取得中...失敗({0})", status);
				Application.DoEvents();
			}
		}
		void m_TextBox_KeyDown(object sender, KeyEventArgs e) {
			// ProcessKey is included so that Enter still acts on the selection while the IME is
			// handling keys.
			if (e.KeyData == Keys.Return || e.KeyData == Keys.ProcessKey) {
				Y2chSelectedInfo info = m_TextBox.SelectedInfo;
				if (info == null || info.Word == null) return;
				switch (info.Word.WordType) {
					case Y2WordType.Mail:
					case Y2WordType.Name:
						//何も処理しない
						return;
					case Y2WordType.Anchor:
						// Targets are parsed with MaxResNo as the upper bound. The response
						// holding the anchor is pushed onto the thread's anchor stack, so
						// AnchorBack can return to it before jumping to the first target.
						List<int> list = StrUtil.ParseAnchor(info.Word.Text, m_TextBox.Dat.MaxResNo);
						if(list.Count>0){
							Info.AddAnchor(info.Word.Line.Res.ResNo);
							m_TextBox.JumpRes(list[0]);
						}
						break;
					case Y2WordType.Url:
						OpenUrl(info.Word);
						break;
					case Y2WordType.Image:
						OpenUrl(info.Word);
						break;
					case Y2WordType.ResNo: {
						int selectedResNo = int.Parse(info.Word.Text);
						if (selectedResNo < 0) break;
						// The returned index follows the order of the menu strings: 0 anchors and
						// writes, 1 quotes and writes, 2 extracts replies.
						int selIndex = SelectMenuForm.ShowSelectMenu(
									   MainForm.GetInstance(),
									   String.Format("{0}を", selectedResNo),
									   new string[]{
										   "ｱﾝｶｰして書き込み",
										   "引用して書き込み",
										   "ｱﾝｶｰ抽出",
										   });
						switch (selIndex) {
							// OnWriteRes argument 1 writes ">>n" as the reply text, and argument 2
							// writes a quote of the response.
							case 0: OnWriteRes(1, selectedResNo); break;
							case 1: OnWriteRes(2, selectedResNo); break;
							case 2: ShowSampleRes(Y2chSampleType.SampleByAnchored, m_TextBox.Dat.GetRes(selectedResNo)); break;
							case 3: {
								AAViewForm form = new AAViewForm();
								form.Info = Info;
								form.Dat = m_TextBox.Dat;
								form.ResNo = selectedResNo;
								MainForm.GetInstance().ShowDialog(form);
							}
								break;
						}
						break;
					}
					case Y2WordType.Id: {
						int selIndex = SelectMenuForm.ShowSelectMenu(
									   MainForm.GetInstance(),
									   String.Format("ID({0})",info.Word.Text),
									   new string[]{
										   "ID抽出",
										   });
						switch (selIndex) {
							case 0: {
								// The response is found from the selection's display line, and a
								// missing response ends the action quietly.
								int resNo = m_TextBox.Dat.ShowLineToRes(info.ShowLine);
								Y2chRes res = m_TextBox.Dat.GetRes(resNo);
								if (res == null) break;
								ShowSampleRes(Y2chSampleType.SampleById, res);
							}
								break;
							case 1:
								info.AddNGWord(info.Word.Text);
								m_TextBox.Update(Font);
								break;
						}
						break;
					}
				}
			}
		}

		private void OpenUrl(Y2chWord w) {
			if (w.WordType != Y2WordType.Url && w.WordType != Y2WordType.Image) return;
			OpenUrl(w.Text);
		}

		private void OpenUrl(string url){
			// URLs that parse as a thread open in this view through Info, which also records them
			// in history. Anything else goes to the shell.
			ThreadInfo info = _2chManager.Instance.ParseThreadUrl(url);
			if (info != null) {
				Info = info;
				return;
			}
			// Links written without the leading "h" get it back before parsing.
			if (url.StartsWith("ttp:")) {
				url = "h" + url;
			}
			Uri uri;
			// Only absolute http or https URIs are passed to the shell. Any other text is ignored
			// without a message.
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)
				|| (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)) {
				return;
			}
			ProcessStartInfo psi = new ProcessStartInfo();
			psi.FileName = uri.AbsoluteUri;
			psi.UseShellExecute = true;
			// A Win32Exception from the shell launch, such as no registered handler, is swallowed.
			try {
				System.Diagnostics.Process.Start(psi);
			} catch (System.ComponentModel.Win32Exception) {
			}
		}

		/// <summary>
		/// 禁止ﾜｰﾄﾞから次のｽﾚへ
		/// </summary>
		public void SearchNextThread() {

		}

		/// <summary>
		/// 履歴
		/// </summary>
		public List<ThreadInfo> History {
			get {
				return m_History;
			}
			set {
				m_History = value;
			}
		}

		private MenuItem CreateMenu(string text) {
			MenuItem item = new MenuItem();
			item.Text = text;
			item.Enabled = true;
			return item;
		}

		private void InitMenu() {
			// Built once. The separator gives the root a child item, so it behaves as a submenu
			// and raises Popup, where the real items are filled in.
			if (m_MenuRoot != null) return;
			m_MenuRoot = CreateMenu("履歴");
			m_MenuNone = CreateMenu("(なし)");
			m_MenuSeparator = CreateMenu("-");
			m_MenuSeparator.Enabled = false;
			m_MenuRoot.MenuItems.Add(m_MenuSeparator);
			m_MenuRoot.Popup += new EventHandler(m_MenuRoot_Popup);
		}

		void m_MenuRoot_Popup(object sender, EventArgs e) {
			// A dummy item keeps the root non-empty while every earlier item is removed from the
			// front and disposed. It is removed once the new items are in.
			MenuItem dmy = new MenuItem();
			m_MenuRoot.MenuItems.Add(dmy);
			while (m_MenuRoot.MenuItems.Count > 1) {
				MenuItem item = m_MenuRoot.MenuItems[0];
				m_MenuRoot.MenuItems.RemoveAt(0);
				item.Dispose();
			}
			if (m_History.Count == 0) {
				m_MenuRoot.MenuItems.Add(m_MenuNone);
			} else {
				// Walks from newest to oldest, so the most recent thread is listed first. Entries
				// without a title are dropped from m_History itself, not just skipped.
				for (int i = m_History.Count-1; i >= 0; i--) {
					ThreadInfo info = m_History[i];
					string s = info.Title;
					if (String.IsNullOrEmpty(s)) {
						m_History.RemoveAt(i);
						continue;
					}
					MenuItem item = CreateMenu(info.Title.Trim());
					// The Site carries the ThreadInfo so that History_Click can open it.
					item.Site = new ThreadViewMenuSite(info);
					item.Click += new EventHandler(History_Click);
					m_MenuRoot.MenuItems.Add(item);
				}
			}
			m_MenuRoot.MenuItems.Remove(dmy);
		}

		void History_Click(object sender, EventArgs e) {
			MenuItem item = (MenuItem)sender;
			ThreadViewMenuSite site = (ThreadViewMenuSite)item.Site;
			if (site.Info != null) {
				Info = site.Info;
			}
		}

		private void AddHistory(ThreadInfo info) {
			int max = _2chManager.Instance.Config.HistoryMax;
			if (info == null) return;
			// Example with HistoryMax 3: [A,B,C] then visiting B gives [A,C,B], and visiting D
			// then gives [C,B,D].
			if (m_History.Contains(info)) m_History.Remove(info);
			m_History.Add(info);
			while (m_History.Count > max) {
				m_History.RemoveAt(0);
			}
		}

		private void ChangeMenu() {
			InitMenu();
			MainForm form = (MainForm)Util.GetParentForm(this);
			// Saves the first two main-menu items, then shows the history root in place of the
			// first.
			m_OldMenu[0] = form.m_MenuMain.MenuItems[0];
			m_OldMenu[1] = form.m_MenuMain.MenuItems[1];
			form.m_MenuMain.MenuItems.Clear();
			form.m_MenuMain.MenuItems.Add(m_MenuRoot);
			form.m_MenuMain.MenuItems.Add(m_OldMenu[1]);
		}

		private void UndoMenu() {
			MainForm form = (MainForm)Util.GetParentForm(this);
			form.m_MenuMain.MenuItems.Clear();
			form.m_MenuMain.MenuItems.Add(m_OldMenu[0]);
			form.m_MenuMain.MenuItems.Add(m_OldMenu[1]);
		}
		/// <summary>
		/// ｱｸﾃｨﾌﾞになった
		/// </summary>
		/// <param name="show"></param>
		public override void OnVisible(bool show) {
			if (show) {
				MainForm.GetInstance().MessageLines = 1;
				UpdateCaption();
				ChangeMenu();
			} else {
				UndoMenu();
			}
		}

		void UpdateCaption() {
			if (m_Info == null) {
				MainForm.GetInstance().Text = "Y2";
			} else {
				MainForm.GetInstance().Text = "Y2 " + Info.Title;
			}
		}

		/// <summary>
		/// 表示情報の更新
		/// </summary>
		public override void RefreshList() {
			// Does nothing while a download is running. Otherwise it downloads again, from offset
			// 0 of the new buffer.
			if (m_Info == null) return;
			try{
				if (m_Info.Downloading) return;
				m_Offset = 0;
				if (m_Info.DownloadThread(client_DataArrived)) {
					MainForm.GetInstance().Message = "ｽﾚ取得中...";
				}
			} catch (Exception) {
				MainForm.GetInstance().Message = "ｽﾚ取得中...失敗";
			}
		}

		/// <summary>
		/// 最初
		/// </summary>
		public override void JumpTop() {
			m_TextBox.JumpRes(0);
		}

		/// <summary>
		/// 最後
		/// </summary>
		public override void JumpEnd() {
			m_TextBox.JumpRes(int.MaxValue);
		}

		/// <summary>
		/// JumpForm要求
		/// </summary>
		/// <param name="no"></param>
		public override void Jump(int no) {
			m_TextBox.TopLine = no;
		}

		/// <summary>
		/// ｱｲﾃﾑ検索
		/// </summary>
		/// <param name="keyword">ｷｰﾜｰﾄﾞ</param>
		/// <param name="bIncremental">ｲﾝｸﾘﾒﾝﾀﾙ検索</param>
		/// <param name="bTop">先頭から or 現在位置から</param>
		/// <param name="bAsc">検索方向</param>
		public override void OnSearchItem(string keyword, bool bIncremental, bool bTop, bool bAsc) {
			int start = bAsc ? m_TextBox.TopLine + 1 : m_TextBox.TopLine - 1;
			if (bIncremental) start = m_TextBox.TopLine;
			if (bTop) start = 0;

			for (int i = start; i < m_TextBox.Lines && i >= 0; i = bAsc ? i + 1 : i - 1) {
				List<Y2chWord> words = m_TextBox.Dat.GetShowLine(i);
				foreach (Y2chWord word in words) {
					// Matching is culture-aware and ignores case, and each word's text is tested
					// on its own.
					if (word.Text.IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) >= 0) {
						m_TextBox.TopLine = i;
						return;
					}
				}
			}
		}

		/// <summary>
		/// ﾌｧﾋﾞ登録させるかどうか
		/// </summary>
		public override bool CanFavorite {
			get {
				return true;
			}
		}

		/// <summary>
		/// ﾌｧﾋﾞ追加
		/// </summary>
		public override void OnFavoriteAdd() {
			if (Info == null) return;
			// A null title means the thread has not yet loaded its first line.
			if (Info.Title == null) {
				MainForm.GetInstance().Message = "ｽﾚﾀｲ判明するまでお気に入り追加できん！";
				return;
			}
			MainForm.GetInstance().FavoriteForm.AddFavorite(Info);
		}

		/// <summary>
		/// ｺﾝﾌｨｸﾞ変更された
		/// </summary>
		public override void OnConfigChanged() {
			_2chConfig config = _2chManager.Instance.Config;
			// Only settings that differ are applied. A font change also makes the box lay itself
			// out again through Update.
			if (!Font.Equals(config.Font)) {
				Font = config.Font;
				m_TextBox.Update(config.Font);
			}
			if (m_TextBox.ForeColor != config.ForeColor) {
				m_TextBox.ForeColor = config.ForeColor;
			}
			if (m_TextBox.BackColor != config.BackColor) {
				m_TextBox.BackColor = config.BackColor;
			}
			if (m_TextBox.LinkColor != config.LinkColor) {
				m_TextBox.LinkColor = config.LinkColor;
			}
			if (m_TextBox.HeaderColor != config.HeaderColor) {
				m_TextBox.HeaderColor = config.HeaderColor;
			}
		}

		/// <summary>
		/// ﾃﾞｰﾀ受信ｲﾍﾞﾝﾄ(非同期)
		/// </summary>
		/// <param name="buff">ﾃﾞｰﾀ(返却禁止)</param>
		/// <param name="start">受信開始地点</param>
		/// <param name="end">受信終了地点</param>
		/// <param name="cancel">falseで中断</param>
		public override void OnDataArrived(byte[] buff, int start, int end, ref bool cancel) {
		}

		/// <summary>
		/// ﾌｧﾝｸｼｮﾝ
		/// </summary>
		/// <param name="func"></param>
		internal override bool OnFunction(_2chFunction func) {
			// The base class handles the function first, and only unhandled ones are mapped to box
			// movements here.
			if (base.OnFunction(func)) {
				return true;
			}
			switch (func) {
				case _2chFunction.Up:
					m_TextBox.Up();
					return true;
				case _2chFunction.Down:
					m_TextBox.Down();
					return true;
				case _2chFunction.Left:
					m_TextBox.JumpPrevRes();
					return true;
				case _2chFunction.Right:
					m_TextBox.JumpNextRes();
					return true;
				case _2chFunction.PageUp:
					// A page moves one line less than the visible count, so one line stays on
					// screen.
					m_TextBox.Scroll(-m_TextBox.DisplayLines + 1);
					return true;
				case _2chFunction.PageDown:
					m_TextBox.Scroll(m_TextBox.DisplayLines - 1);
					return true;
				case _2chFunction.ResNext:
					m_TextBox.JumpNextRes();
					return true;
				case _2chFunction.ResPrev:
					m_TextBox.JumpPrevRes();
					return true;
				case _2chFunction.JumpNext100:
					m_TextBox.JumpRelativeRes(100);
					return true;
				case _2chFunction.JumpPrev100:
					m_TextBox.JumpRelativeRes(-100);
					return true;
				case _2chFunction.AnchorBack:
					if (Info != null) {
						// Pops the response that the last anchor jump started from. A value of
						// zero or less means the stack had nothing to return.
						int anchor = Info.PopLastAnchor();
						if (anchor > 0) {
							m_TextBox.JumpRes(anchor);
						}
					}
					return true;
			}
			return false;
		}

		/// <summary>
		/// Y2開始時
		/// </summary>
		public override void OnStart() {
			//履歴読込
			string path = _2chManager.Instance.Config.RootPath + "\\thread.his";
			if (!System.IO.File.Exists(path)) {
				return;
			}
			System.Collections.SortedList list = Lorvotor.Common.IniFile.ReadIniFile(path);
			if (list == null) return;
			// Only values with exactly four "<>" fields are used. The stored title fills in only
			// when the thread has none yet.
			foreach (string value in list.Values) {
				List<string> tok = StrUtil.Split(value, "<>");
				if (tok.Count == 4) {
					ThreadInfo info = _2chManager.Instance.GetThreadInfo(tok[0], tok[1], tok[2]);
					if (info != null) {
						if (String.IsNullOrEmpty(info.Title)) {
							info.Title = tok[3];
						}
						m_History.Add(info);
					}
				}
			}
		}

		/// <summary>
		/// Y2終了時
		/// </summary>
		public override void OnEnd() {
			//履歴保存
			string path = _2chManager.Instance.Config.RootPath + "\\thread.his";
			System.Collections.SortedList list = new System.Collections.SortedList();
			for (int i = 0; i < m_History.Count; i++) {
				ThreadInfo info = m_History[i];
				// Keys are item000, item001 and so on, so the SortedList keeps the history order.
				string key = "item" + i.ToString("000");
				// Field order matches the parsing in OnStart: category, board, thread key, title.
				string value = info.BoardInfo.Category + "<>" + info.BoardInfo.BoardName + "<>" + info.ThreadKey+ "<>" + info.Title;
				list.Add(key, value);
			}
			IniFile.WriteIniFile(path, list);
		}

		/// <summary>
		/// ﾚｽ書込
		/// </summary>
		/// <param name="arg">0:href無し 1:ｱﾝｶｰして書き込む 2:引用して書き込む</param>
		public void OnWriteRes(int arg, int resNo) {
			if (m_Info == null) return;
			// If the user declines to discard text already being edited, arg becomes 0, so that
			// text is kept and the form still opens.
			if (arg != 0 && !String.IsNullOrEmpty(m_ResWriteForm.ResText)) {
				if (MessageBox.Show("編集中の内容があるけど消していい？", "確認", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1) != DialogResult.Yes) {
					arg = 0;
				}
			}
			// A response number below 1 means the response at the current position.
			if (resNo < 1) resNo = m_TextBox.CurResNo;
			m_ResWriteForm.Text = "『" + m_Info.Title + "』に書込!";
			switch (arg) {
				case 1:
					m_ResWriteForm.ResText = ">>" + resNo + "\r\n";
					break;
				case 2:
					m_ResWriteForm.ResText = GetResCopyText(resNo);	//引用
					break;
			}
			m_ResWriteForm.Info = Info;
			m_ResWriteForm.Dat = m_TextBox.Dat;
			MainForm.GetInstance().ShowDialog(m_ResWriteForm);
		}

		/// <summary>
		/// ｽﾚ情報
		/// </summary>
		public override void OnProperty() {
			if (m_Info == null)  return;
			PropertyForm dialog = new PropertyForm();
			dialog.Text = "ｽﾚ情報";
			dialog.Info = String.Format("Title:{0}\r\nURL:{1}\r\n", m_Info.Title, m_Info.HttpUrl);
			MainForm.GetInstance().ShowDialog(dialog);
		}

		/// <summary>
		/// ﾛｸﾞ削除
		/// </summary>
		public override void OnRemoveLog() {
			if (m_Info == null) return;
			m_Info.RemoveLog();
			//表示中のものを消したら、空白ﾍﾟｰｼﾞへ
			Info = null;
		}

		/// <summary>
		/// 現在位置のﾚｽをｺﾋﾟｰ
		/// </summary>
		public override void OnCopy() {
			int resNo = m_TextBox.CurResNo;
			if (resNo <= 0) return;
			string text = GetResCopyText(resNo);
			if (!String.IsNullOrEmpty(text)) {
				Clipboard.SetDataObject(text);
			}
		}

		private string GetResCopyText(int no) {
			// Valid numbers run from 1 to NextResNo - 1, and anything else yields an empty string.
			if (no <= 0 || no >= m_TextBox.Dat.NextResNo) return "";
			Y2chRes res = m_TextBox.Dat.GetRes(no);
			StringBuilder builder = new StringBuilder();
			builder.Append(String.Format(">>{0}\r\n", no));
			foreach (Y2chLine line in res.Lines) {
				// Header and separator lines are skipped. For example, response 5 with body lines
				// "a" and "b" gives ">>5\r\n> a\r\n> b\r\n".
				if (line.IsHeader || line.IsSeparator) continue;
				builder.Append(String.Format("> "));
				foreach (Y2chWord word in line.Words) {
					builder.Append(String.Format("{0}", word.Text));
				}
				builder.Append("\r\n");
			}
			return builder.ToString();
		}

		internal void ShowSampleRes(Y2chSampleType type, Y2chRes res) {
			Cursor.Current = Cursors.WaitCursor;
			List<Y2chRes> resList = new List<Y2chRes>();
			String categoryText = "";
			bool showFlag = true;
			switch (type) {
			case Y2chSampleType.SampleById:
				// IDs that are empty or contain "???" are not extracted.
				if (String.IsNullOrEmpty(res.Id) || res.Id.IndexOf("???") >= 0) return;
				resList = m_TextBox.Dat.GetResListById(res.Id);
				categoryText = String.Format("ID:{0}のﾚｽ", res.Id);
				if (resList.Count == 0) {
					showFlag = false;
				}
				break;
			case Y2chSampleType.SampleByAnchored:
				resList.Add(res);
				// The list starts with the response itself, so a count of 1 or less means nobody
				// replied to it.
				resList.AddRange(m_TextBox.Dat.GetResListByAnchored(res.ResNo));
				categoryText = String.Format("{0}へのﾚｽ", res.ResNo);
				if (resList.Count <= 1) {
					showFlag = false;
				}
				break;
			default:
				throw new System.NotImplementedException("貴様！どうやってここに来た！？");
			}
			Cursor.Current = Cursors.Default;
			if (!showFlag) {
				MessageBox.Show("該当するﾚｽがないです。", "ﾚｽ抽出");
				return;
			}
			ResViewForm.ShowDialog(categoryText, Info, resList);
		}

		/// <summary>
		/// A minimal ISite used only to attach a ThreadInfo to a history MenuItem. Its ISite and
		/// IServiceProvider members return null, false or an empty name.
		/// </summary>
		public class ThreadViewMenuSite : ISite {
			private ThreadInfo m_Info;
			/// <summary>情報</summary>
			public ThreadInfo Info {
				get {
					return m_Info;
				}
			}

			public ThreadViewMenuSite(ThreadInfo info) {
				m_Info = info;
			}

			#region ISite メンバ

			public System.ComponentModel.IComponent Component {
				get { return null; }
			}

			public System.ComponentModel.IContainer Container {
				get { return null; }
			}

			public bool DesignMode {
				get { return false; }
			}

			public string Name {
				get {
					return "";
				}
				set {
				}
			}
			#endregion
			#region IServiceProvider メンバ

			public object GetService(Type serviceType) {
				return null;
			}

			#endregion
		}
	}
}
