/*
 * Keeps the board menu as an ordered list of category names and, for each category, the boards
 * listed under it, parsed from the HTML menu page. Update fetches the page, Load reads it from
 * bbsmenu.html under the configured log path, and Save writes it there in MS932; Initialize calls
 * Load only when that file exists. Parse rebuilds both collections from scratch, walking the text
 * line by line. ReplaceBoardServer edits the host of one board's URL in the saved file without
 * reparsing it.
 */
using System;
using System.Collections.Generic;

namespace Lorvotor._2ch
{
    public class BbsMenu
    {
        /// <summary>
        /// Stays at tick 0 until Load or Update sets it. Load uses the file's write time and Update
        /// the HTTP header.
        /// </summary>
        private DateTime m_LastModified = new DateTime(0);
        public DateTime LastModified
        {
            get { return m_LastModified; }
            set
            {
                m_LastModified = value;
            }
        }


        public List<string> Categories
        {
            get { return m_Categories; }
        }
        private List<string> m_Categories = new List<string>();
        private Dictionary<string, List<BoardInfo>> m_BoardTable = new Dictionary<string, List<BoardInfo>>();
        //----
        public BbsMenu()
        {
        }

        public void Initialize()
        {
            string path = _2chManager.Instance.Config.LogPath+"\\bbsmenu.html";

            if (System.IO.File.Exists(path))
            {
                Load();
            }
        }
        //----
        public List<BoardInfo> GetBoards(string category)
        {
            // Unlike GetBoardInfo, an unknown category throws KeyNotFoundException from the
            // dictionary indexer.
            return m_BoardTable[category];
        }

        //----
        public BoardInfo GetBoardInfo(string category, string board)
        {
            // The first board whose name or key equals board wins. An unknown category or board
            // returns null.
            List<BoardInfo> list;
            if (!m_BoardTable.TryGetValue(category, out list))
                return null;
            foreach (BoardInfo info in list)
            {
                if (info.BoardName == board || info.BoardKey == board)
                    return info;
            }
            return null;
        }

        //----
        public void Update()
        {
            _2chClient client = _2chManager.Instance.Client;
            _2chResponse res = client.Get("http://menu.2ch.net/bbsmenu.html");
            this.LastModified = res.Response.LastModified;
            Parse(res.Body);
            Save(res.Body,this.LastModified);
        }

        public void Load()
        {
            string path = _2chManager.Instance.Config.LogPath+"\\bbsmenu.html";
            string text = Common.Util.ReadTextFile(path, _2chManager.MS932);
            this.LastModified = System.IO.File.GetLastWriteTime(path);
            Parse(text);
        }
        public void Save(string body,DateTime lastModified)
        {
            string path = _2chManager.Instance.Config.LogPath + "\\bbsmenu.html";
            Common.Util.WriteTextFile(path, _2chManager.MS932, body);
        }
        //----
        public const string BBSMENU_CATEGORY_PREFIX = "<BR><BR><B>";
        public const string BBSMENU_CATEGORY_SUFFIX = "</B>";
        public const string BBSMENU_BOARD_PREFIX = "<A HREF=";

        private void Parse(string s)
        {
            m_BoardTable.Clear();
            m_Categories.Clear();
            string category = "";

            int index = s.IndexOf(BBSMENU_CATEGORY_PREFIX);
            do
            {
                if (Common.StrUtil.Substring(s, index, BBSMENU_CATEGORY_PREFIX.Length) == BBSMENU_CATEGORY_PREFIX)
                {
                    // The category name is the text between the prefix and the first "</B>" after
                    // it, so "<BR><BR><B>News</B>" gives "News".
                    int a = index + BBSMENU_CATEGORY_PREFIX.Length;
                    int b = s.IndexOf(BBSMENU_CATEGORY_SUFFIX, index);
                    category = s.Substring(a, b - a);
                }
                else if (Common.StrUtil.Substring(s, index, BBSMENU_BOARD_PREFIX.Length) == BBSMENU_BOARD_PREFIX)
                {
                    // A board line runs from the prefix up to the newline and is handed to
                    // BoardInfo. If its constructor throws, the line is skipped. A category is
                    // registered only with its first board, so a category with no boards never
                    // appears in Categories.
                    int e = s.IndexOf('\n', index);
                    string line = Common.StrUtil.Substring(s, index, e - index);
                    try
                    {
                        BoardInfo info = new BoardInfo(category, line);
                        if (!m_BoardTable.ContainsKey(category))
                            m_BoardTable.Add(category, new List<BoardInfo>());
                        List<BoardInfo> boards = m_BoardTable[category];

                        boards.Add(info);

                        if (!m_Categories.Contains(category))
                            m_Categories.Add(category);
                    }
                    catch { }
                }
                // Both prefix checks are made only at the start of each following line.
                index = s.IndexOf('\n', index);
                if (index < 0) break;
                index++;
            } while (s.Length > index);
        }

        internal void ReplaceBoardServer(string board_key, string host)
        {
            string path = _2chManager.Instance.Config.LogPath + "\\bbsmenu.html";
            string s = Common.Util.ReadTextFile(path, _2chManager.MS932);

            string find_text = "/" + board_key + "/";
            int index = s.IndexOf(find_text);
            if (index < 0)
                return;
            int idx1 = s.LastIndexOf('/', index - 1);
            if (idx1 < 0)
                return;
            string body = s.Substring(0, idx1 + 1)+host+s.Substring(index);
            Save(body, this.LastModified);
        }
    }
}
