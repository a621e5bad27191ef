/*
 * Describes one bulletin board by category, name, host and key. From these it derives the board's
 * web address, its subject list address and the local file under the configured log path where
 * that list is cached. A board is usually built from one line of a board menu page, and only hosts
 * with one of three accepted suffixes pass. One shared instance, created on first use of
 * Find2chInfo, stands for the thread-title search service instead: for it, Search2ch fetches or
 * reads cached results, and ParseFind2chBody turns the page into ThreadInfo entries.
 * CheckServerMoved follows a script redirect on the board page to pick up a new host.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Text;
using System.IO;

using Lorvotor.Common;

namespace Lorvotor._2ch
{
    [Serializable]
    public class BoardInfo
    {
        /// <summary>
        /// The member order must stay in step with m_Search2chSortText, since Search2ch indexes
        /// that array with the enum's integer value.
        /// </summary>
        public enum Search2chSortType
        {
            [Description("最新ｶｷｺ")]
            Modified,
            [Description("ﾚｽ数")]
            Nposts,
            [Description("ｽﾚ立て日時")]
            Created,
        }

        static readonly string[] m_Search2chSortText = new string[]{
            "SCEND=A&SORT=MODIFIED",
            "SCEND=A&SORT=NPOSTS",
            "SCEND=A&SORT=CREATED"
        };

        /// <summary>
        /// search_token1 marks the start of each result link in the search page; search_token2 ends
        /// the link's href.
        /// </summary>
        private const string search_token1 = "<dt><a href=\"http://";
        private const string search_token2 = "\">";

        /// <summary>
        /// Created once, on the first read of Find2chInfo, and reused afterwards.
        /// </summary>
        static BoardInfo s_Find2chInfo = null;
        public static BoardInfo Find2chInfo
        {
            get
            {
                if (s_Find2chInfo == null)
                {
                    s_Find2chInfo = CreateFind2chInfo();
                }
                return s_Find2chInfo;
            }
        }

        string m_Category;
        public string Category
        {
            get { return m_Category; }
            set { m_Category = value; }
        }

        string m_BoardName;
        public string BoardName
        {
            get { return m_BoardName; }
            set { m_BoardName = value; }
        }

        string m_Host;
        public string Host
        {
            get { return m_Host; }
            set { m_Host = value; }
        }

        string m_BoardKey;
        public string BoardKey
        {
            get { return m_BoardKey; }
            set { m_BoardKey = value; }
        }

        string m_SearchWord = "";
        public string SearchWord
        {
            get { return m_SearchWord; }
            set { m_SearchWord = value; }
        }

        public string Url
        {
            get
            {
                if (IsFind2ch)
                {
                    return "http://find.2ch.net/";
                }
                else
                {
                    return "http://" + m_Host + "/" + m_BoardKey + "/";
                }

            }
        }

        public string SubjectUrl
        {
            get
            {
                if (IsFind2ch)
                {
                    return "http://find.2ch.net/index.php";
                }
                else
                {
                    return Url + _2chManager.SUBJECT_TEXT_NAME;
                }
            }
        }

        /// <summary>
        /// The same file caches the board's subject list or, for the search instance, the last
        /// search page, which goes in a fixed Find2ch folder.
        /// </summary>
        public string FilePath
        {
            get
            {
                string file = "";
                if (IsFind2ch)
                {
                    file = _2chManager.Instance.Config.LogPath + "\\Find2ch\\" + _2chManager.SUBJECT_TEXT_NAME;
                }
                else
                {
                    file = _2chManager.Instance.Config.LogPath + @"\" + Category + @"\" + BoardName + @"\" + _2chManager.SUBJECT_TEXT_NAME;
                }
                return file;
            }
        }

        bool m_IsFind2ch;
        /// <summary>
        /// Marked XmlIgnore, so the flag is not written when a board is serialized, and a
        /// deserialized board reads false.
        /// </summary>
        [XmlIgnore]
        public bool IsFind2ch
        {
            get { return m_IsFind2ch; }
            set { m_IsFind2ch = value; }
        }

        List<ThreadInfo> m_SearchResult;
        [XmlIgnore]
        public List<ThreadInfo> SearchResult
        {
            get { return m_SearchResult; }
            set { m_SearchResult = value; }
        }

        /// <summary>
        /// Needs Host to be set; a null Host throws.
        /// </summary>
        public bool IsMachiBbs
        {
            get
            {
                return m_Host.EndsWith("machi.to");
            }
        }

        public BoardInfo(){}

        /// <summary>
        /// Throws a plain Exception when the line is not a board link with an accepted host.
        /// </summary>
        public BoardInfo(string category, string line)
        {
            this.Category = category;

            if (!ParseBoardLine(line))
                throw new Exception();
        }

        static BoardInfo CreateFind2chInfo()
        {
            BoardInfo info = new BoardInfo();
            info.Category = "2ch検索";
            info.BoardKey = "find.2ch.net";
            info.BoardName = "find.2ch.net";
            info.Host = "find.2ch.net";
            info.IsFind2ch = true;
            return info;
        }

        /// <summary>
        /// Returns false for any board that is not the search instance, and when the request
        /// throws. The keyword is URL-encoded as EUC-JP.
        /// </summary>
        public bool Search2ch(string keyword, Search2chSortType sortType, bool bForce)
        {

            Encoding enc = Encoding.GetEncoding("EUC-JP");
            if (!IsFind2ch)
            {
                return false;
            }

            string strEncodedKeyword = HttpUtility.UrlEncode(keyword, enc);
            string strSortType = m_Search2chSortText[(int)sortType];

            string fullUrl = SubjectUrl + string.Format("?TYPE=TITLE&STR={0}&COUNT=50&{1}", strEncodedKeyword, strSortType);
            string strBody = "";
            // Unless bForce is set, an existing cache file is read instead of fetching, whatever
            // the keyword. A fetched page is cached only when its body is non-empty; an empty body
            // leaves strBody empty, which parses to an empty list and still returns true.
            if (!bForce && File.Exists(FilePath))
            {
                strBody = Util.ReadTextFile(FilePath, enc);
            }
            else
            {
                _2chClient client = new _2chClient();
                
                try
                {
                    _2chResponse res = client.Get(fullUrl, enc);
                    if (!string.IsNullOrEmpty(res.Body))
                    {
                        strBody = res.Body;
                        Util.WriteTextFile(FilePath, enc, strBody);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            m_SearchResult = ParseFind2chBody(strBody);
            return true;
        }

        public List<ThreadInfo> ParseFind2chBody(string p)
        {
            List<ThreadInfo> list = new List<ThreadInfo>();
            int index = 0;
            while(true)
            {
                int start = p.IndexOf(search_token1, index);
                if(start < 0)
                    break;
                int sep = p.IndexOf(search_token2, start);
                if(sep < 0)
                    break;

                int slash = p.LastIndexOf('/', sep, sep - start);

                start = start + search_token1.Length - "http://".Length;

                // url
                string strUrl= p.Substring(start, slash - start + 1);

                // title
                string strTitle = StrUtil.GetCenterWord(p, ">", "</a>", false, sep);

                int pi = p.IndexOf("</a>", slash);
                if(pi < 0)
                    break;

                // resnum
                string strResNum = StrUtil.GetCenterWord(p, "(", ")", false, pi);
                if(!Lorvotor.Common.StrUtil.IsDigit(strResNum))
                    break;
                int nResNum = int.Parse(strResNum);

                    
                // The next search starts from the end of this link's href.
                index = sep;
                ThreadInfo info = _2chManager.Instance.ParseThreadUrl(strUrl);
                if (info != null)
                {
                    info.Title = StrUtil.DecodeHtml(strTitle);
                    // A post count already known on the thread is only raised, never lowered.
                    if (info.ResNum < nResNum)
                        info.ResNum = nResNum;
                    list.Add(info);
                }
            }

            return list;
        }

        /// <summary>
        /// Returns null when no cache file exists.
        /// </summary>
        public byte[] ReadThreadListCache()
        {
            if (File.Exists(FilePath))
            {
                return Util.ReadFile(FilePath);
            }
            return null;
        }

        public void StoreThreadList(byte[] data, int length)
        {
            Util.WriteFile(FilePath, data, length);
        }


        /// <summary>
        /// Builds the regular board path from Category and BoardName rather than using FilePath, so
        /// the search instance gets that same kind of path.
        /// </summary>
        public void RemoveThreadList()
        {
            string file = _2chManager.Instance.Config.LogPath + @"\" + Category + @"\" + BoardName + @"\" + _2chManager.SUBJECT_TEXT_NAME;
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        private bool ParseBoardLine(string line)
        {
            // 行の例　<LI><A HREF=http://pc.2ch.net/pcbuild/ TARGET=_blank>自作ＰＣ</A><BR>

            string p = StrUtil.GetCenterWord(line, "<A HREF=", ">", false);
            if (p == null)
            {
                p = StrUtil.GetCenterWord(line, "<A HREF=", " TARGET=_blank>", false);
            }
            if (string.IsNullOrEmpty(p))
            {
                return false;
            }

            string[] r = p.Split('/');
            if (r.Length != 5)
                return false;

            m_Host = r[2];
            m_BoardKey = r[3];

            m_BoardName = StrUtil.GetCenterWord(line, ">", "</A>", false);

            if (!(m_Host.EndsWith(".2ch.net") ||
                  m_Host.EndsWith(".bbspink.com") ||
                  m_Host.EndsWith("machi.to")
                ))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Two boards are equal when Category and BoardKey match; an argument that is not a
        /// BoardInfo makes the cast throw.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            BoardInfo rhs = (BoardInfo)obj;
            return ((rhs.Category == Category) && (rhs.BoardKey == BoardKey));
        }

        #region データ転送イベント

        /// <summary>
        /// Only the last chunk of an OK or PartialContent response is stored, writing the first yet
        /// bytes of buff; other status codes store nothing.
        /// </summary>
        internal void BoardInfo_DataArrived(_2chClient client, byte[] buff, int yet, int total, bool last, System.Net.HttpStatusCode status, ref bool cancel)
        {
            // Check a successful or unsuccessful update.
            switch (status)
            {
                case System.Net.HttpStatusCode.OK:
                case System.Net.HttpStatusCode.PartialContent: // The server returns either the complete or the partial document.
                    if (last)
                    {
                        this.StoreThreadList(buff, yet);
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Fetches the board page as MS932 and looks for a script that sets window.location.href;
        /// the host is the text between "//" and the next "/" in that address. The new host
        /// replaces Host and is passed to the menu for this BoardKey. A missing redirect, an empty
        /// body or any exception returns false.
        /// </summary>
        internal bool CheckServerMoved()
        {
            _2chClient cli = new _2chClient();
            try
            {
                _2chResponse res = cli.Get(Url, _2chManager.MS932);
                if (!string.IsNullOrEmpty(res.Body))
                {
                    // 掲示板のURLを取る
                    string url = StrUtil.GetCenterWord(res.Body, "window.location.href=\"", "\"</script>", false);
                    if (string.IsNullOrEmpty(url))
                    {
                        return false;
                    }

                    string host = StrUtil.GetCenterWord(url, @"//", @"/", false);
                    this.Host = host;
                    _2chManager.Instance.Menu.ReplaceBoardServer(this.BoardKey, host);
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }
    }
}
