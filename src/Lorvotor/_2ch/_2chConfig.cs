/*
 * Holds settings for paths, display colours and fonts, thread-list options and login fields. XML
 * serialization writes the public properties. Fields marked NonSerialized and properties marked
 * XmlIgnore hold runtime-only state, so fonts are stored as FontName, FontSize and FontBold and
 * rebuilt when read. Many setters raise the Updated flag, which callers read and clear through the
 * Updated property. SetConfigToObject copies the display values onto any object that has
 * properties of the same names and reports whether anything changed.
 */
using System;
using System.Drawing;
using Lorvotor.Common;

namespace Lorvotor._2ch
{
    [Serializable()]
    public class _2chConfig : ICloneable
    {
        /// <summary>
        /// Runtime-only state: excluded from binary serialization here, and from XML through the
        /// XmlIgnore properties that expose it.
        /// </summary>
        [NonSerialized]
        private bool m_Updated;
        [NonSerialized]
        private string m_RootPath;
        [NonSerialized]
        private Font m_Font;
        [NonSerialized]
        private Font m_MessageFont;

        /// <summary>
        /// Defaults that apply whenever the constructor runs, such as when XmlSerializer builds an
        /// instance from XML that lacks an element; the constructor replaces the m_FontName
        /// default.
        /// </summary>
        private string m_LogPath;
        private int m_HistoryMax = 10;
        private bool m_FullScreenWithoutMenu;
        private string m_SearchWord = "S22HT";
        private bool m_OfflineMode;
        private int m_Margine = 1;
        private bool m_GridLines;
        private string m_FontName = "メイリオ";
        private int m_FontSize = 7;
        private bool m_FontBold;
        private Color m_ForeColor = Color.FromArgb(8, 8, 8);
        private Color m_BackColor = Color.White;
        private Color m_OddColor = Color.FromArgb(220, 235, 255);
        private Color m_SelectedBackColor = Color.FromArgb(115, 190, 255);
        private Color m_SelectedForeColor = Color.Black;
        private Color m_LinkColor = Color.Blue;
        private Color m_HeaderColor = Color.Green;
        private bool m_UseGzip = true;
        private bool m_MessageAutoFit = true;
        private int m_MessageFontSize = 6;
        /// <summary>
        /// One show flag per thread-list entry, five by default; Clone shares this same array with
        /// the copy.
        /// </summary>
        private bool[] m_ThreadListShowFlags = { true, true, true, false, false };
        private int m_ThreadListSortKey = 0;
        private bool m_LongResPaging = false;
        private bool m_MaruUse = false;
        private string m_MaruId = "";
        private string m_MaruPass = "";

        public _2chConfig()
        {
            // Replaces the field initializer with the platform's generic sans-serif family name,
            // so every new instance starts with that font.
            m_FontName = FontFamily.GenericSansSerif.Name;
        }

        #region Properties

