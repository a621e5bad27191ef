/*
 * A fill-docked control that stacks two panels over one area above a bottom strip of two
 * half-width buttons. Each button click shows one panel and hides the other, and OnResize
 * recomputes every position from the current size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lorvotor.Common;

namespace Lorvotor.Windows
{
    [DesignTimeVisible(true)]

    public class SettingPanel : Control
    {
        YButton m_Button1 = new YButton();
        YButton m_Button2 = new YButton();
        Panel m_Panel1 = new Panel();
        Panel m_Panel2 = new Panel();

        public SettingPanel()
        {
            Dock = DockStyle.Fill;
            Controls.Add(m_Panel1);
            Controls.Add(m_Panel2);
            Controls.Add(m_Button1);
            Controls.Add(m_Button2);

            // Only the first panel gets a color, and both panels stay visible until a button is
            // clicked.
            m_Panel1.BackColor = Color.Blue;
            
            m_Button1.Click += new EventHandler(m_Button1_Click);
            m_Button2.Click += new EventHandler(m_Button2_Click);
        }

        void m_Button2_Click(object sender, EventArgs e)
        {
            m_Panel1.Visible = false;
            m_Panel2.Visible = true;
        }

        void m_Button1_Click(object sender, EventArgs e)
        {
            m_Panel1.Visible = true;
            m_Panel2.Visible = false;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            m_Panel1.Location = new Point(0, 0);
            // The strip height is the first button's own height, which is read here but never set,
            // so YButton keeps whatever height it already has.
            m_Panel1.Size = new Size(Width, Height - m_Button1.Height);
            m_Panel2.Location = new Point(0, 0);
            m_Panel2.Size = new Size(Width, Height - m_Button1.Height);


            m_Button1.Text = "button1";
            m_Button1.Location = new Point(0, Height-m_Button1.Height);
            m_Button1.Size = new Size(Width/2, m_Button1.Height);
            m_Button2.Text = "button2";
            // The width is split by integer division: at a width of 241 each button is 120 wide
            // and the second starts at 120, so the last pixel column is left uncovered.
            m_Button2.Location = new Point(Width/2, Height-m_Button1.Height);
            m_Button2.Size = new Size(Width/2, m_Button1.Height);
        }
    }
}
