/*
 * A settings page that maps the display part of a _2chConfig onto a font picker, a margin combo
 * box, a grid check box and seven colour pickers. ConfigToForm fills the controls from the config
 * and FormToConfig writes them back, converting colours between YColor and Color in each
 * direction. InitializeComponent builds the layout, and the constructor then replaces the margin
 * list with ints.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;

using Lorvotor._2ch;
using belnoro;
using belnoro.Windows.Uc;
using Lorvotor.Common;
using Regex = System.Text.RegularExpressions.Regex;
using Match = System.Text.RegularExpressions.Match;
using Capture = System.Text.RegularExpressions.Capture ;

namespace Y2 {
	public class UcSettingView : UcSettingBase {
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		private belnoro.Windows.Uc.ColorSelectCtl colorSelectSelectedBackColor8;
		private belnoro.Windows.Uc.ColorSelectCtl colorSelectSelectedForeColor7;
		private belnoro.Windows.Uc.ColorSelectCtl colorSelectOddColor6;
		private belnoro.Windows.Uc.ColorSelectCtl colorSelectBackColor5;
		private belnoro.Windows.Uc.ColorSelectCtl colorSelectForeColor4;
		/// <summary>
		/// After construction it holds boxed ints 0 to 4, not the strings the designer adds.
		/// </summary>
		private System.Windows.Forms.ComboBox m_ComboBoxMargine2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox m_CheckBoxGrid3;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemOk;
		private System.Windows.Forms.MenuItem menuItemCancel;
		private belnoro.Windows.Uc.FontSelectCtl m_FontSelect1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private belnoro.Windows.Uc.ColorSelectCtl colorSelectLinkColor9;
		private belnoro.Windows.Uc.ColorSelectCtl colorSelectHeaderColor10;
		public UcSettingView()
		{
			InitializeComponent();

			// Boxed ints take the place of the designer's "0 pt" to "2 pt" strings: only int items
			// match config.Margine in ConfigToForm and pass the int check in FormToConfig.
			m_ComboBoxMargine2.Items.Clear();
			m_ComboBoxMargine2.Items.Add(0);
			m_ComboBoxMargine2.Items.Add(1);
			m_ComboBoxMargine2.Items.Add(2);
			m_ComboBoxMargine2.Items.Add(3);
			m_ComboBoxMargine2.Items.Add(4);
		}
		//----------------------
		// UcSetting::ConfigToForm
		//----------------------
		public override void ConfigToForm(_2chConfig config){
			m_FontSelect1.SelectedFont = config.Font;
			m_ComboBoxMargine2.SelectedItem          = config.Margine;
			m_CheckBoxGrid3.Checked                  = config.GridLines;
			// The config stores colours as YColor, so each one needs an explicit conversion to the
			// picker's Color.
			colorSelectForeColor4.Color         = (Color)config.ForeColor;
			colorSelectBackColor5.Color         = (Color)config.BackColor;
			colorSelectOddColor6.Color          = (Color)config.OddColor;
			colorSelectSelectedForeColor7.Color = (Color)config.SelectedForeColor;
			colorSelectSelectedBackColor8.Color = (Color)config.SelectedBackColor;
			colorSelectLinkColor9.Color         = (Color)config.LinkColor;
			colorSelectHeaderColor10.Color       = (Color)config.HeaderColor;
		}
		//----------------------
		// UcSetting::FormToConfig
		//----------------------
		public override void FormToConfig(_2chConfig config){
			// Font, margin and grid are assigned only when they differ from the config, while
			// every colour is assigned on each call.
			if(!m_FontSelect1.SelectedFont.Equals(config.Font)){
				config.Font = m_FontSelect1.SelectedFont;
			}
			// A margin is written only when an int is selected and it differs from the config.
			// With nothing selected, SelectedItem is null and fails the is check, so the stored
			// margin is kept.
			if(m_ComboBoxMargine2.SelectedItem is int && config.Margine != (int)m_ComboBoxMargine2.SelectedItem){
				config.Margine = (int)m_ComboBoxMargine2.SelectedItem;
			}
			if(config.GridLines != m_CheckBoxGrid3.Checked){
				config.GridLines = m_CheckBoxGrid3.Checked;
			}
			config.ForeColor           = (YColor)colorSelectForeColor4.Color;
			config.BackColor           = (YColor)colorSelectBackColor5.Color;
			config.OddColor            = (YColor)colorSelectOddColor6.Color;
			config.SelectedForeColor   = (YColor)colorSelectSelectedForeColor7.Color;
			config.SelectedBackColor   = (YColor)colorSelectSelectedBackColor8.Color;
			config.LinkColor           = (YColor)colorSelectLinkColor9.Color;
			config.HeaderColor         = (YColor)colorSelectHeaderColor10.Color;
		}
		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on an explicit Dispose; base.Dispose runs in
			// both cases.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.colorSelectSelectedBackColor8 = new belnoro.Windows.Uc.ColorSelectCtl();
			this.colorSelectSelectedForeColor7 = new belnoro.Windows.Uc.ColorSelectCtl();
			this.colorSelectOddColor6 = new belnoro.Windows.Uc.ColorSelectCtl();
			this.colorSelectBackColor5 = new belnoro.Windows.Uc.ColorSelectCtl();
			this.colorSelectForeColor4 = new belnoro.Windows.Uc.ColorSelectCtl();
			this.m_ComboBoxMargine2 = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.m_CheckBoxGrid3 = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemOk = new System.Windows.Forms.MenuItem();
			this.menuItemCancel = new System.Windows.Forms.MenuItem();
			this.m_FontSelect1 = new belnoro.Windows.Uc.FontSelectCtl();
			this.label1 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.colorSelectLinkColor9 = new belnoro.Windows.Uc.ColorSelectCtl();
			this.colorSelectHeaderColor10 = new belnoro.Windows.Uc.ColorSelectCtl();
			this.SuspendLayout();
			// 
			// colorSelectSelectedBackColor8
			// 
			this.colorSelectSelectedBackColor8.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorSelectSelectedBackColor8.Color = System.Drawing.SystemColors.Control;
			this.colorSelectSelectedBackColor8.FitToImage = true;
			this.colorSelectSelectedBackColor8.Location = new System.Drawing.Point(130, 157);
			this.colorSelectSelectedBackColor8.Name = "colorSelectSelectedBackColor8";
			this.colorSelectSelectedBackColor8.Size = new System.Drawing.Size(58, 21);
			this.colorSelectSelectedBackColor8.TabIndex = 24;
			this.colorSelectSelectedBackColor8.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.colorSelectSelectedBackColor8.TextVAlign = System.Drawing.StringAlignment.Center;
			// 
			// colorSelectSelectedForeColor7
			// 
			this.colorSelectSelectedForeColor7.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorSelectSelectedForeColor7.Color = System.Drawing.SystemColors.Control;
			this.colorSelectSelectedForeColor7.FitToImage = true;
			this.colorSelectSelectedForeColor7.Location = new System.Drawing.Point(130, 135);
			this.colorSelectSelectedForeColor7.Name = "colorSelectSelectedForeColor7";
			this.colorSelectSelectedForeColor7.Size = new System.Drawing.Size(58, 21);
			this.colorSelectSelectedForeColor7.TabIndex = 23;
			this.colorSelectSelectedForeColor7.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.colorSelectSelectedForeColor7.TextVAlign = System.Drawing.StringAlignment.Center;
			// 
			// colorSelectOddColor6
			// 
			this.colorSelectOddColor6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorSelectOddColor6.Color = System.Drawing.SystemColors.Control;
			this.colorSelectOddColor6.FitToImage = true;
			this.colorSelectOddColor6.Location = new System.Drawing.Point(130, 113);
			this.colorSelectOddColor6.Name = "colorSelectOddColor6";
			this.colorSelectOddColor6.Size = new System.Drawing.Size(58, 21);
			this.colorSelectOddColor6.TabIndex = 22;
			this.colorSelectOddColor6.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.colorSelectOddColor6.TextVAlign = System.Drawing.StringAlignment.Center;
			// 
			// colorSelectBackColor5
			// 
			this.colorSelectBackColor5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorSelectBackColor5.Color = System.Drawing.SystemColors.Control;
			this.colorSelectBackColor5.FitToImage = true;
			this.colorSelectBackColor5.Location = new System.Drawing.Point(130, 91);
			this.colorSelectBackColor5.Name = "colorSelectBackColor5";
			this.colorSelectBackColor5.Size = new System.Drawing.Size(58, 21);
			this.colorSelectBackColor5.TabIndex = 21;
			this.colorSelectBackColor5.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.colorSelectBackColor5.TextVAlign = System.Drawing.StringAlignment.Center;
			// 
			// colorSelectForeColor4
			// 
			this.colorSelectForeColor4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorSelectForeColor4.Color = System.Drawing.SystemColors.Control;
			this.colorSelectForeColor4.FitToImage = true;
			this.colorSelectForeColor4.Location = new System.Drawing.Point(130, 69);
			this.colorSelectForeColor4.Name = "colorSelectForeColor4";
			this.colorSelectForeColor4.Size = new System.Drawing.Size(58, 21);
			this.colorSelectForeColor4.TabIndex = 20;
			this.colorSelectForeColor4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.colorSelectForeColor4.TextVAlign = System.Drawing.StringAlignment.Center;
			// 
			// m_ComboBoxMargine2
			// 
			this.m_ComboBoxMargine2.Items.AddRange(new object[] {
																	 "0 pt",
																	 "1 pt",
																	 "2 pt"});
			this.m_ComboBoxMargine2.Location = new System.Drawing.Point(130, 16);
			this.m_ComboBoxMargine2.Name = "m_ComboBoxMargine2";
			this.m_ComboBoxMargine2.Size = new System.Drawing.Size(114, 22);
			this.m_ComboBoxMargine2.TabIndex = 18;
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.label2.Location = new System.Drawing.Point(15, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(111, 16);
			this.label2.Text = "マージン";
			// 
			// m_CheckBoxGrid3
			// 
			this.m_CheckBoxGrid3.Location = new System.Drawing.Point(130, 43);
			this.m_CheckBoxGrid3.Name = "m_CheckBoxGrid3";
			this.m_CheckBoxGrid3.Size = new System.Drawing.Size(114, 22);
			this.m_CheckBoxGrid3.TabIndex = 19;
			this.m_CheckBoxGrid3.Text = "表示する";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(15, 108);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(111, 16);
			this.label7.Text = "選択行テキスト";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(15, 64);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(111, 16);
			this.label5.Text = "背景";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(15, 32);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(111, 16);
			this.label3.Text = "グリッド";
			// 
			// label8
			// 
			this.label8.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.label8.Location = new System.Drawing.Point(15, 130);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(111, 16);
			this.label8.Text = "選択行背景";
			// 
			// label6
			// 
			this.label6.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.label6.Location = new System.Drawing.Point(15, 86);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(111, 16);
			this.label6.Text = "奇数行背景";
			// 
			// label4
			// 
			this.label4.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.label4.Location = new System.Drawing.Point(15, 48);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(111, 16);
			this.label4.Text = "テキスト";
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItemOk);
			this.mainMenu1.MenuItems.Add(this.menuItemCancel);
			// 
			// menuItemOk
			// 
			this.menuItemOk.Text = "OK";
			// 
			// menuItemCancel
			// 
			this.menuItemCancel.Text = "キャンセル";
			// 
			// m_FontSelect1
			// 
			this.m_FontSelect1.Location = new System.Drawing.Point(130, 0);
			this.m_FontSelect1.Name = "m_FontSelect1";
			this.m_FontSelect1.Size = new System.Drawing.Size(110, 16);
			this.m_FontSelect1.TabIndex = 17;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(15, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(111, 16);
			this.label1.Text = "フォント";
			// 
			// label9
			// 
			this.label9.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.label9.Location = new System.Drawing.Point(15, 183);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(111, 16);
			this.label9.Text = "リンク、アンカー";
			// 
			// label10
			// 
			this.label10.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
			this.label10.Location = new System.Drawing.Point(15, 209);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(111, 16);
			this.label10.Text = "レス番";
			// 
			// colorSelectLinkColor9
			// 
			this.colorSelectLinkColor9.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorSelectLinkColor9.Color = System.Drawing.SystemColors.Control;
			this.colorSelectLinkColor9.FitToImage = true;
			this.colorSelectLinkColor9.Location = new System.Drawing.Point(132, 184);
			this.colorSelectLinkColor9.Name = "colorSelectLinkColor9";
			this.colorSelectLinkColor9.Size = new System.Drawing.Size(58, 21);
			this.colorSelectLinkColor9.TabIndex = 25;
			this.colorSelectLinkColor9.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.colorSelectLinkColor9.TextVAlign = System.Drawing.StringAlignment.Center;
			// 
			// colorSelectHeaderColor10
			// 
			this.colorSelectHeaderColor10.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.colorSelectHeaderColor10.Color = System.Drawing.SystemColors.Control;
			this.colorSelectHeaderColor10.FitToImage = true;
			this.colorSelectHeaderColor10.Location = new System.Drawing.Point(132, 211);
			this.colorSelectHeaderColor10.Name = "colorSelectHeaderColor10";
			this.colorSelectHeaderColor10.Size = new System.Drawing.Size(58, 21);
			this.colorSelectHeaderColor10.TabIndex = 26;
			this.colorSelectHeaderColor10.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.colorSelectHeaderColor10.TextVAlign = System.Drawing.StringAlignment.Center;
			// 
			// UcSettingView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(108F, 108F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.colorSelectHeaderColor10);
			this.Controls.Add(this.colorSelectLinkColor9);
			this.Controls.Add(this.colorSelectSelectedBackColor8);
			this.Controls.Add(this.colorSelectSelectedForeColor7);
			this.Controls.Add(this.colorSelectOddColor6);
			this.Controls.Add(this.colorSelectBackColor5);
			this.Controls.Add(this.colorSelectForeColor4);
			this.Controls.Add(this.m_ComboBoxMargine2);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.m_CheckBoxGrid3);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.m_FontSelect1);
			this.Name = "UcSettingView";
			this.Size = new System.Drawing.Size(240, 320);
			this.ResumeLayout(false);

		}
		#endregion
		
	}
}
