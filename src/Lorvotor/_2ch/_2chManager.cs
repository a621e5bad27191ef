/*
 * Holds application-wide state as a lazily created single instance: configuration from Y2.config
 * beside the assembly, the board menu, a shared client, key bindings from key.ini, a cache of
 * ThreadInfo objects and the ● session strings. The constructor loads the config (falling back to
 * defaults), creates the client, reads key bindings and fetches a session when ● is enabled;
 * Initialize only initializes the menu. Thread lookups resolve a board through the menu, or parse
 * a URL and search every board, then return one cached ThreadInfo per category, board and thread.
 * Dispose writes the config when it is marked updated, always writes key bindings, and saves every
 * cached thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using Lorvotor.Common;

namespace Lorvotor._2ch {
    public class _2chManager: IDisposable {

        #region Static
        public const string Y2_VERSION = "0.96";
        /// <summary>
        /// With the version constant this yields "Monazilla/1.00 (Y2/0.96)".
        /// </summary>
        public const string USER_AGENT = "Monazilla/1.00 (Y2/" + Y2_VERSION + ")";

        public const string SUBJECT_TEXT_NAME = "subject.txt";

        public const string SESSION_CACHE_NAME = "session.txt";

        /// <summary>
        /// Code page 932, used to read and write the session cache file.
        /// </summary>
        public static readonly Encoding MS932 = Encoding.GetEncoding(932);

        /// <summary>
        /// Singletonであるメインインスタンス
        /// </summary>
        private static _2chManager s_Instance = null;
        /// <summary>
        /// メインインスタンスを取得
        /// </summary>
        public static _2chManager Instance {
            // The first access runs the constructor, which reads files and, when ● is enabled, may
            // request a session and show message boxes.
            get {
                if (s_Instance == null) {
                    s_Instance = new _2chManager();
                }
                return s_Instance;
            }
        }
        #endregion

        #region プロパティ
        private BbsMenu m_Menu = new BbsMenu();
        /// <summary>
        /// 板のメニュー情報
        /// </summary>
        public BbsMenu Menu {
            get {
                return m_Menu;
            }
            set {
                m_Menu = value;
            }
        }

        private _2chConfig m_Config;
        /// <summary>
        /// Y2の設定情報
        /// </summary>
        public _2chConfig Config {
            get {
                return m_Config;
            }
            set {
                m_Config = value;
            }
        }

        private _2chClient m_Client;
        /// <summary>
        /// 2ch用のクライアントクラス
        /// </summary>
        public _2chClient Client {
            get { 
                return m_Client;
            }
            set {
                m_Client = value;
            }
        }

        /// <summary>
        /// ●用のセッション情報
        /// </summary>
        public string MaruSession {
            get {
                return m_MaruSession;
            }
            set {
                m_MaruSession = value;
            }
        }
        private Dictionary<string, ThreadInfo> m_ThreadInfoCache = new Dictionary<string, ThreadInfo>();
        private string m_RootPath = "";
        private string m_MaruSession = "";
        private string m_MaruUserAgent = "";
        /// <summary>
        /// ●用のユーザーエージェント
        /// </summary>
        public string MaruUserAgent {
            get { return m_MaruUserAgent; }
            set { m_MaruUserAgent = value; }
        }
        #endregion

        private Dictionary<_2chFunction, List<Keys>> m_KeyBind = new Dictionary<_2chFunction, List<Keys>>();
        private _2chManager() {
            // Y2.config and key.ini both live in the directory of the executing assembly.
            m_RootPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            try {
                // Any deserialization failure is swallowed, leaving m_Config null so defaults are
                // created below.
                m_Config = Util.DeserializeObject<_2chConfig>(m_RootPath + "\\Y2.config");
            }
            catch {
            }
            if (m_Config == null) {
                //ここに来るのはアプリ起動直後
                m_Config = new _2chConfig();
            }
            // RootPath is assigned after either path, so a loaded or fresh config both point at
            // the assembly directory.
            m_Config.RootPath = m_RootPath;

            m_Client = new _2chClient();

            this.ReadKeyBind();

            if (m_Config.MaruUse) {
                // show_error is true here, so a missing ID or failed login shows a message box
                // during construction.
                this.UpdateMaruSession(false, true);
            }
        }

        public void Initialize() {
            m_Menu.Initialize();
        }

        public BoardInfo GetBoardInfo(string category, string board) {
            // The special board from Find2chInfo is matched by category and by key or name before
            // the menu is consulted.
            BoardInfo bi = BoardInfo.Find2chInfo;
            if (bi.Category.Equals(category)) {
                if (bi.BoardKey.Equals(board) || bi.BoardName.Equals(board)) {
                    return bi;
                }
            }

            return Menu.GetBoardInfo(category, board);
        }

        /// <summary>
        /// スレッド情報を取得
        /// </summary>
        /// <param name="category">カテゴリ</param>
        /// <param name="board">板のキー又は名前</param>
        /// <param name="threadkey">スレッドのキー</param>
        /// <returns></returns>
        public ThreadInfo GetThreadInfo(string category, string board, string threadkey) {
            // An unknown board yields null and nothing is cached.
            BoardInfo bi = Menu.GetBoardInfo(category, board);
            if (bi == null)
                return null;

            // The key is "category_boardkey_threadkey", as in the BoardInfo overload, whether the
            // board is passed by its key or its name: one thread has one ThreadInfo.
            string key = category + "_" + bi.BoardKey + "_" + threadkey;

            // A cache hit returns the same ThreadInfo object; a miss loads it once and stores it,
            // so later calls and Dispose share that instance.
            if (m_ThreadInfoCache.ContainsKey(key))
                return m_ThreadInfoCache[key];

            ThreadInfo ti = ThreadInfo.LoadThreadInfo(bi, threadkey);
            m_ThreadInfoCache.Add(key, ti);
            return ti;
        }
        /// <summary>
        /// スレッド情報を取得
        /// </summary>
        /// <param name="bi">板情報</param>
        /// <param name="threadkey">スレッドのキー</param>
        /// <returns></returns>
        public ThreadInfo GetThreadInfo(BoardInfo bi, string threadkey) {
            if (bi == null)
                return null;

            // Same key format as the other overload, so both overloads find the same cached entry.
            string key = bi.Category + "_" + bi.BoardKey + "_" + threadkey;

            if (m_ThreadInfoCache.ContainsKey(key))
                return m_ThreadInfoCache[key];

            ThreadInfo ti = ThreadInfo.LoadThreadInfo(bi, threadkey);
            m_ThreadInfoCache.Add(key, ti);
            return ti;
        }

        public ThreadInfo ParseThreadUrl(string url) {
            string[] ss = url.Split('/');

            List<string> temp = new List<string>();
            // Dropping empty segments makes the double slash after the scheme and any trailing
            // slash irrelevant.
            for (int i = 0; i < ss.Length; i++) {
                if (i == 0)
                    continue;
                string s = ss[i];
                if (string.IsNullOrEmpty(s))
                    continue;
                temp.Add(s);
            }

            if (temp.Count < 3)
                return null;

            // Example: for segment "read.pl?BBS=kizokui&KEY=1172671559" the board key is the text
            // between "BBS=" and "&", kizokui, and the thread key is everything after "KEY=",
            // which must be all digits, so any parameter after KEY makes the URL rejected.
            if (temp[0].IndexOf("machi") >= 0) {
                //まち
                //xxx://*.machi.to/bbs/read.pl?BBS=kizokui&KEY=1172671559

                if (!temp[1].Equals("bbs"))
                    return null;
                if (!temp[2].StartsWith("read.pl"))
                    return null;

                string bbs = StrUtil.GetCenterWord(temp[2], "BBS=", "&", false);
                if (string.IsNullOrEmpty(bbs))
                    return null;

                int idx = temp[2].IndexOf("KEY=");
                if (idx < 0)
                    return null;

                // 4 is the length of "KEY=".
                string key = temp[2].Substring(idx + 4);
                if (!StrUtil.IsDigit(key))
                    return null;

                // The category comes from the board found by key, not from the URL.
                BoardInfo bi = Instance.SearchBoardInfo(bbs);
                if (bi == null)
                    return null;

                return Instance.GetThreadInfo(bi.Category, bi.BoardKey, key);
            } else {
                //2ちゃん
                if (temp.Count >= 5) {
                    //"http://*.*.*/test/read.cgi/?
                    if (!temp[1].Equals("test"))
                        return null;
                    if (!temp[2].Equals("read.cgi"))
                        return null;
                    if (!StrUtil.IsDigit(temp[4]))
                        return null;

                    BoardInfo bi = Instance.SearchBoardInfo(temp[3]);
                    if (bi == null)
                        return null;

                    return Instance.GetThreadInfo(bi.Category, bi.BoardKey, temp[4]);
                }
            }
            return null;
        }

        /// <summary>
        /// Searches categories and their boards in menu order and returns the first board whose key
        /// matches exactly; board names are not compared.
        /// </summary>
        private BoardInfo SearchBoardInfo(string key) {
            //全板から検索
            foreach (string c in this.Menu.Categories) {
                List<BoardInfo> bis = this.Menu.GetBoards(c);
                foreach (BoardInfo bi in bis) {
                    if (bi.BoardKey.Equals(key)) {
                        return bi;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// スレッド一覧を取得する
        /// </summary>
        /// <param name="url"></param>
        /// <param name="handler"></param>
        public void GetThreadList(BoardInfo i, _2chClient.DataArrivedEventHandler handler) {
            string url = i.SubjectUrl;
            bool cancel = false;

            // Cached subject data is delivered synchronously in one call with a null sender, the
            // full length as both counts and status OK, and no request is made.
            byte[] temp = i.ReadThreadListCache();
            if (temp != null && temp.Length > 0) {
                if (handler != null) {
                    handler(null, temp, temp.Length, temp.Length, true, System.Net.HttpStatusCode.OK, ref cancel);
                }
                return;
            }

            // A new client per request rather than the shared one; the caller's handler is
            // subscribed first, so it receives each event before the board's own handler.
            _2chClient c = new _2chClient();
            c.m_Gzip = true;
            c.DataArrived += handler;
            c.DataArrived += i.BoardInfo_DataArrived;
            c.GetAsync(url, true);
        }

        public void Dispose() {
            // Config is written only when marked updated, while key bindings and every cached
            // ThreadInfo are saved each time.
            if (m_Config != null && m_Config.Updated) {
                Lorvotor.Common.Util.SerializeObject<_2chConfig>(m_RootPath + "\\Y2.config", m_Config);
            }
            this.WriteKeyBind();

            foreach (ThreadInfo ti in m_ThreadInfoCache.Values) {
                ti.Save();
            }
        }

        /// <summary>
        /// Returns the first function, in dictionary enumeration order, whose key list contains the
        /// given key, or None when no binding matches.
        /// </summary>
        public _2chFunction KeyToFunc(Keys data) {
            foreach (_2chFunction key in m_KeyBind.Keys) {
                List<Keys> kl = m_KeyBind[key];
                foreach (Keys k in kl) {
                    if (k == data) {
                        return key;
                    }
                }
            }
            return _2chFunction.None;
        }

        public Dictionary<_2chFunction, List<Keys>> KeyBind {
            get { return m_KeyBind; }
            set { m_KeyBind = value; }
        }

        private void ReadKeyBind() {
            string path = this.m_RootPath + "\\key.ini";
            // When key.ini is absent, the embedded resource "Y2.key.ini" is copied there first; if
            // the file still does not exist, the current bindings are kept unchanged.
            if (!File.Exists(path)) {
                Assembly a = Assembly.GetExecutingAssembly();
                System.IO.Stream stm = a.GetManifestResourceStream("Y2.key.ini");
                byte[] buff = new byte[stm.Length];
                stm.Read(buff, 0, buff.Length);
                stm.Close();
                Util.WriteFile(path, buff, buff.Length);
                if (!File.Exists(path)) {
                    return;
                }
            }

            SortedList sl = IniFile.ReadIniFile(path);
            if (sl == null) {
                return;
            }

            // Bindings are cleared only after the ini file has been read successfully.
            this.m_KeyBind.Clear();

            foreach (string k in sl.Keys) {
                // Entries are named like "Name_1": the part before the first underscore is parsed
                // case-insensitively as a function, and unknown names are skipped.
                string[] ss = k.Split('_');
                _2chFunction key = _2chFunction.None;
                try {
                    key = (_2chFunction)Enum.Parse(typeof(_2chFunction), ss[0], true);
                }
                catch {
                    continue;
                }
                List<Keys> kl = null;

                if (m_KeyBind.ContainsKey(key)) {
                    kl = m_KeyBind[key];
                }
                else {
                    kl = new List<Keys>();
                    m_KeyBind[key] = kl;
                }

                // The value must be an integer key code; a code already bound to the same function
                // is not added twice.
                Keys v = (Keys)int.Parse((string)sl[k]);
                if (!kl.Contains(v)) {
                    kl.Add(v);
                }
            }
        }

        private void WriteKeyBind() {
            SortedList sl = new SortedList();

            foreach (_2chFunction key in m_KeyBind.Keys) {
                List<Keys> kl = m_KeyBind[key];

                for (int i = 0; i < kl.Count; i++) {
                    // Each function's keys are numbered from 1 in list order, e.g. two keys give
                    // "Name_1" and "Name_2", matching the split in ReadKeyBind.
                    sl.Add(key.ToString() + "_" + (i + 1).ToString(), (int)kl[i]);
                }
            }

            IniFile.WriteIniFile(m_RootPath + "\\key.ini", sl);
        }

        internal void Cleaning() {
            foreach (string key in m_ThreadInfoCache.Keys) {
                ThreadInfo ti = m_ThreadInfoCache[key];
                if (!ti.Downloading) {
                    //ダウンロード中でなければ、
                }
            }

        }

        /// <summary>
        /// ●用のセッション取得
        /// </summary>
        /// <param name="force"></param>
        /// <param name="show_error"></param>
        public void UpdateMaruSession(bool force, bool show_error) {
            // With ● disabled, any cached session file is deleted and both session strings are
            // cleared.
            if (!this.Config.MaruUse) {
                this.RemoveMaruSession();
                return;
            }

            //3時間セッションキャッシュ方式にする
            string session_cache_path = this.Config.LogPath + "\\" + SESSION_CACHE_NAME;

            // Unless forced, a cache file written within the last three hours is reused; for
            // example, one written 2h59m ago is read back, while one written 3h01m ago leads to a
            // new login.
            if (!force && File.Exists(session_cache_path)) {
                FileInfo fi = new FileInfo(session_cache_path);
                TimeSpan ts = DateTime.Now - fi.LastWriteTime;
                TimeSpan ts1 = new TimeSpan(0, 3, 0, 0, 0);

                if (ts <= ts1) {
                    string s = Util.ReadTextFile(session_cache_path, MS932);

                    MaruUtil.SplitSession(s, out m_MaruSession, out m_MaruUserAgent);

                    return;
                }
            }

            string id = this.Config.MaruId;
            string pass = this.Config.MaruPass;

            // Without both ID and password, the session is cleared rather than attempted.
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(pass)) {
                if (show_error)
                    MessageBox.Show("●を使うならIDとPASSを設定してくれ", "設定エラー");
                this.RemoveMaruSession();
                return;
            }

            string session = "";
            string user_agent = "";
            bool result = MaruUtil.GetSession(id, pass, out session, out user_agent);

            // The cache file and MaruSession both hold "user_agent:session", while MaruUserAgent
            // holds only the agent.
            if (result) {
                Util.WriteTextFile(session_cache_path, MS932, user_agent + ":" + session);
                m_MaruSession = user_agent + ":" + session;
                m_MaruUserAgent = user_agent;
            }
            else {
                if (show_error) {
                    // A returned session of "ERROR" separates wrong credentials from a
                    // communication failure; either way the session is cleared.
                    if (session == "ERROR") {
                        MessageBox.Show("2ちゃんねるビューア●のIDかパスワードが間違ってます！", "設定エラー");
                    }
                    else {
                        MessageBox.Show("2ちゃんねるビューア●の鯖との通信が出来ません！", "通信エラー");
                    }
                }
                this.RemoveMaruSession();
            }
        }

        /// <summary>
        /// Deleting the cache file forces the next UpdateMaruSession to log in again.
        /// </summary>
        private void RemoveMaruSession() {
            string session_cache_path = this.Config.LogPath + "\\" + SESSION_CACHE_NAME;
            if (File.Exists(session_cache_path)) {
                File.Delete(session_cache_path);
            }
            m_MaruSession = "";
            m_MaruUserAgent = "";
        }

    }
}