        /// <summary>
        /// Not saved; changing setters raise it, and callers are left to clear it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public bool Updated
        {
            get { return m_Updated; }
            set { m_Updated = value; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public string RootPath
        {
            get { return m_RootPath; }
            set { m_RootPath = value; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public Font Font
        {
            get
            {
                // Rebuilds the cached font when there is none or it no longer matches the stored
                // name, size or bold flag. The last test is true when the absence of the bold bit
                // equals m_FontBold, which means the font's boldness disagrees: a regular font
                // with m_FontBold true gives true == true and forces a rebuild.
                if (m_Font == null ||
                    m_Font.Name.Equals(m_FontName) == false ||
                    m_Font.Size != m_FontSize ||
                    (m_Font.Style & FontStyle.Bold) == 0 == m_FontBold)
                {
                    FontStyle style = FontStyle.Regular;
                    if (m_FontBold)
                    {
                        style |= FontStyle.Bold;
                    }

                    // The properties return the same fields, so the new font has exactly the
                    // stored name and whole-number size.
                    m_Font = new Font(this.FontName, FontSize, style);
                }

                return m_Font;
            }
            set
            {
                if (value == null)
                {
                    return;
                }

                // An equal font changes nothing and leaves Updated untouched.
                if (m_Font != null && m_Font.Equals(value))
                {
                    return;
                }

                this.m_FontName = value.Name;
                // The size is truncated, so 7.5 is stored as 7. The getter then compares against
                // 7, so the next read replaces this font with a size-7 one.
                this.m_FontSize = (int)value.Size;
                this.m_FontBold = (value.Style & FontStyle.Bold) != 0;
                this.m_Updated = true;
                m_Font = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public Font MessageFont
        {
            get
            {
                // Shares the main font's family but keeps its own size and is always regular; it
                // is rebuilt whenever either value drifts. It has no setter, so changes go through
                // FontName and MessageFontSize.
                if (m_MessageFont == null ||
                    m_MessageFont.Name.Equals(FontName) == false ||
                    m_MessageFont.Size != m_MessageFontSize)
                {
                    m_MessageFont = new Font(FontName, m_MessageFontSize, FontStyle.Regular);
                }

                return m_MessageFont;
            }
        }

        public string LogPath
        {
            get
            {
                // A null or empty path falls back to RootPath plus \log, so C:\app gives
                // C:\app\log; with RootPath still null the result is just \log. Storing the
                // fallback marks the settings as changed.
                if (String.IsNullOrEmpty(m_LogPath))
                {
                    m_LogPath = this.m_RootPath + @"\log";
                    this.m_Updated = true;
                }

                return m_LogPath;
            }
            set
            {
                m_LogPath = value;
                this.m_Updated = true;
            }
        }

        public int HistoryMax
        {
            get { return m_HistoryMax; }
            set { m_HistoryMax = value; }
        }

        public bool FullScreenWithoutMenu
        {
            get { return m_FullScreenWithoutMenu; }
            set { m_FullScreenWithoutMenu = value; }
        }

        public string SearchWord
        {
            get { return m_SearchWord; }
            set { m_SearchWord = value; }
        }

        public bool OfflineMode
        {
            get { return m_OfflineMode; }
            set
            {
                m_OfflineMode = value;
                this.m_Updated = true;
            }
        }

        public int Margine
        {
            get { return m_Margine; }
            set
            {
                m_Margine = value;
                // A margin of zero turns grid lines off through the GridLines property.
                if (m_Margine == 0)
                {
                    this.GridLines = false;
                }
                this.m_Updated = true;
            }
        }

        public string FontName
        {
            get { return m_FontName; }
            set
            {
                // Assigning the current value returns early, so Updated is raised only by a real
                // change; FontSize and FontBold follow the same rule.
                if (m_FontName == value)
                {
                    return;
                }
                this.m_FontName = value;
                this.m_Updated = true;
            }
        }

        public int FontSize
        {
            get { return m_FontSize; }
            set
            {
                if (m_FontSize == value)
                {
                    return;
                }
                this.m_FontSize = value;
                this.m_Updated = true;
            }
        }

        public bool FontBold
        {
            get { return m_FontBold; }
            set
            {
                if (m_FontBold == value)
                {
                    return;
                }
                this.m_FontBold = value;
                this.m_Updated = true;
            }
        }

        public bool GridLines
        {
            get { return m_GridLines; }
            set
            {
                // Does not raise Updated itself; a change made by way of Margine is flagged by
                // that setter.
                if (m_GridLines == value)
                {
                    return;
                }
                this.m_GridLines = value;
            }
        }

        /// <summary>
        /// The fields are stored as Color but exposed as YColor, so a conversion between the two
        /// types runs on every get and set of these colour properties.
        /// </summary>
        public YColor ForeColor
        {
            get { return m_ForeColor; }
            set { m_ForeColor = value; }
        }

        public YColor BackColor
        {
            get { return m_BackColor; }
            set { m_BackColor = value; }
        }

        public YColor OddColor
        {
            get { return m_OddColor; }
            set { m_OddColor = value; }
        }

        public YColor SelectedBackColor
        {
            get { return m_SelectedBackColor; }
            set { m_SelectedBackColor = value; }
        }

        public YColor SelectedForeColor
        {
            get { return m_SelectedForeColor; }
            set { m_SelectedForeColor = value; }
        }

        public YColor LinkColor
        {
            get { return m_LinkColor; }
            set { m_LinkColor = value; }
        }

        public YColor HeaderColor
        {
            get { return m_HeaderColor; }
            set { m_HeaderColor = value; }
        }

        public bool UseGzip
        {
            get { return m_UseGzip; }
            set { m_UseGzip = value; }
        }

        public bool MessageAutoFit
        {
            get { return m_MessageAutoFit; }
            set { m_MessageAutoFit = value; }
        }

        public int MessageFontSize
        {
            get { return m_MessageFontSize; }
            set { m_MessageFontSize = value; }
        }

        public bool[] ThreadListShowFlags
        {
            get { return m_ThreadListShowFlags; }
            set { m_ThreadListShowFlags = value; }
        }

        public int ThreadListSortKey
        {
            get { return m_ThreadListSortKey; }
            set { m_ThreadListSortKey = value; }
        }

        public bool LongResPaging
        {
            get { return m_LongResPaging; }
            set { m_LongResPaging = value; }
        }

        public bool MaruUse
        {
            get { return m_MaruUse; }
            set { m_MaruUse = value; }
        }

        public string MaruId
        {
            get { return m_MaruId; }
            set { m_MaruId = value; }
        }

        public string MaruPass
        {
            get { return m_MaruPass; }
            set { m_MaruPass = value; }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// MemberwiseClone copies fields shallowly. The ThreadListShowFlags array and the cached
        /// Font objects are shared with the copy, so editing the array through one instance changes
        /// both.
        /// </summary>
        public Object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// このクラスが持つプロパティのうち、指定されたオブジェクトを参照し
        /// プロパティを設定する。
        /// </summary>
        public bool SetConfigToObject(object o)
        {
            // Each property is tried on its own through |=, so an unchanged or missing property
            // does not stop the rest. The result is true when at least one was written. The Font
            // getter builds its font before that value is compared.
            bool ret = false;
            ret |= SetPropertyToObject("Font", o);
            ret |= SetPropertyToObject("Margine", o);
            ret |= SetPropertyToObject("GridLines", o);
            ret |= SetPropertyToObject("ForeColor", o);
            ret |= SetPropertyToObject("BackColor", o);
            ret |= SetPropertyToObject("OddColor", o);
            ret |= SetPropertyToObject("SelectedBackColor", o);
            ret |= SetPropertyToObject("SelectedForeColor", o);
            return ret;
        }

        private bool SetPropertyToObject(string p, object o)
        {
            // Objects without the named property are skipped and count as unchanged.
            if (!Util.HasProperty(o, p))
            {
                return false;
            }
            object o1 = Util.GetObjectProperty(o, p);
            object o2 = Util.GetObjectProperty(this, p);

            // Both values are null, so there is nothing to copy.
            if (o1 == o2 && o1 == null)
            {
                return false;
            }

            // Exactly one value is null; calling Equals on a null receiver would throw, so the
            // value is copied at once.
            if (o1 == null || o2 == null)
            {
                Util.SetObjectProperty(o, p, o2);
                return true;
            }

            // Uses the values' own Equals, so equal colours or equal fonts leave the target
            // untouched and report false.
            if (o1.Equals(o2))
            {
                return false;
            }

            Util.SetObjectProperty(o, p, o2);
            return true;
        }
        #endregion
    }
}
