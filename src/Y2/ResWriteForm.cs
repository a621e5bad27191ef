/*
 * A form for composing and posting a reply to a thread, with name, mail and body boxes and a menu
 * for sage, clipboard and clearing actions. Info must be set before Write is chosen. WriteRes
 * fills a default name and loads a saved hidden field, then calls WriteResInternal in a loop that
 * repeats the POST while it returns true, carrying cookie, hidden field and submit label between
 * rounds by ref. Each reply page is classified by its title and its 2ch_X comment marker, and the
 * result is shown in a message box. The main form is hidden while this form is active and shown
 * again when it closes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Text;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Lorvotor.Common;
using Lorvotor.Net;
using System.Net;
using System.IO;
using System.Threading;

namespace Y2
{
	/// <summary>
	/// レス書き込みフォームです
	/// </summary>
	public class ResWriteForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Read through Info by the write methods, so it must be set before Write runs.
		/// </summary>
		private ThreadInfo m_Info;
		private Y2chDat m_Dat;
		#region メンバ変数
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemWrite;
		private System.Windows.Forms.MenuItem menuItemOperate;
		private Lorvotor.Windows.TextBoxIme textBoxRes;
		private Lorvotor.Windows.TextBoxIme textBoxName;
		private Lorvotor.Windows.TextBoxIme textBoxMail;
		private Lorvotor.Windows.YLabel label1;
		private Lorvotor.Windows.YLabel label2;
		private System.Windows.Forms.MenuItem menuItemSage;
		private System.Windows.Forms.MenuItem menuItemSeparator1;
		private System.Windows.Forms.MenuItem menuItemCopy;
		private System.Windows.Forms.MenuItem menuItemCut;
		private System.Windows.Forms.MenuItem menuItemPaste;
		private System.Windows.Forms.MenuItem menuItemSeparator2;
		private System.Windows.Forms.MenuItem menuItemCancel;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItemSelectAll;
		private System.Windows.Forms.MenuItem menuItemDeleteAll;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		/// <summary>
		/// ResWriteForm のインスタンスを初期化します。
		/// </summary>
		public ResWriteForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// 追加機のコードはこの下にある。
			Font font = _2chManager.Instance.Config.Font;
			// The configured font is applied to all five controls; OnResize applies it again.
			label1.Font = font;
			label2.Font = font;
			textBoxMail.Font = font;
			textBoxName.Font = font;
			textBoxRes.Font = font;
		}

		#region プロパティ
		public string ResText
		{
			set{
				textBoxRes.Text = value;
				// Moves the caret to the end; a successful post sets this to "" to clear the body.
				textBoxRes.SelectionStart = textBoxRes.Text.Length;
			}
			get{
				return textBoxRes.Text;
			}
		}

		public ThreadInfo Info
		{
			set{m_Info = value;}
			get{return m_Info;}
		}

		public Y2chDat Dat
		{
			set{m_Dat = value;}
			get{return m_Dat;}
		}
		/// <summary>
		/// Returns null when none of the three boxes has focus, and the clipboard handlers then do
		/// nothing.
		/// </summary>
		private TextBoxIme FocusedTextBox
		{
			get
			{
				if(textBoxName.Focused)
					return textBoxName;

				if(textBoxMail.Focused)
					return textBoxMail;

				if(textBoxRes.Focused)
					return textBoxRes;

				return null;
			}
		}
		#endregion

		#region Form 派生ｂ
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// Layout example: if the name box is 20 high, each row is 22; in a 176x180 client the
			// body box is 134 high at y 45, and the name and mail boxes are 176 - xmargine - 2
			// wide.
			SuspendLayout();
			Font font = _2chManager.Instance.Config.Font;

			label1.Font = font;
			label2.Font = font;
			textBoxMail.Font = font;
			textBoxName.Font = font;
			textBoxRes.Font = font;

			TextMeasure measure = TextMeasure.GetMeasure(font);
			int oneLineHeight = textBoxName.Height+2;
			// Both labels take the measured width of label1's text plus a space, so the two boxes
			// line up.
			int xmargine = measure.MeasureString(label1.Text + " ");

			label1.Height = oneLineHeight;
			label2.Height = oneLineHeight;
			label1.Width = xmargine;
			label2.Width = xmargine;
			textBoxName.Width = this.ClientSize.Width - xmargine - 2;
			textBoxMail.Width = this.ClientSize.Width - xmargine - 2;

			textBoxRes.Width = this.ClientSize.Width - 2;
			textBoxRes.Height = this.ClientSize.Height - oneLineHeight * 2 - 2;

			label1.Location = new Point(0,0);
			label2.Location = new Point(0,oneLineHeight);
			textBoxName.Location = new Point(xmargine + 1,1);
			textBoxMail.Location = new Point(xmargine + 1,oneLineHeight + 1);
			textBoxRes.Location = new Point(1,oneLineHeight*2 + 1);
			ResumeLayout();
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated (e);
			// OnClosed shows the main form again before the base handler runs.
			MainForm.GetInstance().Visible = false;
		}
		protected override void OnClosed(EventArgs e)
		{
			MainForm.GetInstance().Visible = true;
			base.OnClosed (e);
		}
		#endregion

		#region メニューイベント
		private void menuItemWrite_Click(object sender, System.EventArgs e)
		{
			// The form is disabled during the blocking post, so no second Write or edit can start.
			// DialogResult becomes OK once WriteRes returns, whatever the outcome, which closes
			// the form when it was shown with ShowDialog.
			this.Enabled = false;
			WriteRes(Info, textBoxName.Text, textBoxMail.Text, textBoxRes.Text);
			this.Enabled = true;
			DialogResult = DialogResult.OK;
		}

		private void menuItemCancel_Click(object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void menuItemOperate_Popup(object sender, System.EventArgs e)
		{
			// The item is checked and disabled exactly when the mail box holds "sage", so a click
			// only ever sets it.
			menuItemSage.Checked = textBoxMail.Text.Equals("sage");
			menuItemSage.Enabled = !textBoxMail.Text.Equals("sage");

			IDataObject data = Clipboard.GetDataObject();
			// An empty clipboard (no data object) or one that holds no text disables Paste.
			string str = data == null ? null : (string)data.GetData(typeof(string));

			TextBoxIme tb = FocusedTextBox;
			string selStr = "";
			if(tb != null)
				selStr = tb.SelectedText;

			// Copy and Cut need a selection in the focused box.
			menuItemCopy.Enabled = (!string.IsNullOrEmpty(selStr));
			menuItemCut.Enabled = (!string.IsNullOrEmpty(selStr));
			menuItemPaste.Enabled = !string.IsNullOrEmpty(str);
		}


		private void menuItemSage_Click(object sender, System.EventArgs e)
		{
			textBoxMail.Text = "sage";
		}

		private void menuItemCopy_Click(object sender, System.EventArgs e)
		{
			TextBoxIme tb = FocusedTextBox;
			if(tb == null) return;
			string str = tb.SelectedText;
			if(!string.IsNullOrEmpty(str))
				Clipboard.SetDataObject(str);
		}

		private void menuItemCut_Click(object sender, System.EventArgs e)
		{
			TextBoxIme tb = FocusedTextBox;
			if(tb == null) return;
			string str = tb.SelectedText;
			if(!string.IsNullOrEmpty(str))
				Clipboard.SetDataObject(str);
			// The selection is removed by rebuilding Text: "abcdef" with start 2 and length 2
			// becomes "abef".
			tb.Text = tb.Text.Substring(0, tb.SelectionStart) + tb.Text.Substring(tb.SelectionStart + tb.SelectionLength);
		}

		private void menuItemPaste_Click(object sender, System.EventArgs e)
		{
			TextBoxIme tb = FocusedTextBox;
			if(tb == null) return;

			IDataObject data = Clipboard.GetDataObject();
			string _str = data == null ? null : (string)data.GetData(typeof(string));
			if(_str == null) return;

			// The paste replaces the selection and puts the caret after it: "abef" with caret 2
			// and "XY" pasted becomes "abXYef" with caret 4.
			string _pre = tb.Text.Substring(0, tb.SelectionStart);
			string _pos = tb.Text.Substring(tb.SelectionStart + tb.SelectionLength);
			tb.Text = _pre + _str + _pos;
			tb.SelectionStart = _pre.Length + _str.Length;
		}

		private void menuItemDeleteLine_Click(object sender, System.EventArgs e)
		{
			// Removes every line the selection touches, with its trailing newline: for
			// "ab\ncd\nef" with the caret at 4, start is 3 and end is 6, leaving "ab\nef" with the
			// caret at 3.
			string str = textBoxRes.Text;
			if(string.IsNullOrEmpty(str)) return;

			int start = str.LastIndexOf('\n', textBoxRes.SelectionStart);
			if(start < 0)
				start = 0;
			else
				start++;

			int end = str.IndexOf('\n',textBoxRes.SelectionStart + textBoxRes.SelectionLength);
			if(end < 0)
				end = str.Length;
			else
				end++;

			if(end > 0)
			{
				string strAfter = str.Substring(0,start) + str.Substring(end);
				textBoxRes.Text = strAfter;
				textBoxRes.Select(start, 0);
			}
		}

		private void menuItemSelectAll_Click(object sender, System.EventArgs e)
		{
			textBoxRes.SelectAll();
		}

		private void menuItemDeleteAll_Click(object sender, System.EventArgs e)
		{
			textBoxRes.Text = "";
		}
		private void menuItemDeleteToEnd_Click(object sender, System.EventArgs e)
		{
			// Keeps only the text before the caret; with the caret at 0 nothing changes.
			if(textBoxRes.SelectionStart > 0)
			{
				textBoxRes.Text = textBoxRes.Text.Substring(0, textBoxRes.SelectionStart);
				textBoxRes.SelectionStart = textBoxRes.Text.Length;
			}
		}
		#endregion
		#region 書き込み
		private void WriteRes(ThreadInfo info, string name, string mail, string message)
		{
			// For boards other than MachiBbs, an empty name becomes the board's default name after
			// its settings are loaded.
			if(string.IsNullOrEmpty(name) && !Info.BoardInfo.IsMachiBbs)
			{
				info.LoadSettingTxt();
				name = info.NoNameName;
			}
			string cookie = "";
			string hidden = info.ReadFile("HIDDEN.TXT", true);
			string submit = "書き込む";
			try
			{
				// The loop has no body: each true return means post again with the updated cookie,
				// hidden field and submit label.
				while(WriteResInternal(info, name, mail, message, ref cookie, ref hidden, ref submit))
				{
				}
			}
			catch(Exception ex)
			{
				// On any exception the wait cursor is reset, the message gets the WebException
				// status name and number, and the saved hidden field is removed.
				if(System.Windows.Forms.Cursor.Current == System.Windows.Forms.Cursors.WaitCursor)
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
				}
				string msg = ex.ToString();
				if(ex is System.Net.WebException)
				{
					msg += ((System.Net.WebException)ex).Status.ToString();
					msg += ((int)((System.Net.WebException)ex).Status).ToString();

				}
				System.Windows.Forms.MessageBox.Show(msg,"書き込み失敗");
				info.RemoveFile("HIDDEN.TXT");
			}
		}

		private bool WriteResInternal(ThreadInfo info, string name, string mail, string message, ref string cookie, ref string hidden, ref string submit)
		{

			// MachiBbs boards use other field names; time is fixed at 1, and every value is
			// URL-encoded as MS932 bytes.
			string data = "bbs={0}&key={1}&time={2}&submit={3}&FROM={4}&mail={5}&MESSAGE={6}";
			if (info.BoardInfo.IsMachiBbs)
			{
				data = "BBS={0}&KEY={1}&TIME={2}&submit={3}&NAME={4}&MAIL={5}&MESSAGE={6}";
			}
			data = string.Format(data,
				Info.BoardInfo.BoardKey,
				Info.ThreadKey,
				1,
				StrUtil.EncodeUrl(submit, _2chManager.MS932),
				StrUtil.EncodeUrl(name, _2chManager.MS932),
				StrUtil.EncodeUrl(mail, _2chManager.MS932),
				StrUtil.EncodeUrl(message, _2chManager.MS932));
			if(_2chManager.Instance.Config.MaruUse)
			{
				// The session is refreshed before each post, and sid is appended only when it is
				// non-empty.
				_2chManager.Instance.UpdateMaruSession(false, false);
				string sid = _2chManager.Instance.MaruSession;
				if(!string.IsNullOrEmpty(sid))
					data += string.Format("&sid={0}", StrUtil.EncodeUrl(sid, _2chManager.MS932));
			}
			if(!string.IsNullOrEmpty(hidden))
				data = data + "&" + hidden;

			byte[] postBytes = Encoding.ASCII.GetBytes(data);
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Info.WriteUrl);
			request.Method = "POST";
			request.UserAgent = _2chManager.USER_AGENT;
			request.Referer = Info.BoardInfo.Url;
			request.KeepAlive = false;
			// ContentLength matches the ASCII byte count of the body that is written.
			request.ContentLength = postBytes.Length;
			request.AllowWriteStreamBuffering = true;
			if(!string.IsNullOrEmpty(cookie))
				request.Headers.Add("Cookie", cookie);

			Stream reqStream = request.GetRequestStream();
			reqStream.Write(postBytes, 0, postBytes.Length);
			reqStream.Close();

			Cursor.Current = Cursors.WaitCursor;
			NetUtil.ConnectForUrl(Info.BoardInfo.Url);
			HttpWebResponse response = (HttpWebResponse)request.GetResponse();
			Cursor.Current = Cursors.Default;

			string[] setCookies = response.Headers.GetValues("Set-Cookie");
			if(setCookies != null && setCookies.Length > 0)
			{
				// Cookies parsed from this response are appended to the ones carried between
				// rounds.
				string newCookie = HttpUtility.ParseCookie(setCookies);
				if(newCookie != null)
					cookie = cookie + newCookie;
			}

			// An empty, unchunked reply that set cookies returns true to post again with them;
			// without cookies it is a failure and the saved hidden field is removed.
			if(response.ContentLength <= 0L && !IsChunk(response))
			{
				response.Close();
				if(setCookies != null && setCookies.Length > 0)
					return true;
				MessageBox.Show("なんか書き込めなかった", "書き込み結果を受け取れなかった。");
				info.RemoveFile("HIDDEN.TXT");
				return false;
			}

			// The buffer is 1 MiB; an unknown length, such as a chunked reply, reads up to the
			// buffer size.
			byte[] recvBytes = new byte[1024 * 1024];
			Stream srcStream = response.GetResponseStream();
			int recvSize = (int)response.ContentLength;
			if(recvSize < 0)
			{
				recvSize = recvBytes.Length;
			}
			int totalReadSize = 0;
			bool received = false;
			StopWatch sw = new StopWatch();
			sw.Start();
			// Reads until the declared length arrives or the stream ends, sleeping 200 ms between
			// partial reads, and gives up once the StopWatch passes 30000.
			do
			{
				int readSize = srcStream.Read(recvBytes, totalReadSize, recvSize - totalReadSize);
				totalReadSize += readSize;
				if(totalReadSize >= recvSize || readSize == 0)
				{
					received = true;
					break;
				}
				Thread.Sleep(200);
			} while(sw.Elapsed <= 30000);
			if(!received)
			{
				MessageBox.Show("受信失敗した。" , "通信エラー");
				return false;
			}
			srcStream.Close();
			response.Close();
			if(totalReadSize <= 0)
			{
				MessageBox.Show("受信失敗した。" , "通信エラー");
				return false;
			}

			// Title and body tags are searched in lower case, then upper case. The body keeps the
			// '>' of its opening tag, and ConvertBody drops it.
			string res = _2chManager.MS932.GetString(recvBytes, 0, totalReadSize);
			string subject = StrUtil.GetCenterWord(res, "<title>", "</title>", false);
			if(string.IsNullOrEmpty(subject))
				subject = StrUtil.GetCenterWord(res, "<TITLE>", "</TITLE>", false);
			string x2ch = StrUtil.GetCenterWord(res, "<!-- 2ch_X:", " -->", false);
			string body = StrUtil.GetCenterWord(res, "<body", "</body>", false);
			if(string.IsNullOrEmpty(body))
				body = StrUtil.GetCenterWord(res, "<BODY", "</BODY>", false);
			if(!string.IsNullOrEmpty(body))
				body = body.Substring(body.IndexOf('>'));

			// Pages are checked in order: success, error, busy, confirm, check, unknown. On
			// success the hidden field is saved for the next post and the body box is cleared.
			if(subject.IndexOf("書きこみました") >= 0 || subject.IndexOf("まちBBS会議室") >= 0 || x2ch == "true" || x2ch == "false")
			{
				info.WriteFile("HIDDEN.TXT", hidden);
				ResText = "";
				return false;
			}
			if(subject.IndexOf("ＥＲＲＯＲ") >= 0 || x2ch == "error")
			{
				string text = ConvertBody(body);
				System.Windows.Forms.MessageBox.Show(text,"ＥＲＲＯＲ");
				return false;
			}
			if(subject.IndexOf("お茶でも") >= 0)
			{
				string text = ConvertBody(body);
				System.Windows.Forms.MessageBox.Show(text , "お茶でも飲んでて");
				return false;
			}
			if(subject.IndexOf("書き込み確認") >= 0 || x2ch == "cookie")
			{
				// The last hidden input on the page is used; its name and value come from
				// double-quoted attributes, and both must be non-empty to replace hidden.
				int start = res.LastIndexOf("<input type=hidden ");
				if(start >= 0)
				{
					start += "<input type=hidden ".Length;
					int end = res.IndexOf('>', start);
					if(end > 0)
					{
						string tag = res.Substring(start, end - start);
						string hiddenName = StrUtil.GetCenterWord(tag, "name=\"", "\"", false);
						string hiddenValue = StrUtil.GetCenterWord(tag, "value=\"", "\"", false);
						if(!string.IsNullOrEmpty(hiddenName) && !string.IsNullOrEmpty(hiddenValue))
							hidden = hiddenName + "=" + hiddenValue;
					}
				}
				string submitText = StrUtil.GetCenterWord(res, "<input type=submit value=\"", "\"", false);
				if(!string.IsNullOrEmpty(submitText))
					submit = submitText;

				string text = ConvertBody(body);
				DialogResult dr = System.Windows.Forms.MessageBox.Show(text,
										submit,
										System.Windows.Forms.MessageBoxButtons.YesNo,
										System.Windows.Forms.MessageBoxIcon.Question,
										System.Windows.Forms.MessageBoxDefaultButton.Button1);
				// Yes returns true, so WriteRes posts again with the new hidden field and submit
				// label.
				if(dr == System.Windows.Forms.DialogResult.Yes)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			if(x2ch == "check")
			{
				string text = ConvertBody(body);
				System.Windows.Forms.MessageBox.Show(text , "書き込み警告");
				return false;
			}

			string errText = ConvertBody(body);
			System.Windows.Forms.MessageBox.Show("なんか書き込めなかった" + errText, "謎のエラー");
			return false;
		}

		private bool IsChunk(HttpWebResponse res)
		{
			// True when any Transfer-Encoding value is exactly "chunked"; the match is
			// case-sensitive.
			string[] encoding = res.Headers.GetValues("Transfer-Encoding");
			if(encoding == null)
				return false;
			foreach(string str in encoding)
			{
				if(str.Equals("chunked"))
					return true;
			}
			return false;
		}

		private string ConvertBody(string body)
		{
			// Each <br> becomes CRLF, then everything from '<' to '>' is dropped, so
			// "a<br><b>x</b>" gives "a\r\nx" before HtmlDecode.
			body = body.Replace("<br>","\r\n");
			StringBuilder builder = new StringBuilder(body.Length);
			bool inTable=false;
			foreach(char c in body)
			{
				if(c=='<')
					inTable = true;
				else if(c=='>')
					inTable = false;
				else if(!inTable)
					builder.Append(c);
			}
			return HttpUtility.HtmlDecode(builder.ToString());
		}
		#endregion

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes designer components only when called from Dispose().
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemWrite = new System.Windows.Forms.MenuItem();
			this.menuItemOperate = new System.Windows.Forms.MenuItem();
			this.menuItemSage = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuItemCopy = new System.Windows.Forms.MenuItem();
			this.menuItemCut = new System.Windows.Forms.MenuItem();
			this.menuItemPaste = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItemSelectAll = new System.Windows.Forms.MenuItem();
			this.menuItemDeleteAll = new System.Windows.Forms.MenuItem();
			this.menuItemSeparator2 = new System.Windows.Forms.MenuItem();
			this.menuItemCancel = new System.Windows.Forms.MenuItem();
			this.label2 = new Lorvotor.Windows.YLabel();
			this.label1 = new Lorvotor.Windows.YLabel();
			this.textBoxName = new Lorvotor.Windows.TextBoxIme();
			this.textBoxMail = new Lorvotor.Windows.TextBoxIme();
			this.textBoxRes = new Lorvotor.Windows.TextBoxIme();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItemWrite);
			this.mainMenu1.MenuItems.Add(this.menuItemOperate);
			// 
			// menuItemWrite
			// 
			this.menuItemWrite.Text = "書き込む";
			this.menuItemWrite.Click += new System.EventHandler(this.menuItemWrite_Click);
			// 
			// menuItemOperate
			// 
			this.menuItemOperate.MenuItems.Add(this.menuItemSage);
			this.menuItemOperate.MenuItems.Add(this.menuItemSeparator1);
			this.menuItemOperate.MenuItems.Add(this.menuItemCopy);
			this.menuItemOperate.MenuItems.Add(this.menuItemCut);
			this.menuItemOperate.MenuItems.Add(this.menuItemPaste);
			this.menuItemOperate.MenuItems.Add(this.menuItem2);
			this.menuItemOperate.MenuItems.Add(this.menuItemSelectAll);
			this.menuItemOperate.MenuItems.Add(this.menuItemDeleteAll);
			this.menuItemOperate.MenuItems.Add(this.menuItemSeparator2);
			this.menuItemOperate.MenuItems.Add(this.menuItemCancel);
			this.menuItemOperate.Text = "操作";
			this.menuItemOperate.Popup += new System.EventHandler(this.menuItemOperate_Popup);
			// 
			// menuItemSage
			// 
			this.menuItemSage.Text = "sage";
			this.menuItemSage.Click += new System.EventHandler(this.menuItemSage_Click);
			// 
			// menuItemSeparator1
			// 
			this.menuItemSeparator1.Text = "-";
			// 
			// menuItemCopy
			// 
			this.menuItemCopy.Text = "コピー";
			this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
			// 
			// menuItemCut
			// 
			this.menuItemCut.Text = "カット";
			this.menuItemCut.Click += new System.EventHandler(this.menuItemCut_Click);
			// 
			// menuItemPaste
			// 
			this.menuItemPaste.Text = "ペースト";
			this.menuItemPaste.Click += new System.EventHandler(this.menuItemPaste_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Text = "-";
			// 
			// menuItemSelectAll
			// 
			this.menuItemSelectAll.Text = "全選択";
			this.menuItemSelectAll.Click += new System.EventHandler(this.menuItemSelectAll_Click);
			// 
			// menuItemDeleteAll
			// 
			this.menuItemDeleteAll.Text = "全削除";
			this.menuItemDeleteAll.Click += new System.EventHandler(this.menuItemDeleteAll_Click);
			// 
			// menuItemSeparator2
			// 
			this.menuItemSeparator2.Text = "-";
			// 
			// menuItemCancel
			// 
			this.menuItemCancel.Text = "キャンセル";
			this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);
			// 
			// label2
			// 
			this.label2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.label2.Location = new System.Drawing.Point(0, 22);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(78, 22);
			this.label2.TabIndex = 0;
			this.label2.Text = "Mail";
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(78, 22);
			this.label1.TabIndex = 1;
			this.label1.Text = "Name";
			// 
			// textBoxName
			// 
			this.textBoxName.Location = new System.Drawing.Point(84, 0);
			this.textBoxName.MaxLength = 32;
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new System.Drawing.Size(92, 22);
			this.textBoxName.TabIndex = 1;
			// 
			// textBoxMail
			// 
			this.textBoxMail.Location = new System.Drawing.Point(84, 28);
			this.textBoxMail.MaxLength = 32;
			this.textBoxMail.Name = "textBoxMail";
			this.textBoxMail.Size = new System.Drawing.Size(92, 22);
			this.textBoxMail.TabIndex = 2;
			this.textBoxMail.Text = "sage";
			// 
			// textBoxRes
			// 
			this.textBoxRes.AcceptsReturn = true;
			this.textBoxRes.Location = new System.Drawing.Point(0, 78);
			this.textBoxRes.MaxLength = 1024;
			this.textBoxRes.Multiline = true;
			this.textBoxRes.Name = "textBoxRes";
			this.textBoxRes.Size = new System.Drawing.Size(176, 102);
			this.textBoxRes.TabIndex = 0;
			// 
			// ResWriteForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(176, 180);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.textBoxMail);
			this.Controls.Add(this.textBoxRes);
			this.Menu = this.mainMenu1;
			this.Name = "ResWriteForm";
			this.Text = "レス書き込み";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
