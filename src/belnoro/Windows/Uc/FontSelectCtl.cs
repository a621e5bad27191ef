using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace belnoro.Windows.Uc
{
    public class FontSelectCtl : UserControl
    {


        private IContainer components;
        private ComboBox comboFontName;
        private ComboBox comboFontSize;
        private CheckBox checkBoxBold;

        volatile bool m_Updating;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.comboFontName = new System.Windows.Forms.ComboBox();
            this.comboFontSize = new System.Windows.Forms.ComboBox();
            this.checkBoxBold = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();

            // comboFontName
            this.comboFontName.Font = new System.Drawing.Font("Tahoma", 6.5F, System.Drawing.FontStyle.Regular);
			this.comboFontName.Location = new System.Drawing.Point(0, 0);
			this.comboFontName.Name = "comboFontName";
			this.comboFontName.Size = new System.Drawing.Size(65, 18);
			this.comboFontName.TabIndex = 0;
            
            // comboFontSize
            this.comboFontSize.Font = new System.Drawing.Font("Tahoma", 6.5F, System.Drawing.FontStyle.Regular);
			this.comboFontSize.Location = new System.Drawing.Point(0, 24);
			this.comboFontSize.Name = "comboFontSize";
			this.comboFontSize.Size = new System.Drawing.Size(46, 18);
			this.comboFontSize.TabIndex = 1;
            // 
            // checkBoxBold
            // 
			this.checkBoxBold.Location = new System.Drawing.Point(0, 48);
			this.checkBoxBold.Name = "checkBoxBold";
			this.checkBoxBold.Size = new System.Drawing.Size(68, 20);
			this.checkBoxBold.TabIndex = 4;
			this.checkBoxBold.Text = "太字";
			// 
			// FontSelectCtl
            // 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.checkBoxBold);
            this.Controls.Add(this.comboFontSize);
			this.Controls.Add(this.comboFontName);
			this.Name = "FontSelectCtl";
			this.Size = new System.Drawing.Size(232, 150);
			this.ResumeLayout(false);

        }



        #region プロパティ
        Font m_SelectedFont;
        public Font SelectedFont
        {
            get
            {
                return m_SelectedFont;
            }
            set
            {
                m_SelectedFont = value;

                m_Updating = true;
                comboFontName.SelectedItem = value.Name;
                comboFontSize.SelectedItem = value.Size;
                checkBoxBold.Checked = (value.Style & FontStyle.Bold) != 0;
                
                m_Updating = false;
            }
        }
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                comboFontName.Font = value;
                comboFontSize.Font = value;
                checkBoxBold.Font = value;
            }
        }

        #endregion


        public FontSelectCtl()
        {
            InitializeComponent();

            // Fontファミリの取得
            InstalledFontCollection collection = new InstalledFontCollection();
            FontFamily[] fa = collection.Families;
            foreach (FontFamily f in fa)
            {
                comboFontName.Items.Add(f.Name);
            }
            collection.Dispose();
            comboFontName.SelectedIndex = 0;

            // フォントサイズ
            for (float f = 4; f <= 18; f++)
            {
                comboFontSize.Items.Add(f);
            }
            comboFontSize.SelectedItem = 6.0f;

            // コントロール色
            this.BackColor = SystemColors.Window;
            checkBoxBold.BackColor = SystemColors.Window;


            // 選択フォントの作成
            UpdateFont();

            // イベント
            comboFontName.SelectedIndexChanged += comboFontName_SelectedIndexChanged;
            comboFontSize.SelectedIndexChanged += comboFontSize_SelectedIndexChanged;
            checkBoxBold.CheckStateChanged += checkBoxBold_CheckStateChanged;

        }
        private void UpdateFont()
        {
            FontStyle stl = FontStyle.Regular;
            if (checkBoxBold.Checked)
            {
                stl |= FontStyle.Bold;
            }
            m_SelectedFont = new Font((string)comboFontName.SelectedItem, (float)comboFontSize.SelectedItem, stl);
        }

        #region コントロールイベント

        private void comboFontSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Updating)
            {
                return;
            }
            UpdateFont();
        }
        private void comboFontName_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_Updating)
            {
                return;
            }
            UpdateFont();
        }
        private void checkBoxBold_CheckStateChanged(object sender, EventArgs e)
        {
            if (m_Updating)
            {
                return;
            }

            UpdateFont();
        }
        #endregion
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.SuspendLayout();
            int h = this.Height / 3;

            comboFontName.Location = new System.Drawing.Point(0, 0);
            comboFontName.Width = this.Width;
            comboFontSize.Location = new System.Drawing.Point(0, h);
            comboFontSize.Width = this.Width;
            checkBoxBold.Location = new System.Drawing.Point(0, h*2);
            checkBoxBold.Width = this.Width;
            this.ResumeLayout();
        }
    }
}
