using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using System.Drawing;
using Lorvotor.Common;
using Lorvotor.Windows;

namespace belnoro.Windows.Uc
{
    public class ColorSelectForm : Form
    {

        bool m_Initialized;
        bool m_Updating;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItemOk;
        private System.Windows.Forms.MenuItem menuItemCancel;
        private System.Windows.Forms.Panel panelColor;
        private Lorvotor.Windows.YNumericBox numericUpDownRed;
        private System.Windows.Forms.Label labelRed;
        private Lorvotor.Windows.YNumericBox numericUpDownGreen;
        private System.Windows.Forms.Label labelGreen;
        private Lorvotor.Windows.YNumericBox numericUpDownBlue;
        private System.Windows.Forms.Label labelBlue;
        private System.Windows.Forms.ComboBox comboBoxColorName;

        public Color Color
        {
            get
            {
                return panelColor.BackColor;
            }
            set
            {
                panelColor.BackColor = value;
                ColorToControl();
            }
        }

        IntPtr m_DefaultIme = IntPtr.Zero;

        Dictionary<Color, string> m_NamedColors = new Dictionary<Color, string>();
        List<YButton> m_ColorButtons = new List<YButton>();
        Size m_PreviousSize = new Size(0, 0);

        #region 初期化処理

        public ColorSelectForm()
        {
            InitializeComponent();
            m_Initialized = true;

            comboBoxColorName.Items.Add("");

            foreach (PropertyInfo p in typeof(Color).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                if (p.PropertyType == typeof(Color))
                {
                    comboBoxColorName.Items.Add(p.Name);
                    // Keyed by value alone, so a colour made from R, G and B finds its name.
                    Color c = Color.FromArgb(((Color)p.GetValue(null, null)).ToArgb());
                    if (!m_NamedColors.ContainsKey(c))
                    {
                        m_NamedColors.Add(c, p.Name);
                    }
                }
            }
            ColorToControl();

            comboBoxColorName.SelectedIndexChanged += comboBoxColorName_SelectedIndexChanged;

            numericUpDownRed.ValueChanged += numericUpDown_ValueChanged;
            numericUpDownGreen.ValueChanged += numericUpDown_ValueChanged;
            numericUpDownBlue.ValueChanged += numericUpDown_ValueChanged;
        }

        private void ColorToControl()
        {
            m_Updating = true;

            Color c = panelColor.BackColor;

            numericUpDownRed.Value = c.R;
            numericUpDownGreen.Value = c.G;
            numericUpDownBlue.Value = c.B;

            SetColorToName(c);

            m_Updating = false;
        }

