/*
 * Test form that reads one dat file from a fixed path, shows its raw bytes in a Y2chBox, and times
 * the box's line painting and line lookup from the Test menu. It also keeps two ways of splitting
 * the dat into list items and several ways of drawing fixed text. Parse1 scans the byte buffer,
 * and Parse2 decodes it with MS932 first. The DrawTest methods each take a PaintInfo that supplies
 * the device context and brushes.
 */
using System;
using System.Windows.Forms;
using Lorvotor.Windows;
using Lorvotor.Common;
using Lorvotor._2ch;

namespace Y2
{
	public class TestForm : Lorvotor.Windows.Y2FormBase
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Panel panel1;
		private Lorvotor.Windows.Y2chBox y2chBox1;

		public TestForm()
		{
			InitializeComponent();

			// This keeps the face name set by the base form but forces the size to 7.
			this.Font = new System.Drawing.Font(this.Font.Name, 7, System.Drawing.FontStyle.Regular);

			// The same file is read twice: as raw bytes for the box and the parsers, and as
			// MS932-decoded text into m_Dat2.
			m_Dat = Util.ReadFile(@"\Program Files\1228200050.dat");
			m_Dat2 = Util.ReadTextFile(@"\Program Files\1228200050.dat", _2chManager.MS932);

			_2chManager.Instance.Initialize();
			this.y2chBox1.Font = this.Font;
			this.y2chBox1.Update(this.Font);
			this.y2chBox1.Clear();
			// The whole byte buffer is appended, from offset 0 to its length.
			this.y2chBox1.AppendDat(m_Dat, 0, m_Dat.Length);
		}

		byte[] m_Dat;
		private string m_Dat2 = "";
		private readonly string test_string = "あいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\nあいうえおあいうえお\r\n";
		private readonly string test_string2 = "あいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\nあいうえおあいうえお\n";

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			Y2chDat d = this.y2chBox1.Dat;
			Lorvotor.Windows.PaintInfoEx p = new PaintInfoEx(y2chBox1.m_Internal);

			StopWatch sw = new StopWatch();

			sw.Start();
			for (int i = 0; i < 1000; i++)
			{
				this.y2chBox1.m_Internal.PaintLine(p, i, 0, false);
			}
			sw.Stop(true, "SHOW:");
			sw.Start();
			for (int i = 0; i < 1000; i++)
			{
				this.y2chBox1.Dat.GetShowLine(i);
			}
			sw.Stop(true, "PAINT:");

