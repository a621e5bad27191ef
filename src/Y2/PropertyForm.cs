/*
 * Shows text in a full-window multiline text box, with an OK item and an operations menu offering
 * Copy and Back. OK and Back both close the dialog with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Y2 {
	public class PropertyForm : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components;

		public PropertyForm(){
			InitializeComponent();
		}


        public string Info {
            get { return this.textBoxInfo.Text; }
            // Setting the text selects all of it, so Copy is available at once.
            set {
                this.textBoxInfo.Text = value;
                this.textBoxInfo.Select(0, this.textBoxInfo.Text.Length);
            }
        }

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemOk = new System.Windows.Forms.MenuItem();
            this.menuItemOperate = new System.Windows.Forms.MenuItem();
            this.textBoxInfo = new System.Windows.Forms.TextBox();
            this.menuItemBack = new System.Windows.Forms.MenuItem();
            this.menuItemCopy = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();

            this.SuspendLayout();

            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemOk);
            this.mainMenu1.MenuItems.Add(this.menuItemOperate);
            // 
            // menuItemOk
            // 
            this.menuItemOk.Text = "OK";
            this.menuItemOk.Click += new System.EventHandler(this.menuItemOk_Click);
            // 
            // menuItemOperate
            // 
            this.menuItemOperate.MenuItems.Add(this.menuItemCopy);
            this.menuItemOperate.MenuItems.Add(this.menuItem3);
            this.menuItemOperate.MenuItems.Add(this.menuItemBack);
            this.menuItemOperate.Text = "操作";
            this.menuItemOperate.Popup += new System.EventHandler(this.menuItemOperate_Popup);
            // 
            // textBoxInfo
            // 
            this.textBoxInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxInfo.Location = new System.Drawing.Point(0, 0);
            this.textBoxInfo.Multiline = true;
            this.textBoxInfo.Name = "textBoxInfo";
            this.textBoxInfo.Size = new System.Drawing.Size(176, 180);
            this.textBoxInfo.TabIndex = 0;
            // 
            // menuItemBack
            // 
            this.menuItemBack.Text = "戻る";
            this.menuItemBack.Click += new System.EventHandler(this.menuItemOk_Click);
            // 
            // menuItemCopy
            // 
            this.menuItemCopy.Text = "コピー";
            this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "-";
            // 
            // PropertyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(176, 180);
            this.Controls.Add(this.textBoxInfo);
            this.Menu = this.mainMenu1;
            this.Name = "PropertyForm";
            this.Text = "PropertyForm";
            this.ResumeLayout(false);
        }

        #endregion

        private MainMenu mainMenu1;
        private MenuItem menuItemOk;
        private MenuItem menuItemOperate;
        private TextBox textBoxInfo;

        private void menuItemOk_Click(object sender, EventArgs e) {
            this.DialogResult = DialogResult.OK;
        }
        private MenuItem menuItemCopy;
        private MenuItem menuItemBack;

        private void menuItemOperate_Popup(object sender, EventArgs e) {
            // Evaluated each time the menu opens, so Copy is enabled only while text is selected.
            this.menuItemCopy.Enabled = this.textBoxInfo.SelectionLength > 0;
        }

        private void menuItemCopy_Click(object sender, EventArgs e) {
            string s = this.textBoxInfo.SelectedText;
            // Only the selected text is copied; an empty selection leaves the clipboard untouched.
            if (!string.IsNullOrEmpty(s)) {
                Clipboard.SetDataObject(s);
            }
        }
        private MenuItem menuItem3;
    }
}
