using System;
using System.IO;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class ThreadViewTests
	{
		/// <summary>Moves the selection down until it stands on a word of that type and text.</summary>
		static void SelectWord(MainForm form, Y2chBox box, Y2WordType type, string text, int up = 40)
		{
			string trace = "";
			for (int i = 0; i < 80; i++)
			{
				Y2chSelectedInfo s = box.SelectedInfo;
				trace += (s == null || s.Word == null) ? "-," : s.Word.WordType + ":" + s.Word.Text + "@" + box.TopLine + ",";
				if (s != null && s.Word != null && s.Word.WordType == type && s.Word.Text.Contains(text)) return;
				App.Key(form, i < up ? Keys.Up : Keys.Down);
			}
			throw new Exception("no word " + text + " " + trace);
		}

		[Fact]
		public void ThreadLinksAnchorsIdsCopyHistoryAndLogRemoval()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				ThreadView view = form.ThreadView;
				Y2chBox box = ThreadTests.Box(view);
				ThreadInfo info = _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1700000000");
				ThreadTests.OpenThread(form, info, 4);
				Assert.Equal("Y2 【速報】テストのスレ", form.Text);

				// an anchor jumps to its post and AnchorBack returns
				SelectWord(form, box, Y2WordType.Anchor, ">>2");
				App.Key(form, Keys.Return);
				Assert.Equal(2, box.CurResNo);
				App.Key(form, Keys.Back);
				Assert.Equal(3, box.CurResNo);

				// a post number offers the replies to it
				box.JumpRes(1);
				App.Pump();
				SelectWord(form, box, Y2WordType.ResNo, "1");
				string title = null;
				App.Answer(menu => { title = menu.Text; Field<ListBox>(menu).SelectedIndex = 2; menu.DialogResult = DialogResult.OK; },
					replies => { Assert.Equal("1へのﾚｽ", replies.Text); replies.Close(); });
				App.Key(form, Keys.Return);
				Assert.Equal("1を", title);

				// an ID offers that ID's posts
				SelectWord(form, box, Y2WordType.Id, "abcd1234");
				App.Answer(menu => { Field<ListBox>(menu).SelectedIndex = 0; menu.DialogResult = DialogResult.OK; },
					posts => { Assert.Equal("ID:abcd1234のﾚｽ", posts.Text); Assert.Equal(2, ThreadTests.Box2(posts).Dat.ResNum); posts.Close(); });
				App.Key(form, Keys.Return);

				// コピー copies the current post as a quote
				box.JumpRes(3);
				App.Pump();
				App.Click(form, "menuItemCopy");
				Assert.Contains(">>3", Clipboard.GetText());
				Assert.Contains(">  二行目です", Clipboard.GetText());

				// プロパティ shows title and URL
				string property = null;
				App.Answer(f => { property = ((PropertyForm)f).Info; f.Close(); });
				App.Click(form, "menuItemProperty");
				Assert.Contains("http://news.2ch.net/test/read.cgi/newsplus/1700000000/", property);

				// a thread URL opens that thread
				box.JumpRes(4);
				App.Pump();
				SelectWord(form, box, Y2WordType.Url, "read.cgi/software", 0);
				int left = info.CurNo;
				Assert.Equal(4, left);
				App.Key(form, Keys.Return);
				Wait.Until(() => view.Info.ThreadKey == "1700000200" && box.Dat.MaxResNo == 3 && !view.Info.Downloading);

				// the 履歴 menu reopens the first thread from its saved .dat, at the last position
				MenuItem history = App.Field<MainMenu>(form, "m_MenuMain").MenuItems[0];
				App.Popup(history);
				foreach (MenuItem m in history.MenuItems) if (m.Text == "【速報】テストのスレ") m.PerformClick();
				App.Pump();
				Assert.Equal("1700000000", view.Info.ThreadKey);
				Assert.Equal(4, box.Dat.MaxResNo);
				Assert.Equal(left, box.CurResNo);

				// ログ削除 removes the log and clears the view
				App.Click(form, "menuItemRemoveLog");
				Assert.False(File.Exists(info.FilePath));
				Assert.Null(view.Info);
				App.Exit(form);
				// and the next start downloads the whole thread again
				form = App.Start();
				ThreadTests.OpenThread(form, _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1700000000"), 4);
				App.Exit(form);
			});
		}

		static T Field<T>(Form f) where T : Control
		{
			foreach (Control c in f.Controls) if (c is T) return (T)c;
			return null;
		}
	}
}
