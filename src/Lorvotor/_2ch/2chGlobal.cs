/*
 * Holds one thread's state for a board reader: read and post counters, local file paths and server
 * URLs, saved as XML beside its dat file. LoadThreadInfo reads that XML, or makes a new object,
 * then Init takes Range from the dat size. DownloadThread starts a _2chClient. On the last
 * successful chunk, ThreadInfo_DataArrived appends the bytes to the dat, recounts posts into
 * YetNum and calls Save. m_Client is the shared download state: it is set when a download starts
 * and cleared on the last chunk or on any other status. A static listing of one folder serves
 * existence checks, and Save and RemoveLog reset it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Net;
using System.Threading;

using Lorvotor.Common;

///////////////////////// Lorvotor.2ch //////////////////////////
namespace Lorvotor._2ch {
	[Serializable]
	public class ThreadInfo {

		/// <summary>
		/// スレタイトルを取得、設定します。
		/// </summary>
		private string m_Title;
		public string Title {
			get {
				if (m_Title == null) return "";
				return m_Title;
			}
			set { m_Title = value; }
		}

		/// <summary>
		/// スレッドキーを取得、設定します。
		/// </summary>
		private string m_ThreadKey;
		public string ThreadKey {
			get { return m_ThreadKey; }
			set { m_ThreadKey = value; }
		}

		/// <summary>
		/// 板情報を取得、設定します。
		/// </summary>
		private BoardInfo m_BoardInfo;
		public BoardInfo BoardInfo {
			get { return m_BoardInfo; }
			set { m_BoardInfo = value; }
		}

		[System.Xml.Serialization.XmlIgnore]
		private int m_No;
		[System.Xml.Serialization.XmlIgnore]
		public int No {
			get { return m_No; }
			set { m_No = value; }
		}

		/// <summary>
		/// スレ保存数を取得、設定します。
		/// </summary>
		private int m_ResNum;
		/// <summary>
		/// The getter and YetNum's setter both keep ResNum at least YetNum.
		/// </summary>
		public int ResNum {
			get {
				if (m_ResNum < m_YetNum)
					m_ResNum = m_YetNum;
				return m_ResNum;
			}
			set { m_ResNum = value; }
		}

		/// <summary>
		/// 未読数を取得、設定します。
		/// </summary>
		private int m_YetNum;
		public int YetNum {
			get { return m_YetNum; }
			set {
				m_YetNum = value;
				if (m_YetNum > m_ResNum)
					m_ResNum = m_YetNum;
			}
		}

		/// <summary>
		/// カーソルを取得、設定します。
		/// </summary>
		private int m_CurNo;
		/// <summary>
		/// CurNo and ReadNo's getter both keep ReadNo at least CurNo, so moving the cursor forward
		/// also advances the read position.
		/// </summary>
		public int CurNo {
			get { return m_CurNo; }
			set {
				m_CurNo = value;
				if (m_CurNo > m_ReadNo)
					m_ReadNo = m_CurNo;
			}
		}

		/// <summary>
		/// 既読位置を取得、設定します。
		/// </summary>
		private int m_ReadNo;
		public int ReadNo {
			get {
				if (m_CurNo > m_ReadNo)
					m_ReadNo = m_CurNo;
				return m_ReadNo;
			}
			set { m_ReadNo = value; }
		}

		/// <summary>
		/// 未読レス数を取得します。
		/// </summary>
		public int Remain {
			get {
				// Setting YetNum here can also lift ResNum, so Remain never goes below zero, e.g.
				// YetNum 50 and ReadNo 60 make YetNum 60 and return 0.
				if (YetNum < ReadNo) YetNum = ReadNo; // YetNumを更新させる
				return YetNum - ReadNo;
			}
		}

		/// <summary>
		/// 未読レス数を文字列にして取得します。
		/// </summary>
		public string RemainText {
			get {
				int remain = Remain;
				if (remain == 0) return "";
				else return remain.ToString();
			}
		}

		/// <summary>
		/// datサイズを取得、設定します。
		/// </summary>
		private int m_Range;
		public int Range {
			get { return m_Range; }
			set { m_Range = value; }
		}

		/// <summary>
		/// datファイルのパスを取得します。
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string FilePath {
			// Both paths have the form LogPath\Category\BoardName\key plus an extension; BoardInfo
			// must be set first.
			get {
				return _2chManager.Instance.Config.LogPath + "\\" +
						 BoardInfo.Category + "\\" + BoardInfo.BoardName + "\\" + ThreadKey + ".dat";
			}
		}

		/// <summary>
		/// スレ情報を保存するファイルのパスを取得します。
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string XmlPath {
			get {
				return _2chManager.Instance.Config.LogPath + "\\" +
						 BoardInfo.Category + "\\" + BoardInfo.BoardName + "\\" + ThreadKey + ".xml";
			}
		}

		/// <summary>
		/// スレッドのURLを取得します。
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string Url {
			get {
				// Machi boards fetch through offlaw.cgi with board and key in the path; other
				// boards read the dat under the board URL.
				if (BoardInfo.IsMachiBbs) {
					return String.Format("http://{0}/bbs/offlaw.cgi/{1}/{2}/", BoardInfo.Host, BoardInfo.BoardKey, ThreadKey);
				} else {
					return BoardInfo.Url + "dat/" + ThreadKey + ".dat";
				}
			}
		}

		/// <summary>
		/// 丸ユーザーエージェント用のスレッドURLを取得します。
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string OldUrl {
			get {
				// Carries the session from _2chManager, URL-encoded in MS932; DownloadThread
				// refreshes that session before using this URL.
				return String.Format("http://{0}/test/offlaw.cgi/{1}/{2}/?raw=0.0&sid={3}",
					BoardInfo.Host, BoardInfo.BoardKey, ThreadKey,
					HttpUtility.UrlEncode(_2chManager.Instance.MaruSession, _2chManager.MS932));
			}
		}

		/// <summary>
		/// 丸ユーザーエージェント用のリファラを取得します。
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string OldReferer {
			get {
				return String.Format("http://{0}/test/read.cgi/{1}/{2}/",
					BoardInfo.Host, BoardInfo.BoardKey, ThreadKey);
			}
		}

		/// <summary>
		/// スレッドのHTML版URLを取得します。
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string HttpUrl {
			get {
				if (BoardInfo.IsMachiBbs) {
					return String.Format("http://{0}/bbs/read.cgi?BBS={1}&KEY={2}", BoardInfo.Host, BoardInfo.BoardKey, ThreadKey);
				} else {
					return "http://" + BoardInfo.Host + "/test/read.cgi/" + BoardInfo.BoardKey + "/" + ThreadKey + "/";
				}
			}
		}

		/// <summary>
		/// スレッドのWriteURLを取得します。
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public string WriteUrl {
			get {
				if (BoardInfo.IsMachiBbs) {
					return String.Format("http://{0}/bbs/write.cgi?BBS={1}&KEY={2}", BoardInfo.Host, BoardInfo.BoardKey, ThreadKey);
				} else {
					return "http://" + BoardInfo.Host + "/test/bbs.cgi?guid=ON";
				}
			}
		}

		DateTime m_LastModified = _2chClient.DefaultDate;
		/// <summary>
		/// 最終更新日を取得、設定します。
		/// </summary>
		public DateTime LastModified {
			get { return m_LastModified; }
			set { m_LastModified = value; }
		}

		/// <summary>
		/// ダウンロード中かどうかを取得します。
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool Downloading {
			// True while a client is set; DownloadThread sets it and ThreadInfo_DataArrived clears
			// it.
			get { return m_Client != null; }
		}

		[NonSerialized]
		private _2chClient m_Client;

		/// <summary>
		/// 検索ワードを取得、設定します。
		/// </summary>
		public string SearchWord {
			get { return m_SearchWord; }
			set { m_SearchWord = value; }
		}
		private string m_SearchWord = "";

		public string NoNameName {
			get { return m_NoNameName; }
			set { m_NoNameName = value; }
		}
		private string m_NoNameName = "";

		/// <summary>
		/// Treats ThreadKey as the Unix time the thread began and gives posts per day, e.g. 100
		/// posts over 43200 seconds give 200. A key that is not a number, or a zero elapsed time,
		/// throws and yields 0.
		/// </summary>
		public decimal Rate {
			get {
				try {
					// テンプレ程度の勢いを出す
					decimal sa = Util.DateTimeToUnixTime(DateTime.Now) - Decimal.Parse(ThreadKey);
					decimal r = ResNum * 60 * 60 * 24 / sa;
					if (r < 0)
						return 0;
					else
						return r;
				} catch (Exception) {
					return 0;
				}
			}
		}

		public int NewResNum {
			get {
				// Posts above YetNum, e.g. ResNum 120 and YetNum 100 give 20; a YetNum of 0 counts
				// as nothing new.
				if (YetNum == 0 || YetNum >= ResNum) return 0;
				return ResNum - YetNum;
			}
		}

		public string NewResNumText {
			get {
				int newResNum = NewResNum;
				if (newResNum == 0) return "";
				return newResNum.ToString();
			}
		}

		private List<int> m_AnchorHistory = new List<int>();

		public ThreadInfo() {
		}
		public ThreadInfo(BoardInfo info, string threadKey) {
			m_BoardInfo = info;
			m_ThreadKey = threadKey;
		}

		private void Init() {
			// Uses the cached folder listing rather than asking the file system for each thread.
			if (ExistsFile(FilePath)) {
				FileInfo dat = new FileInfo(FilePath);
				Range = (int)dat.Length;
			}
		}

		/// <summary>
		/// スレ情報を保存します。
		/// </summary>
		public void Save() {
			// Only a thread with bytes on disk gets an XML file.
			if (Range > 0) {
				Util.SerializeObject<ThreadInfo>(XmlPath, this);
				// The folder is listed again, now holding these files.
				s_ExistsFileDir = "";
			}
		}

		/// <summary>
		/// Two objects match when they share the board URL and the thread key; both must have a
		/// BoardInfo.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null || !(obj is ThreadInfo)) return false;
			ThreadInfo thr = (ThreadInfo)obj;
			if (this.BoardInfo.Url != thr.BoardInfo.Url) return false;
			if (this.ThreadKey != thr.ThreadKey) return false;
			return true;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// スレのdatファイルの中身をバイト配列として返します。
		/// </summary>
		public byte[] GetDat() {
			// Also brings Range in line with the file: its length when read, 0 when missing or
			// unreadable.
			if (File.Exists(FilePath)) {
				byte[] datBuff = Util.ReadFile(FilePath);
				if (datBuff != null) {
					//バイト数を更新
					this.Range = datBuff.Length;
					return datBuff;
				}
			}
			this.Range = 0;
			return null;
		}

		// Fileのサイズを調べる（NewResNumがdatサイズから判断できない時）
		public long GetDatSize() {
			if (File.Exists(FilePath) == false) return 0;
			FileInfo fi = new FileInfo(FilePath);
			return fi.Length;
		}

		private static string s_ExistsFileDir = "";
		private static Dictionary<string, string> s_ExistsFileCache = new Dictionary<string, string>();
		// キャッシュ出来るファイル存在チェック
		private static bool ExistsFile(string path) {
			string dir = Path.GetDirectoryName(path);
			string fileName = Path.GetFileName(path);

			if (s_ExistsFileDir.Equals(dir) == false) {
				s_ExistsFileDir = dir;
				s_ExistsFileCache.Clear();
				if (Directory.Exists(dir)) {
					string[] fileNames = Directory.GetFiles(dir);
					foreach (string file in fileNames) {
						s_ExistsFileCache.Add(Path.GetFileName(file), "");
					}
				}
			}

			return s_ExistsFileCache.ContainsKey(fileName);
		}

		// スレッド情報を読み込む static
		public static ThreadInfo LoadThreadInfo(BoardInfo info, string threadKey) {
			ThreadInfo thr = null;

			string xmlPath = _2chManager.Instance.Config.LogPath+ "\\" + 
				info.Category + "\\" + info.BoardName + "\\" + threadKey + ".xml";

			// A zero-length or unreadable XML falls back to a fresh object, so the caller always
			// gets a ThreadInfo.
			if (ExistsFile(xmlPath) && Util.GetFileSize(xmlPath) > 0) {
				try {
					thr = Util.DeserializeObject<ThreadInfo>(xmlPath);
				} catch (Exception) {
					thr = null;
				}
			}
			if (thr == null) {
				thr = new ThreadInfo(info, threadKey);
			}
			thr.Init();
			return thr;
		}

		/// <summary>
		/// スレッドをダウンロードします。
		/// </summary>
		public bool DownloadThread(_2chClient.DataArrivedEventHandler handler) {
			return DownloadThread(handler, false);
		}

		/// <summary>
		/// With old set, a running download is dropped so a new one can start. A missing session
		/// then returns false before anything is fetched. Returns false too while another download
		/// is running.
		/// </summary>
		public bool DownloadThread(_2chClient.DataArrivedEventHandler handler, bool old) {
			if (old) m_Client = null;
			if (Downloading) return false;

			int datRange = 0;
			DateTime lastMod = _2chClient.DefaultDate;
			string url = this.Url;

			if (old) {
				_2chManager.Instance.UpdateMaruSession(false, false);
				if (String.IsNullOrEmpty(_2chManager.Instance.MaruSession)) return false;
				url = this.OldUrl;
			}

			// まち板の場合は差分だけ取得するように工夫する
			// 取得済みレス数の次の番号から「n-」の形式で差分を要求する
			if (BoardInfo.IsMachiBbs) {
				// Counts the posts already saved and asks for the next ones, e.g. 120 saved posts
				// add "121-" to the URL.
				if (File.Exists(FilePath)) {
					byte[] buff = Util.ReadFile(FilePath);
					int res = CountResInBinary(buff, 0, buff.Length);
					if (res > 0) {
						url = url + (res + 1) + "-";
					}
				}
			} else {
				// Other boards hand the client the current byte count and last-modified time.
				datRange = (int)GetDatSize();
				if (datRange != this.Range)
					this.Range = datRange;
				lastMod = LastModified;
			}

			m_Client = new _2chClient();
			if (old) {
				m_Client.UserAgent = _2chManager.Instance.MaruUserAgent + " (" + _2chManager.USER_AGENT + ")";
				m_Client.Referer = this.OldReferer;
			}
			// The caller's handler is added first, so it runs before ThreadInfo_DataArrived on
			// each delivery.
			m_Client.DataArrived += handler;
			m_Client.DataArrived += new _2chClient.DataArrivedEventHandler(ThreadInfo_DataArrived);
			m_Client.GetAsync(url, lastMod, datRange, true);

			return true;
		}

		internal void ThreadInfo_DataArrived(_2chClient client, byte[] buff, int yet, int total, bool last, System.Net.HttpStatusCode status, ref bool cancel) {
			switch (status) {
				case HttpStatusCode.OK:
				case HttpStatusCode.PartialContent:
					// Only the last delivery is handled; yet is the number of valid bytes in buff.
					if (last) {
						if (yet > 0) {
							// A Referer is set in DownloadThread only on the old path. There the
							// first line is cut, e.g. 500 bytes with the first line feed at index
							// 20 leave 479 bytes.
							if (String.IsNullOrEmpty(client.Referer) == false) {
								// 1行目削除 1行目に"Over 1000 Thread"が入るため
								// 先に保存してしまっているので、メモリ上で削除してから扱う
								int i = Array.IndexOf<byte>(buff, 0x0a);
								byte[] b = new byte[yet - (i + 1)];
								Array.Copy(buff, i + 1, b, 0, yet - (i + 1));
								buff = b;
								yet = b.Length;
							}

							int rangeSize = 0; // サイズ
							int res = 0; // レス数

							if (File.Exists(FilePath) == false) {
								// 新規ファイル
								Util.WriteFile(FilePath, buff, yet);
								rangeSize = yet;
								res = CountResInBinary(buff, 0, yet);
							} else {
								FileInfo fi = new FileInfo(FilePath);
								// The new Range is the old file length plus the appended bytes.
								rangeSize = (int)fi.Length + yet;
								FileStream fwrite = new FileStream(FilePath, FileMode.Append, FileAccess.Write, FileShare.None);
								fwrite.Write(buff, 0, yet);
								fwrite.Flush();
								fwrite.Close();

								// 増分だと拾い漏れることがあるので、最初から数える
								byte[] allBuff = Util.ReadFile(FilePath);
								res = CountResInBinary(allBuff, 0, allBuff.Length);
							}
							this.Range = rangeSize;
							this.LastModified = client.m_Response.LastModified;
							this.YetNum = res;
							Save();
						}
						m_Client = null;
					}
					break;
				default:
					// Any other status ends the download, so Downloading becomes false without
					// touching the files.
					m_Client = null;
					break;
			}
		}

		// ダウンロードハンドラの追加（実行中のダウンロードへ）
		public void AddHandler(_2chClient.DataArrivedEventHandler handler) {
			// Reads m_Client once so a download ending between the check and the add cannot leave
			// a null.
			_2chClient client = m_Client;
			if (client != null) {
				client.DataArrived += handler;
			}
		}

		// ダウンロードハンドラの削除
		public void RemoveHandler(_2chClient.DataArrivedEventHandler handler) {
			if (m_Client != null) {
				try {
					m_Client.DataArrived -= handler;
				} catch { }
			}
		}

		/// <summary>
		/// バイナリ中のレス数を数えます。
		/// </summary>
		private int CountResInBinary(byte[] buff, int start, int count) {
			int ret = 0;

			// Machi boards read the post number at the head of the last line. The search starts
			// two bytes before the end to skip a final line feed, e.g. "1<>a\n2<>b\n" yields 2.
			// Other boards count line feeds.
			if (this.BoardInfo.IsMachiBbs) {
				// offlaw2.cgiの場合、<機影>となっている場合があるので改行文字を数えずに
				// 最終行の先頭にあるレス番号を読み取る
				int index = Array.LastIndexOf<byte>(buff, 0x0a, start + count - 2);
				// -1: a single line, which starts the buffer.
				if (index >= -1) {
					string str = _2chManager.MS932.GetString(buff, index + 1, start + count - (index + 1));
					string ret_str = StrUtil.GetToKeyword(str, 0, "<>", ref index).Trim();
					if (StrUtil.IsDigit(ret_str)) {
						ret = Int32.Parse(ret_str);
					}
				}
			} else {
				for (int i = start; i < start + count; i++) {
					if (buff[i] == 0x0a) ret++;
				}
			}

			return ret;
		}

		/// <summary>
		/// setting.txtを読み込みます。
		/// </summary>
		/// <returns>setting.txtの中身</returns>
		public string LoadSettingTxt() {
			string localPath = _2chManager.Instance.Config.LogPath + "\\" +
				this.BoardInfo.Category + "\\" + this.BoardInfo.BoardName + "\\SETTING.TXT";

			// Reads the board's SETTING.TXT from the log folder, or downloads it and stores it
			// there. A failed download leaves text empty and returns "".
			string text = "";
			if (File.Exists(localPath)) {
				text = Util.ReadTextFile(localPath, _2chManager.MS932);
			} else {
				_2chClient client = new _2chClient();
				try {
					_2chResponse res = client.Get(this.BoardInfo.Url + "SETTING.TXT");
					if (String.IsNullOrEmpty(res.Body) == false) {
						text = res.Body;
						Util.WriteTextFile(localPath, _2chManager.MS932, text);
					}
				} catch (Exception) {
				}
			}

			if (String.IsNullOrEmpty(text)) return "";

			// Takes the default poster name from the BBS_NONAME_NAME entry into NoNameName.
			int i = text.IndexOf("BBS_NONAME_NAME=");
			if (i >= 0) {
				i += ("BBS_NONAME_NAME=".Length);
				int j = text.IndexOf('\n', i);
				// The value runs up to the next LF, or to the end on the last line.
				if (j < 0) j = text.Length;
				this.NoNameName = text.Substring(i, j - i);
			}
			return text;
		}

		/// <summary>
		/// リファレンス（スレ参照、BE参照）ファイルを読み込みます。
		/// </summary>
		public string ReadFile(string title_ext, bool delete_old) {
			// ReadFile, WriteFile and RemoveFile all use files named title_ext in the board's log
			// folder, in MS932.
			string path = _2chManager.Instance.Config.LogPath + "\\" +
				this.BoardInfo.Category + "\\" + this.BoardInfo.BoardName + "\\" + title_ext;
			FileInfo finfo = new FileInfo(path);
			// With delete_old, cached reference files expire daily; anything written before today
			// is deleted. A missing file reports a very old time, so it takes this path harmlessly.
			if (delete_old && finfo.LastWriteTime < DateTime.Today) {
				RemoveFile(title_ext);
			}
			if (File.Exists(path)) {
				return Util.ReadTextFile(path, _2chManager.MS932);
			}
			return "";
		}
		/// <summary>
		/// リファレンス（スレ参照、BE参照）ファイルを書き込みます。
		/// </summary>
		public void WriteFile(string title_ext, string text) {
			string path = _2chManager.Instance.Config.LogPath + "\\" +
				this.BoardInfo.Category + "\\" + this.BoardInfo.BoardName + "\\" + title_ext;
			Util.WriteTextFile(path, _2chManager.MS932, text);
		}
		internal void RemoveFile(string title_ext) {
			string path = _2chManager.Instance.Config.LogPath + "\\" +
				this.BoardInfo.Category + "\\" + this.BoardInfo.BoardName + "\\" + title_ext;
			if (File.Exists(path)) {
				File.Delete(path);
			}
		}

		// アンカー本体push
		public void AddAnchor(int no) {
			// m_AnchorHistory works as a stack: AddAnchor pushes, PopLastAnchor pops, returning 0
			// when it is empty.
			m_AnchorHistory.Add(no);
		}

		// 一つ上のアンカーへ戻る
		public int PopLastAnchor() {
			if (m_AnchorHistory.Count == 0) return 0;
			int ret = m_AnchorHistory[m_AnchorHistory.Count - 1];
			m_AnchorHistory.RemoveAt(m_AnchorHistory.Count - 1);
			return ret;
		}

		public bool ExistAnchor() {
			return m_AnchorHistory.Count > 0;
		}

		// ログを削除
		public void RemoveLog() {
			if (File.Exists(FilePath))
				File.Delete(FilePath);
			// Resets the counters as well as the file. Setting ResNum before YetNum leaves both at
			// 0.
			Range = 0;
			LastModified = _2chClient.DefaultDate;
			CurNo = 0;
			ResNum = 0;
			YetNum = 0;
			// Written even with no bytes left (Save skips that), so the next start does not read
			// back the old Range and LastModified.
			Util.SerializeObject<ThreadInfo>(XmlPath, this);
			s_ExistsFileDir = "";
		}

		public ThreadInfo SearchNextThread() {
			return null;
		}

		public int CompareThreadTitle() {
			return 0;
		}
	}

	/// <summary>
	/// Carries a fixed message for a cancelled download.
	/// </summary>
	public class DownloadCancelException : Exception {
		public DownloadCancelException()
			: base("ダウンロードをキャンセルしました。") {
		}
	}

}
