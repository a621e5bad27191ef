/*
 * User control with two text boxes, each showing one key binding. Clicking a box, or pressing
 * Enter in it while idle, starts a capture. During a capture, the host form's KeyDown records
 * pressed keys into that box's slot until Enter, or the box losing focus, ends it. All the
 * handlers share the m_CaptureTarget state, and Form must be set before any capture begins,
 * because the handler is attached to its KeyDown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lorvotor.Windows;

namespace belnoro.Windows.Uc
{
	public class KeyBindCtl : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private Lorvotor.Windows.TextBoxIme textBox1;
		private Lorvotor.Windows.TextBoxIme textBox2;
		private Keys m_Key1;
		private Keys m_Key2;
		/// <summary>
		/// The capture state is 0 when idle, 1 or 2 while capturing Key1 or Key2, and 3 just after
		/// a capture has ended.
		/// </summary>
		private int m_CaptureTarget = 0;
		/// <summary>
		/// The form whose KeyDown event feeds key captures; it is null until the Form property is
		/// set.
		/// </summary>
		private Form m_Form;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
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
			this.textBox1 = new Lorvotor.Windows.TextBoxIme();
			this.textBox2 = new Lorvotor.Windows.TextBoxIme();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.ImeMode = Lorvotor.Windows.ImeMode.Disable;
			this.textBox1.Location = new System.Drawing.Point(3, 3);
			this.textBox1.MaxLength = 128;
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(54, 22);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "textBox1";
			this.textBox1.WordWrap = false;
			// 
			// textBox2
			// 
			this.textBox2.ImeMode = Lorvotor.Windows.ImeMode.Disable;
			this.textBox2.Location = new System.Drawing.Point(63, 3);
			this.textBox2.MaxLength = 128;
			this.textBox2.Name = "textBox2";
			this.textBox2.Size = new System.Drawing.Size(54, 22);
			this.textBox2.TabIndex = 1;
			this.textBox2.Text = "textBox1";
			this.textBox2.WordWrap = false;
			// 
			// KeyBindCtl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96, 96);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textBox2);
			this.Controls.Add(this.textBox1);
			this.Name = "KeyBindCtl";
			this.Size = new System.Drawing.Size(150, 39);
			this.ResumeLayout(false);

		}
		#endregion

		public Form Form
		{
			get {return m_Form;}
			set {m_Form = value;}
		}

		public override Font Font
		{
			get {return base.Font;}
			set
			{
				base.Font = value;
				// Each box receives a new Font with the same name, size and style as the value
				// assigned.
				Font f = new Font(value.Name, value.Size, value.Style);
				this.textBox1.Font = f;
				this.textBox2.Font = f;
			}
		}

		public Keys Key1
		{
			get
			{
				return m_Key1;
			}
			set
			{
				m_Key1 = value;
				// The box shows the Keys name, for example "F1"; a key combined with modifiers
				// shows comma-separated names.
				textBox1.Text = m_Key1.ToString();
			}
		}

		public Keys Key2
		{
			get
			{
				return m_Key2;
			}
			set
			{
				m_Key2 = value;
				textBox2.Text = m_Key2.ToString();
			}
		}

		public KeyBindCtl()
		{
			InitializeComponent();

			// "None" matches the default Keys.None held in both key fields.
			this.textBox1.Text = "None";
			this.textBox1.ImeMode = Lorvotor.Windows.ImeMode.Off;
			this.textBox1.BackColor = System.Drawing.Color.LightGray;
			this.textBox2.Text = "None";
			this.textBox2.ImeMode = Lorvotor.Windows.ImeMode.Off;
			this.textBox2.BackColor = System.Drawing.Color.LightGray;
			textBox1.KeyDown += new KeyEventHandler(textBox1_KeyDown);
			textBox2.KeyDown += new KeyEventHandler(textBox2_KeyDown);
			textBox1.KeyUp += new KeyEventHandler(textBox_KeyUp);
			textBox2.KeyUp += new KeyEventHandler(textBox_KeyUp);
			textBox1.KeyPress += new KeyPressEventHandler(textBox1_KeyPress);
			textBox2.KeyPress += new KeyPressEventHandler(textBox2_KeyPress);
			textBox1.LostFocus += new EventHandler(textBox1_LostFocus);
			textBox2.LostFocus += new EventHandler(textBox2_LostFocus);
			textBox1.Click += new EventHandler(textBox1_Click);
			textBox2.Click += new EventHandler(textBox2_Click);
		}

		private void textBox1_Click(object sender, EventArgs e)
		{
			// Capture starts only from idle or just after one ended, so only one box captures at a
			// time and Parent_KeyDown is attached at most once.
			if (m_CaptureTarget == 0 || m_CaptureTarget == 3)
			{
				m_CaptureTarget = 1;
				textBox1.Text = "受付中";
				textBox1.BackColor = System.Drawing.Color.White;
				// The slot is cleared so that ending with Enter straight away leaves it as None.
				m_Key1 = Keys.None;
				// The handler is attached once per capture and detached in Parent_KeyDown when
				// Enter ends the capture.
				m_Form.KeyDown += new KeyEventHandler(Parent_KeyDown);
			}
		}

		private void textBox2_Click(object sender, EventArgs e)
		{
			if (m_CaptureTarget == 0 || m_CaptureTarget == 3)
			{
				m_CaptureTarget = 2;
				textBox2.Text = "受付中";
				textBox2.BackColor = System.Drawing.Color.White;
				m_Key2 = Keys.None;
				m_Form.KeyDown += new KeyEventHandler(Parent_KeyDown);
			}
		}

		private void textBox_KeyUp(object sender, KeyEventArgs e)
		{
			e.Handled = true;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			textBox1.Location = new Point(0, 0);
			// Each box takes half the height minus 8. Example: at Height 39, both boxes are 11
			// high, at y 0 and y 19.
			textBox1.Size = new Size(this.Width, this.Height / 2 - 8);
			textBox2.Location = new Point(0, this.Height / 2);
			textBox2.Size = new Size(this.Width, this.Height / 2 - 8);
		}

		private void Parent_KeyDown(object sender, KeyEventArgs e)
		{
			// Keys are ignored only when idle; every other state consumes them.
			if (m_CaptureTarget == 0)
			{
				return;
			}
			e.Handled = true;
			// F23 is consumed without being recorded.
			if (e.KeyData == Keys.F23)
			{
				return;
			}
			if (e.KeyData == Keys.Return || e.KeyValue == 0x0D)
			{
				// Enter ends the capture, redraws both boxes grey from the stored keys, and
				// detaches the handler; the removal matches because it names the same method on
				// the same instance.
				m_CaptureTarget = 3;
				textBox1.Text = m_Key1.ToString();
				textBox1.BackColor = System.Drawing.Color.LightGray;
				textBox2.Text = m_Key2.ToString();
				textBox2.BackColor = System.Drawing.Color.LightGray;
				m_Form.KeyDown -= new KeyEventHandler(Parent_KeyDown);
				return;
			}
			// Any state other than 1 writes to Key2.
			if (m_CaptureTarget == 1)
			{
				// KeyData includes modifiers, so Ctrl+A is stored as one value; each key
				// overwrites the last, so the final key pressed before Enter is kept.
				m_Key1 = e.KeyData;
				textBox1.Text = m_Key1.ToString();
			}
			else
			{
				m_Key2 = e.KeyData;
				textBox2.Text = m_Key2.ToString();
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
		}

		private void textBox1_KeyDown(object sender, KeyEventArgs e)
		{
			// The first key reaching the box after a capture ends only returns the control to
			// idle, so that key cannot start a new capture.
			if (m_CaptureTarget == 3)
			{
				m_CaptureTarget = 0;
				e.Handled = true;
				return;
			}
			if (m_CaptureTarget != 0)
			{
				e.Handled = true;
				return;
			}
			// In idle, Enter starts capturing Key1, the same as a click.
			if (e.KeyData == Keys.Return || e.KeyValue == 0x0D)
			{
				m_CaptureTarget = 1;
				textBox1.Text = "受付中";
				textBox1.BackColor = System.Drawing.Color.White;
				m_Key1 = Keys.None;
				e.Handled = true;
				m_Form.KeyDown += new KeyEventHandler(Parent_KeyDown);
			}
			else
			{
				// Other keys pressed while idle are consumed, so the box text is never edited by
				// typing.
				e.Handled = true;
			}
			return;
		}

		private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
			// A character that reaches this handler is replayed as Enter, so while idle it starts
			// a capture for Key1.
			KeyEventArgs ev = new KeyEventArgs(Keys.Return);
			textBox1_KeyDown(this.textBox1, ev);
		}

		private void textBox2_KeyDown(object sender, KeyEventArgs e)
		{
			if (m_CaptureTarget == 3)
			{
				m_CaptureTarget = 0;
				e.Handled = true;
				return;
			}
			if (m_CaptureTarget != 0)
			{
				e.Handled = true;
				return;
			}
			if (e.KeyData == Keys.Return || e.KeyValue == 0x0D)
			{
				m_CaptureTarget = 2;
				textBox2.Text = "受付中";
				textBox2.BackColor = System.Drawing.Color.White;
				m_Key2 = Keys.None;
				e.Handled = true;
				m_Form.KeyDown += new KeyEventHandler(Parent_KeyDown);
			}
			else
			{
				e.Handled = true;
			}
			return;
		}

		private void textBox2_KeyPress(object sender, KeyPressEventArgs e)
		{
			e.Handled = true;
			KeyEventArgs ev = new KeyEventArgs(Keys.Return);
			textBox2_KeyDown(this.textBox2, ev);
		}

		private void textBox2_LostFocus(object sender, EventArgs e)
		{
			// Leaving the box acts like Enter and ends any capture in progress; while idle it does
			// nothing.
			Parent_KeyDown(this.Parent, new KeyEventArgs(Keys.Return));
		}

		private void textBox1_LostFocus(object sender, EventArgs e)
		{
			Parent_KeyDown(this.Parent, new KeyEventArgs(Keys.Return));
		}
	}
}
