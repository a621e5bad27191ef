/*
 * An abstract view hosting one docked YListView and giving subclasses focus handling, column
 * sizing, jumps, keyword search and keyboard-function scrolling. The subclass fills m_MainList and
 * supplies CompareItem, which OnSearchItem calls for each row it visits. Column widths are
 * recomputed on resize and when the config reports a change; OnFunction first offers each function
 * to the base class and handles only scrolling and jumps here.
 */
using System;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Lorvotor.Common;

namespace Y2
{
    public abstract class ListViewBase : ViewBase
    {
        public abstract bool CompareItem(YListViewItem item, string keyword);

        #region インスタンス変数
        protected YListView m_MainList = new YListView();
        protected string m_OldKeyword = "";
        #endregion

        public ListViewBase()
        {
            m_MainList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            m_MainList.Dock = DockStyle.Fill;
            // Configuration is applied before any columns exist, in which case UpdateColumnSize
            // returns without resizing.
            OnConfigChanged();

            Controls.Add(m_MainList);
            if (!Util.InDesigner)
            {
                GotFocus += new EventHandler(ListViewBase_GotFocus);
            }
        }

        // カラム幅をクライアント領域に合わせて伸縮する
        protected virtual void UpdateColumnSize()
        {
            if (m_MainList == null || m_MainList.Columns.Count == 0)
            {
                return;
            }

            // 垂直スクロールバーの幅分を差し引く
            m_MainList.BeginUpdate();
            // Every column but the last is fitted to its contents and summed; the last takes what
            // remains of this view's width less the scrollbar. A view 240 wide, a 16-pixel
            // scrollbar and a first column fitted to 60 give the last column 240 - 16 - 60 = 164.
            int vert_width = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);
            int col_width = 0;
            for (int i = 0; i < m_MainList.Columns.Count; i++)
            {
                if (i == m_MainList.Columns.Count - 1)
                {
                    // 最後のカラムは残りの幅から垂直スクロールバー分を差し引く
                    m_MainList.Columns[i].Width = this.Width - vert_width - col_width;
                }
                else
                {
                    m_MainList.FitColumn(i);
                    col_width += m_MainList.Columns[i].Width;
                }
            }
            m_MainList.EndUpdate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateColumnSize();
        }


        private void ListViewBase_GotFocus(object sender, EventArgs e)
        {
            if (Util.InDesigner)
            {
                return;
            }

            m_MainList.Focus();
            // When no row has focus yet, the first row is selected and focused so keyboard
            // navigation has a starting row.
            if (m_MainList.FocusedItem == null && m_MainList.Items.Count > 0)
            {
                m_MainList.SelectedIndex = 0;
                m_MainList.FocusedIndex = 0;
            }
        }

        // 先頭項目へジャンプ
        public override void JumpTop()
        {
            Jump(0);
        }

        // 最終項目へジャンプ
        public override void JumpEnd()
        {
            // The count check keeps an empty list from jumping to index -1.
            if (m_MainList.Items.Count > 0)
            {
                Jump(m_MainList.Items.Count - 1);
            }
        }

        // 指定項目にジャンプ
        public override void Jump(int no)
        {
            // An index at or past the end is ignored; on an empty list Jump(0) does nothing.
            if (m_MainList.Items.Count > no)
            {
                m_MainList.SelectedIndex = no;
                m_MainList.EnsureVisible(no);
            }
        }

        public override void OnSearchItem(string keyword, bool bIncremental, bool bTop, bool bAsc)
        {
            keyword = StrUtil.ToCompareText(keyword);
            // The keyword is compared with the previous one before being stored, so a repeated
            // search can continue past the current match.
            bool bOldKeywordEqual = (m_OldKeyword == keyword);
            m_OldKeyword = keyword;
            if (String.IsNullOrEmpty(keyword) || m_MainList.Items.Count == 0)
            {
                return;
            }

            // bTop forces row 0; incremental search starts at the current selection so it can
            // still match as letters are typed; otherwise no selection starts at the first or last
            // row by direction, and a repeated keyword moves one row on. Selected row 5, same
            // keyword, bAsc starts at 6; a new keyword starts at 5.
            int selindex = m_MainList.SelectedIndex;
            if (bTop)
            {
                selindex = 0;
            }
            else if (!bIncremental)
            {
                if (selindex < 0)
                {
                    selindex = (bAsc ? 0 : (m_MainList.Items.Count - 1));
                }
                else if (bOldKeywordEqual)
                {
                    selindex += bAsc ? 1 : -1;
                }
            }
            if (selindex >= m_MainList.Items.Count)
            {
                return;
            }

            int i = selindex;
            // The scan moves one row at a time in the chosen direction and stops at either end
            // without wrapping.
            while (i < m_MainList.Items.Count && i >= 0)
            {

                if (CompareItem(m_MainList.Items[i], keyword))
                {
                    m_MainList.SelectedIndex = i;

                    // An incremental match becomes the top row; other searches only scroll as far
                    // as needed to show it.
                    if (bIncremental)
                    {
                        m_MainList.TopIndex = i;
                    }
                    else
                    {
                        m_MainList.EnsureVisible(i);
                    }

                    return;
                }

                i += bAsc ? 1 : -1;
            }

        }

        public override void OnConfigChanged()
        {
            _2chConfig cnf = _2chManager.Instance.Config;
            if (cnf.SetConfigToObject(m_MainList))
            {
                UpdateColumnSize();
            }
        }
        internal override bool OnFunction(_2chFunction func)
        {
            if (base.OnFunction(func))
            {
                return true;
            }

            switch (func)
            {

                case _2chFunction.Up:
                    m_MainList.Scroll(-1, true, true);
                    return true;
                case _2chFunction.Down:
                    m_MainList.Scroll(1, true, true);
                    return true;
                case _2chFunction.Left:
                    // Left and Right scroll horizontally when a horizontal scrollbar is shown,
                    // otherwise page by DisplayLines - 1 rows, 9 rows for a 10-line display.
                    if (m_MainList.HScrollBarVisible)
                    {
                        m_MainList.ScrollHorizontal(false);
                    }
                    else
                    {
                        m_MainList.Scroll(-m_MainList.DisplayLines + 1, true, false);
                    }
                    return true;
                case _2chFunction.Right:
                    if (m_MainList.HScrollBarVisible)
                    {
                        m_MainList.ScrollHorizontal(true);
                    }
                    else
                    {
                        m_MainList.Scroll(m_MainList.DisplayLines - 1, true, false);
                    }
                    return true;
                case _2chFunction.PageUp:
                    // Page up and page down move DisplayLines - 1 lines, keeping one line of the
                    // last page in view. ResPrev and ResNext use the same amounts.
                    m_MainList.Scroll(-(m_MainList.DisplayLines - 1), true, false);
                    return true;
                case _2chFunction.PageDown:
                    m_MainList.Scroll(m_MainList.DisplayLines - 1, true, false);
                    return true;
                case _2chFunction.ResPrev:
                    m_MainList.Scroll(-(m_MainList.DisplayLines - 1), true, false);
                    return true;
                case _2chFunction.ResNext:
                    m_MainList.Scroll(m_MainList.DisplayLines - 1, true, false);
                    return true;
                case _2chFunction.JumpPrev100:
                    // The 100-row jump functions go to the first and last rows of the list.
                    JumpTop();
                    return true;
                case _2chFunction.JumpNext100:
                    JumpEnd();
                    return true;
            }

            return false;
        }

    }
}
