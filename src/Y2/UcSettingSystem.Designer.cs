using System;
using belnoro.Windows.Uc;

namespace Y2
{
    public partial class UcSettingSystem
    {
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.fileSelectControl1 = new Lorvotor.Windows.FileSelectControl();
			this.label2 = new System.Windows.Forms.Label();
			this.numericBox2 = new Lorvotor.Windows.YNumericBox();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.numericBox5 = new Lorvotor.Windows.YNumericBox();
			this.checkBox4 = new System.Windows.Forms.CheckBox();
			this.label6 = new System.Windows.Forms.Label();
			this.checkBox6 = new System.Windows.Forms.CheckBox();
			this.label7 = new System.Windows.Forms.Label();
			this.checkBox7 = new System.Windows.Forms.CheckBox();
			this.textBox8 = new Lorvotor.Windows.TextBoxIme();
			this.label8 = new System.Windows.Forms.Label();
			this.label9 = new System.Windows.Forms.Label();
			this.textBox9 = new Lorvotor.Windows.TextBoxIme();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(84, 22);
			this.label1.Text = "ﾛｸﾞﾌｫﾙﾀﾞ";
			// 
			// fileSelectControl1
			// 
			this.fileSelectControl1.IsFolder = true;
			this.fileSelectControl1.Location = new System.Drawing.Point(90, 0);
			this.fileSelectControl1.Name = "fileSelectControl1";
			this.fileSelectControl1.Size = new System.Drawing.Size(60, 22);
			this.fileSelectControl1.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(0, 22);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(84, 22);
			this.label2.Text = "履歴数";
			// 
			// numericBox2
			// 
			this.numericBox2.DecimalPlaces = 0;
			this.numericBox2.DisableUpDown = false;
			this.numericBox2.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericBox2.Location = new System.Drawing.Point(90, 22);
			this.numericBox2.Maximum = new decimal(new int[] {
            16,
            0,
            0,
            0});
			this.numericBox2.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericBox2.Name = "numericBox2";
			this.numericBox2.Size = new System.Drawing.Size(57, 22);
			this.numericBox2.TabIndex = 2;
			this.numericBox2.UpDownOnTail = true;
			this.numericBox2.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// checkBox3
			// 
			this.checkBox3.Location = new System.Drawing.Point(90, 50);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size(53, 22);
			this.checkBox3.TabIndex = 3;
			this.checkBox3.Text = "非表示";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(0, 44);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(84, 22);
			this.label3.Text = "画面最大時ﾒﾆｭｰ";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(0, 77);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(84, 22);
			this.label4.Text = "ﾒｯｾｰｼﾞ行数";
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(0, 99);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(84, 22);
			this.label5.Text = "ﾒｯｾｰｼﾞﾌｫﾝﾄｻｲｽﾞ";
			// 
			// numericBox5
			// 
			this.numericBox5.DecimalPlaces = 0;
			this.numericBox5.DisableUpDown = false;
			this.numericBox5.Increment = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericBox5.Location = new System.Drawing.Point(93, 107);
			this.numericBox5.Maximum = new decimal(new int[] {
            32,
            0,
            0,
            0});
			this.numericBox5.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericBox5.Name = "numericBox5";
			this.numericBox5.Size = new System.Drawing.Size(57, 22);
			this.numericBox5.TabIndex = 5;
			this.numericBox5.UpDownOnTail = true;
			this.numericBox5.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			// 
			// checkBox4
			// 
			this.checkBox4.Location = new System.Drawing.Point(90, 79);
			this.checkBox4.Name = "checkBox4";
			this.checkBox4.Size = new System.Drawing.Size(53, 22);
			this.checkBox4.TabIndex = 4;
			this.checkBox4.Text = "自動調整";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(0, 140);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(84, 22);
			this.label6.Text = "ﾚｽ移動";
			// 
			// checkBox6
			// 
			this.checkBox6.Location = new System.Drawing.Point(97, 140);
			this.checkBox6.Name = "checkBox6";
			this.checkBox6.Size = new System.Drawing.Size(106, 22);
			this.checkBox6.TabIndex = 6;
			this.checkBox6.Text = "長ﾚｽは改ﾍﾟｰｼﾞ";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(0, 162);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(84, 22);
			this.label7.Text = "●(まる)";
			// 
			// checkBox7
			// 
			this.checkBox7.Location = new System.Drawing.Point(97, 162);
			this.checkBox7.Name = "checkBox7";
			this.checkBox7.Size = new System.Drawing.Size(106, 22);
			this.checkBox7.TabIndex = 7;
			this.checkBox7.Text = "使う";
			this.checkBox7.CheckStateChanged += new System.EventHandler(this.checkBox7_CheckStateChanged);
			// 
			// textBox8
			// 
			this.textBox8.Location = new System.Drawing.Point(93, 191);
			this.textBox8.MaxLength = 64;
			this.textBox8.Name = "textBox8";
			this.textBox8.Size = new System.Drawing.Size(110, 22);
			this.textBox8.TabIndex = 8;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(0, 184);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(84, 22);
			this.label8.Text = "　-ID";
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(0, 206);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(84, 22);
			this.label9.Text = "　-ﾊﾟｽﾜｰﾄﾞ";
			// 
			// textBox9
			// 
			this.textBox9.Location = new System.Drawing.Point(93, 219);
			this.textBox9.MaxLength = 8;
			this.textBox9.Name = "textBox9";
			this.textBox9.PasswordChar = '*';
			this.textBox9.Size = new System.Drawing.Size(110, 22);
			this.textBox9.TabIndex = 9;
			// 
			// UcSettingSystem
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBox9);
			this.Controls.Add(this.textBox8);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.checkBox7);
			this.Controls.Add(this.checkBox6);
			this.Controls.Add(this.checkBox4);
			this.Controls.Add(this.checkBox3);
			this.Controls.Add(this.numericBox5);
			this.Controls.Add(this.numericBox2);
			this.Controls.Add(this.fileSelectControl1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "UcSettingSystem";
			this.Size = new System.Drawing.Size(240, 320);
			this.ResumeLayout(false);

		}

        private System.Windows.Forms.Label label1;
        private Lorvotor.Windows.FileSelectControl fileSelectControl1;
        private System.Windows.Forms.Label label2;
        private Lorvotor.Windows.YNumericBox numericBox2;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private Lorvotor.Windows.YNumericBox numericBox5;
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox checkBox6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox checkBox7;
        private Lorvotor.Windows.TextBoxIme textBox8;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
        private Lorvotor.Windows.TextBoxIme textBox9;
    }
}