        private void SetColorToName(Color c)
        {
            c = Color.FromArgb(c.ToArgb());
            if (m_NamedColors.ContainsKey(c))
            {
                comboBoxColorName.SelectedItem = m_NamedColors[c];
            }
            else
            {
                comboBoxColorName.SelectedIndex = 0;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            m_DefaultIme = ImeManager.ImmAssociateContext(this.Handle, IntPtr.Zero);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            ImeManager.ImmAssociateContext(this.Handle, m_DefaultIme);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (!m_Initialized)
            {
                return;
            }

            if (!this.Visible)
            {
                return;
            }

            if (!this.ClientSize.Equals(m_PreviousSize))
            {
                // サイズが変わった場合だけリサイズ処理をする。
                this.SuspendLayout();

                comboBoxColorName.Width = this.Width;

                ReleaseColorButtons();
                LayoutColorButtons();

                this.ResumeLayout();

                m_PreviousSize = this.ClientSize;
            }
        }

        private void LayoutColorButtons()
        {
            Rectangle r = this.ClientRectangle;
            r.Y = comboBoxColorName.Bottom;
            r.Height -= comboBoxColorName.Bottom;

            const int COL = 8;
            int row = r.Height / (r.Width / COL);
            Size bsize = new Size(this.Width / COL, this.Width / COL);

            Size bsize2 = new Size(bsize.Width / 2, bsize.Height / 2);
            int sx = bsize.Width / 4;
            int sy = r.Top + bsize.Height / 4;
            for (int col = 0; col < COL; col++)
            {
                for (int row2 = 0; row2 < row; row2++)
                {
                    YButton b = new YButton();
                    b.Size = bsize2;
                    this.Controls.Add(b);
                    m_ColorButtons.Add(b);

                    b.Location = new Point(sx + col * r.Width / COL, sy + row2 * r.Height / row);
                    b.Click += colorButton_Click;
                    b.TabIndex = comboBoxColorName.TabIndex + row2 * COL + col;

                    int red = 0;
                    int blue = 0;
                    int green = 0;

                    if (row2 == row - 1)
                    {
                        // 黒から白へ
                        green = red = blue = col * 255 / (COL - 1);
                    }
                    else
                    {
                        // 6原色
                        switch (col)
                        {
                            case 0:
                                red = 0xFF;
                                green = 0x00;
                                blue = 0x00;
                                break;
                            case 1:
                                red = 0x00;
                                green = 0xFF;
                                blue = 0x00;
                                break;
                            case 2:
                                red = 0x00;
                                green = 0x00;
                                blue = 0xFF;
                                break;
                            case 3:
                                red = 0xFF;
                                green = 0xFF;
                                blue = 0x00;
                                break;
                            case 4:
                                red = 0xFF;
                                green = 0x00;
                                blue = 0xFF;
                                break;
                            case 5:
                                red = 0x00;
                                green = 0xFF;
                                blue = 0xFF;
                                break;
                            case 6:
                                red = 0xFF;
                                green = 0x80;
                                blue = 0x00;
                                break;
                            case 7:
                                red = 0xFF;
                                green = 0x00;
                                blue = 0x80;
                                break;
                            case 8:
                                red = 0x80;
                                green = 0xFF;
                                blue = 0x00;
                                break;
                            case 9:
                                red = 0x00;
                                green = 0xFF;
                                blue = 0x80;
                                break;
                            case 10:
                                red = 0x80;
                                green = 0x00;
                                blue = 0xFF;
                                break;
                            case 11:
                                red = 0x00;
                                green = 0x80;
                                blue = 0xFF;
                                break;
                        }

                        switch (row2)
                        {
                            case 0:
                                // 原色
                                break;
                            case 1:
                                red += (0xFF - red) * 3 / 4;
                                green += (0xFF - green) * 3 / 4;
                                blue += (0xFF - blue) * 3 / 4;
                                break;
                            case 2:
                                red += (0xFF - red) / 2;
                                green += (0xFF - green) / 2;
                                blue += (0xFF - blue) / 2;
                                break;
                            case 3:
                                red = red * 3 / 4;
                                green = green * 3 / 4;
                                blue = blue * 3 / 4;
                                break;
                            case 4:
                                red = red / 2;
                                green = green / 2;
                                blue = blue / 2;
                                break;
                            case 5:
                                red = red / 4;
                                green = green / 4;
                                blue = blue / 4;
                                break;
                            case 6:
                                red += (0xFF - red) / 4;
                                green += (0xFF - green) / 4;
                                blue += (0xFF - blue) / 4;
                                break;
                        }
                    }
                    b.BackColor = Color.FromArgb(red, green, blue);
                }
            }
        }

        private void colorButton_Click(object sender, EventArgs e)
        {
            YButton clicked = (YButton)sender;
            this.Color = clicked.BackColor;
        }

        private void ReleaseColorButtons()
        {
            foreach (YButton b in m_ColorButtons)
            {
                b.Click -= colorButton_Click;
                if (this.Controls.Contains(b))
                {
                    this.Controls.Remove(b);
                }
                b.Dispose();
            }
            m_ColorButtons.Clear();
        }
        #endregion

        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (m_Updating)
            {
                return;
            }
            Color newColor = Color.FromArgb(
                (int)numericUpDownRed.Value,
                (int)numericUpDownGreen.Value,
                (int)numericUpDownBlue.Value
            );

            m_Updating = true;
            panelColor.BackColor = newColor;
            SetColorToName(newColor);
            m_Updating = false;
        }

        private void comboBoxColorName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Updating)
            {
                return;
            }
            PropertyInfo p = typeof(Color).GetProperty((string)comboBoxColorName.SelectedItem, BindingFlags.Static | BindingFlags.Public);
            if (p == null)
            {
                return;
            }
            Color newColor = (Color)p.GetValue(null, null);

            m_Updating = true;
            numericUpDownRed.Value = newColor.R;
            numericUpDownGreen.Value = newColor.G;
            numericUpDownBlue.Value = newColor.B;

