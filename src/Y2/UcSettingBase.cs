/*
 * A base for setting pages that lays out labels and controls as rows, pairing a label and a
 * non-label control when the digits in their Names form the same number, starting at 1. On each
 * resize it picks a font that lets the widest label fit half the screen width, derives the row
 * height from a text box in that font, and stacks the rows with alternating backgrounds.
 */
using System;
using System.Windows.Forms;
using Lorvotor.Common;
using Lorvotor.Windows;
using System.Text;
using System.Drawing;
using belnoro.Windows.Uc;

namespace Y2
{
    public class UcSettingBase : UserControl
    {
        protected int m_ItemHeight = 15;

        public virtual void ConfigToForm(Lorvotor._2ch._2chConfig config)
        {
        }

        public virtual void FormToConfig(Lorvotor._2ch._2chConfig config)
        {
        }

        #region Constructor
        public UcSettingBase()
        {
            InitSetting();
        }
        #endregion

        /// <summary>
        /// Also runs from the base constructor, before a derived page adds its controls. At that
        /// point SelectFont finds no labels and keeps the current font, so the label-based size
        /// takes effect only from OnResize. The row height is a temporary text box's height plus 2.
        /// </summary>
        protected void InitSetting()
        {
            using (Graphics g = CreateGraphics())
            {
                Font = SelectFont();
                TextBox ctl = new TextBox();
                ctl.Text = "あいうえお";
                ctl.Font = Font;
                m_ItemHeight = ctl.Height + 2;
                ctl.Dispose();
                AutoScroll = true;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (Util.InDesigner)
            {
                return;
            }
            InitSetting();
            int vsWidth = Win32.GetSystemMetrics(Win32.SM_CXVSCROLL);

            this.SuspendLayout();
            int no = 1;
            int y = 0;
            // The loop stops at the first number that lacks a label or a control, so a gap in the
            // numbering drops every later row.
            for (; ; )
            {
                Label label = SearchLabel(no);
                if (label == null) break;
                Control control = SearchControl(no);
                if (control == null) break;
                int num = 1;

                // Font selectors take three row heights, key binders take two, and other controls
                // take one.
                if (control is belnoro.Windows.Uc.FontSelectCtl)
                {
                    num = 3;
                }
                else if (control is belnoro.Windows.Uc.KeyBindCtl)
                {
                    num = 2;
                }

                label.Location = new Point(0, y);
                // The label spans the width minus the vertical scrollbar and serves as the row
                // background. At width 240, a 16-pixel scrollbar and row height 24, the label is
                // 224 by 24, and its control sits at x 113, 110 wide and 22 high.
                label.Size = new Size(Width - vsWidth, m_ItemHeight * num);
                // Sent to the back so the control it overlaps stays in front.
                label.SendToBack();

                control.Location = new Point(label.Width / 2 + 1, y + 1);
                control.Size = new Size(label.Width / 2 - 2, m_ItemHeight * num - 2);

                y += m_ItemHeight * num;
                label.Font = Font;
                control.Font = Font;
                if (no % 2 == 1)
                {
                    label.BackColor = Color.White;
                }
                else
                {
                    label.BackColor = Color.FromArgb(0xe0e0e0);
                }

                ++no;
            }
            this.ResumeLayout();
        }

        /// <summary>
        /// The starting size is the shorter screen side in inches, rounded up, times 3, plus 1. It
        /// then drops one point at a time until the widest label fits half the screen width minus
        /// 4. A 240 by 320 screen at 96 dpi starts at 10 and must fit within 116 pixels. With no
        /// label of non-zero width, the current font is returned.
        /// </summary>
        protected Font SelectFont()
        {
            using (Graphics g = CreateGraphics())
            {
                Rectangle rect = Screen.PrimaryScreen.Bounds;
                float w = (rect.Width > rect.Height) ? rect.Height : rect.Width;
                float dpi = (rect.Width > rect.Height) ? g.DpiY : g.DpiX;

                int width = Screen.PrimaryScreen.Bounds.Width / 2 - 4;
                TextMeasure textMeasure = TextMeasure.GetMeasure(Font);

                string text = "";
                int maxWidth = 0;
                for (int i = 1; ; ++i)
                {
                    Label label = SearchLabel(i);
                    if (label == null)
                    {
                        break;
                    }
                    int len = textMeasure.MeasureString(label.Text);
                    // Using >= means the later label wins a tie.
                    if (len >= maxWidth)
                    {
                        maxWidth = len;
                        text = label.Text;
                    }

                }
                if (maxWidth == 0)
                {
                    return Font;
                }
                int size = (int)Math.Ceiling((w / dpi)) * 3 + 1;
                for (; ; )
                {
                    Font font = new Font(Font.Name, size, FontStyle.Regular);
                    textMeasure = TextMeasure.GetMeasure(font);

                    int width2 = textMeasure.MeasureString(text);
                    if (width2 <= width)
                    {
                        break;
                    }
                    size--;
                }
                return new Font(Font.Name, size, FontStyle.Regular);
            }
        }

        Label SearchLabel(int no)
        {
            foreach (Control control in Controls)
            {
                if (control is Label)
                {
                    int n = GetEndNo(control.Name);
                    if (no == n)
                    {
                        return (Label)control;
                    }
                }
            }
            return null;
        }

        Control SearchControl(int no)
        {
            foreach (Control control in Controls)
            {
                if (!(control is Label))
                {
                    int n = GetEndNo(control.Name);
                    if (no == n)
                    {
                        return control;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every digit in the name in order, not only the trailing ones. "label12" gives
        /// 12, "a1b2" gives 12, and a name without digits gives 0, which never matches a row.
        /// </summary>
        private int GetEndNo(string p)
        {
            StringBuilder b = new StringBuilder();
            for (int i = p.Length - 1; i >= 0; --i)
            {
                if (Char.IsDigit(p[i]))
                {
                    b.Insert(0, p[i].ToString());
                }
            }
            if (b.Length == 0)
            {
                return 0;
            }
            return int.Parse(b.ToString());
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Name = "UcSettingBase";
            this.ResumeLayout(false);
        }
    }


}