			// The queued commands are cleared before the PaintInfo is disposed.
			p.m_Commands.Clear();
			p.Dispose();
		}

		private void Parse1()
		{
			// Each line is the span from offset up to the byte before the next '\n'. The counter
			// no advances only when ParseLine returns an item. Example: for "ab\ncd", the first
			// line is start 0, end 1, and offset becomes 3. The next search finds no newline and
			// returns, so "cd" is never parsed.
			int offset = 0;
			int no = 1;
			int i;
			for (; ; )
			{
				i = Array.IndexOf(this.m_Dat, (byte)'\n', offset, this.m_Dat.Length - offset);
				if (i < 0)
				{
					return;
				}
				int start = offset;
				int end = i - 1;
				YListViewItem s = this.ParseLine(no, this.m_Dat, start, end);
				if (s != null)
				{
					no++;
				}
				offset = i + 1;
				// This stops when the newline was the final byte, so IndexOf is never called with
				// a start past the buffer.
				if (offset >= this.m_Dat.Length)
				{
					break;
				}
			}
		}

		// 文字列としてパースするようにしてみた
		private void Parse2()
		{
			int no = 1;
			// The whole buffer is decoded before splitting, and each piece keeps any trailing
			// '\r'. The empty piece after a final '\n' yields null and does not advance no.
			string m1 = _2chManager.MS932.GetString(m_Dat, 0, m_Dat.Length);
			string[] lines = m1.Split(new char[]{'\n'});
			foreach (string s in lines)
			{
				YListViewItem ss = this.ParseLine2(no, s);
				if (ss != null)
				{
					no++;
				}
			}
		}

		public YListViewItem ParseLine2(int no, string line)
		{
			if (string.IsNullOrEmpty(line))
			{
				return null;
			}
			// The name ends at the first '.', and the email runs from the first '>' found at least
			// four characters after that dot up to the last '('. The date lies between the last
			// '(' and the last ')'. Example: for "n.abc>m(d)", i2=1, i3=5, i4=7 and i5=9, so the
			// email is "m" and the date is "d".
			int i2 = line.IndexOf('.');
			int i3 = line.IndexOf('>', i2 + 4);
			int i4 = line.LastIndexOf('(', line.Length - 1, line.Length);
			int i5 = line.LastIndexOf(')', line.Length - 1, line.Length);
			string name = line.Substring(0, i2);
			string email = line.Substring(i3 + 1, i4 - i3 - 1);
			string date = line.Substring(i4 + 1, i5 - i4 - 1);
			YListViewItem l = new YListViewItem(no.ToString());
			l.SubItems.Add(new YListViewSubItem(email));
			l.SubItems.Add(new YListViewSubItem(date));
			return l;
		}

		// バイト配列をUnicode文字列に直接とすようにしました。
		public YListViewItem ParseLine(int no, byte[] buff, int start, int end)
		{
			// A line with no '<' gives null and is not counted.
			int i3 = ArrayUtil.IndexOfByte(buff, (byte)'<', start, end);
			if (i3 < 0)
			{
				return null;
			}
			int i4 = ArrayUtil.LastIndexOfByte(buff, (byte)'(',  start, end);
			int i5 = ArrayUtil.LastIndexOfByte(buff, (byte)')',  start, end);
			int i2 = ArrayUtil.IndexOfByte(buff, (byte)'.',  start, end);
			string name = _2chManager.MS932.GetString(buff, start, i2 - start);

			YListViewItem item = new YListViewItem(no.ToString());
			// The email text starts two bytes after '<'. Example: for "n.<>m(d)", i3=2 and i4=5,
			// so the email is GetString(buff, 4, 1), which is "m", and the date is the byte at 6,
			// which is "d".
			item.SubItems.Add(new YListViewSubItem(_2chManager.MS932.GetString(buff, i3 + 2, i4 - i3 - 2)));
			item.SubItems.Add(new YListViewSubItem(_2chManager.MS932.GetString(buff, i4 + 1, i5 - i4 - 1)));

			return item;
		}

		private void hoge1()
		{
		}

		private void DrawTest1(PaintInfo p)
		{
			// The whole client area is filled with the back colour first, then the text is drawn
			// over it.
			Lorvotor.Windows.Win32.RECT rc = Lorvotor.Windows.Win32.RECT.FromRectangle(this.ClientRectangle);
			Win32.FillRect(p.m_hDC, ref rc, p.GetBrush(this.BackColor));
			Win32.DrawTextW(p.m_hDC, test_string, test_string.Length, ref rc, (uint)0);
		}

		private void DrawTest2(PaintInfo p)
		{
			Lorvotor.Windows.Win32.RECT rc = Lorvotor.Windows.Win32.RECT.FromRectangle(this.ClientRectangle);
			// Flags 0 draw without changing rc, so rc still spans the full client rectangle
			// afterwards.
			Win32.DrawTextW(p.m_hDC, test_string, test_string.Length, ref rc, (uint)0);
			Win32.RECT rc2 = new Win32.RECT(rc.right + 1, rc.top, this.ClientRectangle.Right, rc.bottom);
			Win32.FillRect(p.m_hDC, ref rc2, p.GetBrush(this.BackColor));

		}

		private const uint ETO_OPAQUE = 0x0002;

		private void DrawTest3(PaintInfo p)
		{
			TextMeasure tm = TextMeasure.GetMeasure(this.Font);
			Lorvotor.Windows.Win32.RECT rc = Lorvotor.Windows.Win32.RECT.FromRectangle(this.ClientRectangle);
			// Each row rectangle is one font height tall.
			rc.bottom = rc.top + tm.FontHeight;
			for (int i = 0; i < 16; i++)
			{
				// With ETO_OPAQUE, each row's rectangle is filled with the DC background colour as
				// the text is drawn. Example: with FontHeight 12, the 16 rows start at y offsets
				// 0, 12, up to 180.
				Win32.ExtTextOutW(p.m_hDC, rc.left, rc.top, ETO_OPAQUE, ref rc, "あいうえおあいうえお", (uint)"あいうえおあいうえお".Length, null);
				rc.top += tm.FontHeight;
				rc.bottom += tm.FontHeight;
			}
		}

		private void DrawTest4(PaintInfo p)
		{
			TextMeasure tm = TextMeasure.GetMeasure(this.Font);
			Lorvotor.Windows.Win32.RECT rc = Lorvotor.Windows.Win32.RECT.FromRectangle(this.ClientRectangle);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on an explicit dispose, and before the base
			// form.
			if( disposing )
			{
				if (components != null) 
				{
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
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.y2chBox1 = new Lorvotor.Windows.Y2chBox();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			this.mainMenu1.MenuItems.Add(this.menuItem2);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Exit";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "Test";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// panel1
			// 
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(136, 136);
			// 
			// y2chBox1
			// 
			this.y2chBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.y2chBox1.Location = new System.Drawing.Point(0, 0);
			this.y2chBox1.Name = "y2chBox1";
			this.y2chBox1.Size = new System.Drawing.Size(240, 266);
			this.y2chBox1.TabIndex = 0;
			this.y2chBox1.Text = "y2chBox1";
			// 
			// TestForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(131F, 131F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 266);
			this.Controls.Add(this.y2chBox1);
			this.KeyPreview = true;
			this.Menu = this.mainMenu1;
			this.Name = "TestForm";
			this.Text = "TestForm";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
