/*
 * Shows a path in a read-only text box beside a "..." button. Clicking the button opens a folder
 * browser or an open-file dialog, as IsFolder chooses, and OK writes the chosen path back into the
 * text box, which Path reads and writes directly. OnResize keeps the button 32 pixels wide at the
 * right edge and gives the text box the rest.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using Lorvotor.Common;

namespace Lorvotor.Windows
{
    public class FileSelectControl : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private YButton button1;
        private TextBox textBox1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style setup; OnResize overwrites the sizes and positions set here whenever the
        /// control is resized. The text box is read-only, so the path changes only through the
        /// dialog or the Path setter.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new YButton();
            this.textBox1 = new TextBox();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.BorderStyle = BorderStyle.FixedSingle;
            this.button1.FitToImage = true;
            this.button1.Location = new Point(118, 0);
            this.button1.Name = "button1";
            this.button1.Size = new Size(32, 20);
            this.button1.TabIndex = 1;
            this.button1.Text = "...";
            this.button1.TextAlign = HorizontalAlignment.Center;
            this.button1.TextVAlign = StringAlignment.Far;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new Point(0, 0);
            this.textBox1.MaxLength = 255;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new Size(94, 22);
            this.textBox1.TabIndex = 2;
            this.textBox1.Text = "\\";
            this.textBox1.WordWrap = false;
            // 
            // FileSelectControl
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button1);
            this.Name = "FileSelectControl";
            this.Size = new Size(150, 21);
            this.ResumeLayout(false);
        }

        bool m_IsFolder = false;
        public bool IsFolder
        {
            get { return m_IsFolder; }
            set { m_IsFolder = value; }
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
                // The text box gets its own Font built from the name, size and style, while the
                // button shares the passed instance.
                this.textBox1.Font = new Font(value.Name, value.Size, value.Style);
                this.button1.Font = value;
            }
        }

        public string Path
        {
            get { return this.textBox1.Text; }
            set { this.textBox1.Text = value; }
        }

        public FileSelectControl()
        {
            InitializeComponent();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            this.button1.Width = 32;
            this.textBox1.Location = new Point(0, 0);
            // With a Width of 150, the text box gets 118 pixels and the button sits at x=118; both
            // take the full control height.
            this.textBox1.Size = new Size(this.Width - this.button1.Width, this.Height);
            this.button1.Location = new Point(this.Width - this.button1.Width, 0);
            this.button1.Size = new Size(this.button1.Width, this.Height);
        
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // IsFolder chooses a folder browser instead of a file dialog. The current text is the
            // starting selection, and the text changes only on OK.
            if (IsFolder)
            {
                SmartPDA.Windows.Forms.FolderBrowserDialog dlg = new SmartPDA.Windows.Forms.FolderBrowserDialog();
                dlg.SelectedPath = this.Path;

                dlg.Font = this.Font;
                dlg.Owner = Util.GetParentForm(this);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Path = (dlg).SelectedPath;
                }
            }
            else
            {
                SmartPDA.Windows.Forms.OpenFileDialog dlg = new SmartPDA.Windows.Forms.OpenFileDialog();
                dlg.FileName = this.Path;
                dlg.Font = this.Font;
                dlg.Owner = Util.GetParentForm(this);
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    Path = dlg.FileName;
                }
            }
        }
    }
}
