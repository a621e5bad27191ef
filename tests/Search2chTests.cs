/*
 * Tests the search dialog and the parsing of search results. The Search helper makes an answer for
 * the modal dialog. It checks that Search is disabled while the keyword is empty, types the word,
 * picks a sort and clicks Search. The first test runs a search with no hits and then two sorted
 * searches, and opens a hit as a thread. The other tests parse a results page and thread URLs
 * against a menu written to bbsmenu.html just before.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class Search2chTests
	{
		/// <summary>
		/// The sort is an index into the dialog's combo box: 1 sends SORT=NPOSTS and 2 sends
		/// SORT=CREATED. The optional after step runs once the search is done.
		/// </summary>
		static Action<Form> Search(string keyword, int sort, Action<Form> after = null)
		{
			return f =>
			{
				MenuItem search = App.Field<MenuItem>(f, "menuItemSearch");
				App.Field<TextBoxIme>(f, "textBoxIme1").Text = "";
				// The keyword is cleared first, so this checks that Search is disabled while the
				// box is empty.
				Assert.False(search.Enabled);
				App.Field<TextBoxIme>(f, "textBoxIme1").Text = keyword;
				Assert.True(search.Enabled);
				App.Field<ComboBox>(f, "comboBox1").SelectedIndex = sort;
				search.PerformClick();
				if (after != null) after(f);
			};
		}

		[Fact]
		public void SearchListsTheHitsInTheSortAskedForAndTheyOpen()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				YListView list = ThreadTests.List(form.ThreadListView);

				// no hit: the dialog stays open on the keyword
				string info = null;
				// With no hit the dialog stays open, so the after step reads the info label and
				// closes the dialog itself with Cancel.
				App.Answer(Search("ないない", 0, f => { info = App.Field<YLabel>(f, "labelInfo").Text; f.DialogResult = DialogResult.Cancel; }));
				App.Click(form, "menuItemSearch2ch");
				Assert.Equal("検索終了 件数:0", info);
				// A search with no hits leaves the main window on the view it had.
				Assert.Equal(ViewType.Category, form.ViewType);

				App.Answer(Search("スレ", 1));
				App.Click(form, "menuItemSearch2ch");
				Assert.Contains(Server.Log.ToArray(), l => l.Contains("SORT=NPOSTS"));
				Assert.Equal(ViewType.ThreadList, form.ViewType);
				string[] byPosts = list.Items.Select(i => i.SubItems[1].Text).ToArray();
				Assert.Equal(new[] { "携帯で2chを見るスレ", "雑談スレ その２", "移転先のスレ", "おすすめソフトを語るスレ", "【速報】テストのスレ" }, byPosts);
				// The message bar shows the first hit in the form "S22HT | [モバイル]携帯で2chを見るスレ".
				Assert.Equal("S22HT | [モバイル]携帯で2chを見るスレ", App.Message(form));

				App.Answer(Search("スレ", 2));
				App.Click(form, "menuItemSearch2ch");
				Assert.Contains(Server.Log.ToArray(), l => l.Contains("SORT=CREATED"));
				// Sorted by creation, the breaking-news thread comes first.
				Assert.Equal("【速報】テストのスレ", list.Items[0].SubItems[1].Text);

				// a result opens and reads as a thread
				list.SelectedIndex = 0;
				list.FocusedIndex = 0;
				App.ListKey(list, Keys.Return);
				// The thread loads while the loop is pumped, so the test waits until the view
				// holds it with all four posts.
				Wait.Until(() => form.ThreadView.Info != null && ThreadTests.Box(form.ThreadView).Dat.MaxResNo == 4);
				Assert.Equal("news.2ch.net", form.ThreadView.Info.BoardInfo.Host);
				App.Exit(form);
			});
		}

		[Fact]
		public void ParseFind2chBodyKeepsThreadsOfKnownBoardsAndStopsAtABrokenEntry()
		{
			App.Ui(() =>
			{
				App.Fresh();
				Lorvotor.Common.Util.WriteTextFile(_2chManager.Instance.Config.LogPath + "\\bbsmenu.html", _2chManager.MS932,
					"<BR><BR><B>ニュース</B><BR>\n<A HREF=http://news.2ch.net/newsplus/>ニュース速報+</A><br>\n");
				_2chManager.Instance.Menu.Load();
				string page = "<dl><dt><a href=\"http://news.2ch.net/test/read.cgi/newsplus/1700000000/\">速報 &amp; 話題</a> (12)\n"
					+ "<dt><a href=\"http://other.2ch.net/test/read.cgi/unknown/1700000001/\">知らない板</a> (3)\n"
					+ "<dt><a href=\"http://news.2ch.net/test/read.cgi/newsplus/1700000002/\">数がない</a> (abc)\n"
					+ "<dt><a href=\"http://news.2ch.net/test/read.cgi/newsplus/1700000003/\">届かない</a> (5)\n";
				// There are four entries. The first is kept, with "&amp;" decoded and its count of
				// 12 read. The second is on a board the menu lacks and is dropped. The third has a
				// count that is not a number, and parsing stops there, so the fourth is never
				// reached. That leaves one thread.
				var found = BoardInfo.Find2chInfo.ParseFind2chBody(page);
				ThreadInfo t = Assert.Single(found);
				Assert.Equal("1700000000", t.ThreadKey);
				Assert.Equal("速報 & 話題", t.Title);
				Assert.Equal(12, t.ResNum);
				Assert.Equal("newsplus", t.BoardInfo.BoardKey);
			});
		}

		[Fact]
		public void ParseThreadUrlReads2chAndMachiAddresses()
		{
			App.Ui(() =>
			{
				App.Fresh();
				Lorvotor.Common.Util.WriteTextFile(_2chManager.Instance.Config.LogPath + "\\bbsmenu.html", _2chManager.MS932,
					"<BR><BR><B>ニュース</B><BR>\n<A HREF=http://news.2ch.net/newsplus/>ニュース速報+</A><br>\n"
					+ "<BR><BR><B>地域</B><BR>\n<A HREF=http://kanto.machi.to/tokyo/>東京</A><br>\n");
				_2chManager.Instance.Menu.Load();
				// The "l50" after the thread key is ignored; the key and the board still resolve.
				ThreadInfo t = _2chManager.Instance.ParseThreadUrl("http://news.2ch.net/test/read.cgi/newsplus/1700000000/l50");
				Assert.Equal("1700000000", t.ThreadKey);
				Assert.Equal("ニュース速報+", t.BoardInfo.BoardName);
				ThreadInfo m = _2chManager.Instance.ParseThreadUrl("http://kanto.machi.to/bbs/read.pl?BBS=tokyo&KEY=1700000300");
				Assert.Equal("1700000300", m.ThreadKey);
				Assert.True(m.BoardInfo.IsMachiBbs);
				// Null is returned for a key that is not a number.
				Assert.Null(_2chManager.Instance.ParseThreadUrl("http://news.2ch.net/test/read.cgi/newsplus/abc/"));
				// Null is returned for a board the menu does not hold.
				Assert.Null(_2chManager.Instance.ParseThreadUrl("http://news.2ch.net/test/read.cgi/nosuch/1700000000/"));
				// Null is returned for a machi key that is not all digits.
				Assert.Null(_2chManager.Instance.ParseThreadUrl("http://kanto.machi.to/bbs/read.pl?BBS=tokyo&KEY=12x"));
			});
		}
	}
}
