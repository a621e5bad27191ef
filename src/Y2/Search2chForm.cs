/*
 * Shows a search dialog with a keyword box, a sort-order list and a status label stacked from top
 * to bottom. The Search menu item stays disabled until the keyword is non-empty. Choosing it runs
 * BoardInfo.Find2chInfo.Search2ch on the UI thread with the chosen sort type and shows progress,
 * the result count or the error in labelInfo. The dialog ends with OK only when the search leaves
 * results in SearchResult, and with Cancel from the Back item.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Y2
{
    public class Search2chForm : Lorvotor.Windows.Y2FormBase
    {
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItemSearch;
        private System.Windows.Forms.MenuItem menuItemBack;
        private Lorvotor.Windows.TextBoxIme textBoxIme1;
        private Label label1;
        private Label label2;
        private ComboBox comboBox1;
        private Lorvotor.Windows.YLabel labelInfo;

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Pairs a sort type with its display text; the combo box shows Name because of
        /// DisplayMember.
        /// </summary>
        private class MyComboItem
        {
            private Lorvotor._2ch.BoardInfo.Search2chSortType m_SortType;
            private string m_Name;

            public Lorvotor._2ch.BoardInfo.Search2chSortType SortType
            {
                get { return m_SortType; }
                set { m_SortType = value; }
            }

            public string Name
            {
                get { return m_Name; }
                set { m_Name = value; }
            }
        }

        public Search2chForm()
        {
            InitializeComponent();

            comboBox1.DisplayMember = "Name";

            // Adds one entry per enum value, in the order Util.Enumerate yields them, each
            // labelled with its description attribute.
            foreach (Lorvotor._2ch.BoardInfo.Search2chSortType val in Lorvotor.Common.Util.Enumerate<Lorvotor._2ch.BoardInfo.Search2chSortType>())
            {
                MyComboItem item = new MyComboItem();
                item.SortType = val;
                item.Name = Lorvotor.Common.Util.GetDescriptionAttribute(val);
                comboBox1.Items.Add(item);
            }
            // Needs at least one sort type; with an empty list, setting index 0 throws.
            comboBox1.SelectedIndex = 0;

            menuItemSearch.Enabled = false;

            // Copies the form's font to each control so they all match.
            label1.Font = this.Font;
            label2.Font = this.Font;
            textBoxIme1.Font = this.Font;
            comboBox1.Font = this.Font;
            labelInfo.Font = this.Font;
            textBoxIme1.TextChanged += new EventHandler(textBoxIme1_TextChanged);
        }

        /// <summary>
        /// Clears the message left by an earlier search and puts the caret in the keyword box, so
        /// the same form can be shown again.
        /// </summary>
        public void Initialize()
        {
            textBoxIme1.Focus();
            labelInfo.Text = "";
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Lays the controls out in one full-width column: each is placed at the running y,
            // which then grows by its height. With 22-pixel rows, label1 sits at 0, the text box
            // at 22, label2 at 44, the combo at 66 and labelInfo at 88, taking the rest of the
            // height, so Height 180 leaves it 92.
            int y = 0;

            label1.Location = new Point(0, y);
            label1.Width = this.Width;
            y += label1.Height;
            textBoxIme1.Location = new Point(0, y);
            textBoxIme1.Width = this.Width;
            y += textBoxIme1.Height;
            label2.Location = new Point(0, y);
            label2.Width = this.Width;
            y += label2.Height;
            comboBox1.Location = new Point(0, y);
            comboBox1.Width = this.Width;
            y += comboBox1.Height;
            labelInfo.Location = new Point(0, y);
            labelInfo.Width = this.Width;
            labelInfo.Height = this.Height - y;
        }

        void textBoxIme1_TextChanged(object sender, EventArgs e)
        {
            // Only an empty box disables Search; a box holding just spaces still enables it.
            if (String.IsNullOrEmpty(textBoxIme1.Text))
            {
                menuItemSearch.Enabled = false;
                return;
            }
            menuItemSearch.Enabled = true;
        }

        private void menuItemBack_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void menuItemSearch_Click(object sender, EventArgs e)
        {
            // Disables the form and both menu items (search and back, in the order they were added
            // to mainMenu1) so that nothing can be clicked while the blocking search runs.
            Enabled = false;
            Menu.MenuItems[0].Enabled = false;
            Menu.MenuItems[1].Enabled = false;

            Lorvotor._2ch.BoardInfo b = Lorvotor._2ch.BoardInfo.Find2chInfo;

            MyComboItem item = (MyComboItem)comboBox1.SelectedItem;

            // Any exception is shown in full in labelInfo; the finally block re-enables the
            // controls whether or not the search threw.
            try
            {
                labelInfo.Text = String.Format("{0} を検索しています...", b.Host);
                if (b.Search2ch(textBoxIme1.Text, item.SortType, true))
                {
                    labelInfo.Text = String.Format("検索終了 件数:{0}", b.SearchResult.Count);
                }
                else
                {
                    labelInfo.Text = String.Format("検索失敗");
                }
            }
            catch (Exception f)
            {
                labelInfo.Text = String.Format("失敗しました。\r\n{0}", f.ToString());
            }
            finally
            {
                Enabled = true;
                Menu.MenuItems[0].Enabled = true;
                Menu.MenuItems[1].Enabled = true;
            }

            // Holds the UI thread for half a second after the status text is set, before the
            // dialog can close.
            System.Threading.Thread.Sleep(500);

            // After a failure or an exception SearchResult can be null or empty, so the dialog
            // stays open with the caret back in the keyword box.
            if (b.SearchResult == null || b.SearchResult.Count == 0)
            {
                textBoxIme1.Focus();
                return;
            }
            // Setting DialogResult closes a form shown with ShowDialog and returns OK to its
            // caller.
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemSearch = new System.Windows.Forms.MenuItem();
            this.menuItemBack = new System.Windows.Forms.MenuItem();
            this.label1 = new Label();
            this.label2 = new Label();
            this.comboBox1 = new ComboBox();
            this.labelInfo = new Lorvotor.Windows.YLabel();
            this.textBoxIme1 = new Lorvotor.Windows.TextBoxIme();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemSearch);
            this.mainMenu1.MenuItems.Add(this.menuItemBack);
            // 
            // menuItemSearch
            // 
            this.menuItemSearch.Text = "検索";
            this.menuItemSearch.Click += new System.EventHandler(this.menuItemSearch_Click);
            // 
            // menuItemBack
            // 
            this.menuItemBack.Text = "戻る";
            this.menuItemBack.Click += new System.EventHandler(this.menuItemBack_Click);
            // 
            // label1
            // 
            this.label1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(176, 22);
            this.label1.Text = "検索ｷｰﾜｰﾄﾞ";
            // 
            // label2
            // 
            this.label2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.label2.Location = new System.Drawing.Point(0, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(176, 22);
            this.label2.Text = "検索順";
            // 
            // comboBox1
            // 
            this.comboBox1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.comboBox1.Location = new System.Drawing.Point(0, 75);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(176, 22);
            this.comboBox1.TabIndex = 3;
            // 
            // labelInfo
            // 
            this.labelInfo.BorderColor = System.Drawing.Color.Black;
            this.labelInfo.Location = new System.Drawing.Point(0, 103);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.PaintOnTextChanged = true;
            this.labelInfo.Size = new System.Drawing.Size(176, 77);
            this.labelInfo.TabIndex = 4;
            this.labelInfo.WordWrap = true;
            // 
            // textBoxIme1
            // 
            this.textBoxIme1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.textBoxIme1.Location = new System.Drawing.Point(0, 25);
            this.textBoxIme1.Name = "textBoxIme1";
            this.textBoxIme1.Size = new System.Drawing.Size(176, 22);
            this.textBoxIme1.TabIndex = 0;
            // 
            // Search2chForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.comboBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxIme1);
            this.Menu = this.mainMenu1;
            this.Name = "Search2chForm";
            this.Text = "２ちゃんねる検索";
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
