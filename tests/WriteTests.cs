/*
 * UI tests for posting to a thread through a local test server, followed by direct checks of
 * cookie parsing and of how a server reply body is turned into plain text. Open loads a thread
 * expected to hold 2 posts. Write builds the handler that fills the write form and presses 書込.
 * Refresh updates the thread and waits until the wanted post count is reached. The handlers given
 * to App.Answer are listed in the order the dialogs are expected to appear after each click.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class WriteTests
	{
		static ThreadInfo Open(MainForm form)
		{
			// Thread 1700000100 starts with 2 posts, which is why the write tests wait for 3 and
			// then 4 after posting.
			ThreadInfo info = _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1700000100");
			ThreadTests.OpenThread(form, info, 2);
			return info;
		}

		/// <summary>An answer that types into the write form and presses 書込.</summary>
		static Action<Form> Write(string name, string text, Action<ResWriteForm> more = null)
		{
			return f =>
			{
				App.Field<TextBoxIme>(f, "textBoxName").Text = name;
				App.Field<TextBoxIme>(f, "textBoxRes").Text = text;
				// more runs after name and body are filled but before 書込, so it can still change
				// the body or tick options.
				if (more != null) more((ResWriteForm)f);
				App.Field<MenuItem>(f, "menuItemWrite").PerformClick();
			};
		}

		static void Refresh(MainForm form, ThreadInfo info, int posts)
		{
			App.Click(form, "menuItemUpdate");
			// Waits on both conditions, so it returns only once the update is over and the dat
			// holds the expected number of posts.
			Wait.Until(() => !info.Downloading && ThreadTests.Box(form.ThreadView).Dat.MaxResNo == posts);
		}

		[Fact]
		public void PostAfterConfirmationShowsUpAndTheNextPostGoesThroughAtOnce()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				ThreadInfo info = Open(form);
				string title = null, confirm = null;
				// The first handler serves the write form and the second serves the confirmation
				// box, which is answered Yes.
				App.Answer(Write("", "書き込みテスト\r\n二行目 <b>", f =>
					{
						title = f.Text;
						TextBoxIme res = App.Field<TextBoxIme>(f, "textBoxRes");
						App.Field<MenuItem>(f, "menuItemDeleteAll").PerformClick();
						Assert.Equal("", res.Text);
						// with nothing copied 操作 opens with 貼り付け disabled; copied text enables it
						MenuItem operate = App.Field<MenuItem>(f, "menuItemOperate"), paste = App.Field<MenuItem>(f, "menuItemPaste");
						Clipboard.Clear();
						App.Popup(operate);
						Assert.False(paste.Enabled);
						Clipboard.SetText("paste");
						App.Popup(operate);
						Assert.True(paste.Enabled);
						res.Focus();
						paste.PerformClick();
						Assert.Equal("paste", res.Text);
						// The body is set back after the paste check, so the posted text is the
						// intended two lines and not "paste".
						res.Text = "書き込みテスト\r\n二行目 <b>";
						App.Field<MenuItem>(f, "menuItemSage").PerformClick();
					}),
					box => { confirm = box.Text; box.DialogResult = DialogResult.Yes; });
				App.Click(form, "menuItemWrite");
				Assert.Equal("『雑談スレ その２』に書込!", title);
				Assert.Equal("上記全てを承諾して書き込む", confirm);
				// After a successful post the kept write form's body is emptied.
				Assert.Equal("", App.Field<ResWriteForm>(form.ThreadView, "m_ResWriteForm").ResText);
				// the kept write form no longer names the main form as its owner (its finalizer would reach it)
				Assert.Null(App.Field<ResWriteForm>(form.ThreadView, "m_ResWriteForm").Owner);
				Refresh(form, info, 3);
				Y2chRes posted = ThreadTests.Box(form.ThreadView).Dat.GetRes(3);
				Assert.Equal("名無しさん@お腹いっぱい。", posted.Name);
				Assert.Equal("sage", posted.Mail);
				Assert.NotEqual("", posted.Id);

				// the hidden field was kept: no confirmation this time
				App.Answer(Write("コテ", "二回目"));
				App.Click(form, "menuItemWrite");
				Refresh(form, info, 4);
				Assert.Equal("コテ", ThreadTests.Box(form.ThreadView).Dat.GetRes(4).Name);
				App.Exit(form);
			});
		}

		[Fact]
		public void EmptyPostIsRefusedWithTheServersErrorAndConfirmationNoPostsNothing()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				ThreadInfo info = Open(form);
				bool asked = false;
				// Answering No to the confirmation must post nothing, so the later update still
				// shows 2 posts.
				App.Answer(Write("", "いいえ"), box => { asked = true; box.DialogResult = DialogResult.No; });
				App.Click(form, "menuItemWrite");
				Assert.True(asked);
				string error = null;
				// An empty body gets past confirmation, and the server's error box is read as its
				// title and message joined by ":".
				App.Answer(Write("", ""), box => { box.DialogResult = DialogResult.Yes; },
					box => { error = box.Text + ":" + App.MessageText(box); box.Close(); });
				App.Click(form, "menuItemWrite");
				Assert.Equal("ＥＲＲＯＲ:ＥＲＲＯＲ：本文がありません！", error);
				// the kept write form lets go of the boxes it showed (their finalizers would reach it)
				Assert.Empty(App.Field<ResWriteForm>(form.ThreadView, "m_ResWriteForm").OwnedForms);
				App.Click(form, "menuItemUpdate");
				// The status message reporting that no one has written is what signals that the
				// update found nothing new.
				Wait.Until(() => !info.Downloading && App.Message(form).Contains("誰も書いてない"));
				Assert.Equal(2, ThreadTests.Box(form.ThreadView).Dat.MaxResNo);
				App.Exit(form);
			});
		}

		[Fact]
		public void ParseCookieKeepsNameValuePairsAndSkipsAttributes()
		{
			// Each pair comes out as "name=value; ", and the value x=y keeps its inner '='. The
			// path and expires attributes are dropped.
			Assert.Equal("PON=abc; HAP=x=y; ", HttpUtility.ParseCookie(new[] { "PON=abc; path=/", "HAP=x=y; expires=Thu, 01-Jan-2030 00:00:00 GMT; path=/" }));
			Assert.Equal("a=1; ", HttpUtility.ParseCookie(new[] { "a=1", "expires=Thu", " 01-Jan-2030 00:00:00 GMT; path=/" }));
			// When no element yields a pair, the result is null rather than an empty string.
			Assert.Null(HttpUtility.ParseCookie(new[] { "", "novalue" }));
		}

		[Fact]
		public void ConvertBodyTurnsBreaksIntoLinesAndDropsTags()
		{
			App.Ui(() =>
			{
				App.Fresh();
				Lorvotor.Common.TextMeasure.Initialize(_2chManager.Instance.Config.LogPath);
				ResWriteForm form = new ResWriteForm();
				// ConvertBody is private, so it is called through reflection on a bare form.
				string text = (string)typeof(ResWriteForm).GetMethod("ConvertBody", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.Invoke(form, new object[] { ">ＥＲＲＯＲ：<b>本文</b>がありません！<br>&lt;戻る&gt;" });
				// The leading '>' and the tags go, <br> becomes CRLF, and the &lt;/&gt; entities
				// turn into < and >.
				Assert.Equal("ＥＲＲＯＲ：本文がありません！\r\n<戻る>", text);
				form.Dispose();
			});
		}
	}
}