            panelColor.BackColor = newColor;
            m_Updating = false;
        }

        private void menuItemOk_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemOk = new System.Windows.Forms.MenuItem();
            this.menuItemCancel = new System.Windows.Forms.MenuItem();
            this.panelColor = new System.Windows.Forms.Panel();
            this.labelRed = new System.Windows.Forms.Label();
            this.labelGreen = new System.Windows.Forms.Label();
            this.labelBlue = new System.Windows.Forms.Label();
            this.comboBoxColorName = new System.Windows.Forms.ComboBox();
            this.numericUpDownBlue = new Lorvotor.Windows.YNumericBox();
            this.numericUpDownGreen = new Lorvotor.Windows.YNumericBox();
            this.numericUpDownRed = new Lorvotor.Windows.YNumericBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemOk);
            this.mainMenu1.MenuItems.Add(this.menuItemCancel);
            // 
            // menuItemOk
            // 
            this.menuItemOk.Text = "OK";
            this.menuItemOk.Click += new System.EventHandler(this.menuItemOk_Click);
            // 
            // menuItemCancel
            // 
            this.menuItemCancel.Text = "キャンセル";
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
            // 
            // panelColor
            // 
            this.panelColor.BackColor = System.Drawing.Color.Red;
            this.panelColor.Location = new System.Drawing.Point(4, 4);
            this.panelColor.Name = "panelColor";
            this.panelColor.Size = new System.Drawing.Size(68, 65);
            // 
            // labelRed
            // 
            this.labelRed.Font = new System.Drawing.Font("Segoe Condensed", 6F, System.Drawing.FontStyle.Regular);
            this.labelRed.Location = new System.Drawing.Point(100, 4);
            this.labelRed.Name = "labelRed";
            this.labelRed.Size = new System.Drawing.Size(42, 18);
            this.labelRed.Text = "R";
            // 
            // labelGreen
            // 
            this.labelGreen.Font = new System.Drawing.Font("Segoe Condensed", 6F, System.Drawing.FontStyle.Regular);
            this.labelGreen.Location = new System.Drawing.Point(100, 26);
            this.labelGreen.Name = "labelGreen";
            this.labelGreen.Size = new System.Drawing.Size(42, 18);
            this.labelGreen.Text = "G";
            // 
            // labelBlue
            // 
            this.labelBlue.Font = new System.Drawing.Font("Segoe Condensed", 6F, System.Drawing.FontStyle.Regular);
            this.labelBlue.Location = new System.Drawing.Point(100, 48);
            this.labelBlue.Name = "labelBlue";
            this.labelBlue.Size = new System.Drawing.Size(42, 18);
            this.labelBlue.Text = "B";
            // 
            // comboBoxColorName
            // 
            this.comboBoxColorName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxColorName.Font = new System.Drawing.Font("Segoe Condensed", 6F, System.Drawing.FontStyle.Regular);
            this.comboBoxColorName.Location = new System.Drawing.Point(0, 75);
            this.comboBoxColorName.Name = "comboBoxColorName";
            this.comboBoxColorName.Size = new System.Drawing.Size(240, 21);
            this.comboBoxColorName.TabIndex = 4;
            // 
            // numericUpDownBlue
            // 
            this.numericUpDownBlue.DecimalPlaces = 0;
            this.numericUpDownBlue.Font = new System.Drawing.Font("Segoe Condensed", 6F, System.Drawing.FontStyle.Regular);
            this.numericUpDownBlue.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownBlue.Location = new System.Drawing.Point(150, 48);
            this.numericUpDownBlue.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericUpDownBlue.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownBlue.Name = "numericUpDownBlue";
            this.numericUpDownBlue.Size = new System.Drawing.Size(89, 21);
            this.numericUpDownBlue.TabIndex = 3;
            this.numericUpDownBlue.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // numericUpDownGreen
            // 
            this.numericUpDownGreen.DecimalPlaces = 0;
            this.numericUpDownGreen.Font = new System.Drawing.Font("Segoe Condensed", 6F, System.Drawing.FontStyle.Regular);
            this.numericUpDownGreen.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownGreen.Location = new System.Drawing.Point(150, 26);
            this.numericUpDownGreen.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericUpDownGreen.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownGreen.Name = "numericUpDownGreen";
            this.numericUpDownGreen.Size = new System.Drawing.Size(89, 21);
            this.numericUpDownGreen.TabIndex = 2;
            this.numericUpDownGreen.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // numericUpDownRed
            // 
            this.numericUpDownRed.DecimalPlaces = 0;
            this.numericUpDownRed.Font = new System.Drawing.Font("Segoe Condensed", 6F, System.Drawing.FontStyle.Regular);
            this.numericUpDownRed.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            this.numericUpDownRed.Location = new System.Drawing.Point(150, 4);
            this.numericUpDownRed.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.numericUpDownRed.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.numericUpDownRed.Name = "numericUpDownRed";
            this.numericUpDownRed.Size = new System.Drawing.Size(89, 21);
            this.numericUpDownRed.TabIndex = 1;
            this.numericUpDownRed.Value = new decimal(new int[] { 0, 0, 0, 0 });
            // 
            // ColorSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 266);
            this.Controls.Add(this.comboBoxColorName);
            this.Controls.Add(this.labelBlue);
            this.Controls.Add(this.numericUpDownBlue);
            this.Controls.Add(this.labelGreen);
            this.Controls.Add(this.numericUpDownGreen);
            this.Controls.Add(this.labelRed);
            this.Controls.Add(this.numericUpDownRed);
            this.Controls.Add(this.panelColor);
            this.Menu = this.mainMenu1;
            this.Name = "ColorSelectForm";
            this.Text = "色選択";
            this.ResumeLayout(false);

        }
    }
}
