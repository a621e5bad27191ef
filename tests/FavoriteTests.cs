/*
 * Exercises the favourite list from end to end. A board added twice with F9 is kept once. A thread
 * read to its end is added after it, and a round then fetches the post added on the server and
 * shows it as one new post. Moving the thread up renumbers both rows, and the order survives a
 * restart. Entries whose category has left the menu are reported and the list stays open. A
 * removal is saved across a restart, and Back closes the list once it is empty. The modal list is
 * answered through App.Answer, which must be set up before the key or click that opens it.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class FavoriteTests
	{
		/// <summary>
		/// Joins each row's subitem texts with '|', so that a board row reads as "1|板|ニュース速報+
		/// [ニュース]" and a whole row can be compared as one string.
		/// </summary>
		static string[] Rows(FavoriteListForm f)
		{
			return f.m_MainList.Items.Select(i => string.Join("|", i.SubItems.Select(s => s.Text))).ToArray();
		}

		[Fact]
		public void FavouritesAreAddedOnceRoundedReorderedRemovedAndKept()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				ThreadTests.OpenBoard(form, ThreadTests.Board("ニュース", "newsplus"));
				App.Key(form, Keys.F9);
				// The second F9 on the same board adds nothing and only reports the entry as
				// already there.
				App.Key(form, Keys.F9);
				Assert.Contains("もう登録済", App.Message(form));
				ThreadInfo info = _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1700000100");
				ThreadTests.OpenThread(form, info, 2);
				App.Key(form, Keys.End);
				App.Click(form, "menuItemFavoriteAdd");
				Assert.Equal(new[] { "1|板|ニュース速報+ [ニュース]", "2|ｽﾚ|雑談スレ その２ |" }, Rows(form.FavoriteForm));

				// 巡回 downloads the thread that grew on the server and shows its new count
				Server.AddPost("news.2ch.net/newsplus", "1700000100", "巡回で読む");
				string[] afterRound = null, afterUp = null;
				// The answer is queued before F12 opens the list, because the list is modal and
				// the key does not return until the list is closed.
				App.Answer(f =>
				{
					FavoriteListForm fav = (FavoriteListForm)f;
					fav.m_MainList.SelectedIndex = 1;
					App.Field<MenuItem>(fav, "menuItemRoundThread").PerformClick();
					afterRound = Rows(fav);
					fav.m_MainList.SelectedIndex = 1;
					// The thread is row 1, so moving it up puts it first; the numbers are
					// rewritten to match, giving "1|ｽﾚ…" and "2|板…".
					App.Field<MenuItem>(fav, "menuItemUp").PerformClick();
					afterUp = Rows(fav);
					App.Field<MenuItem>(fav, "menuItemBack").PerformClick();
				});
				App.Key(form, Keys.F12);
				// the favourite is the thread the view read to its end, so the new post is unread
				Assert.Equal("2|ｽﾚ|雑談スレ その２ |1", afterRound[1]);
				Assert.Equal(3, ThreadTests.Box(form.ThreadView).Dat.MaxResNo);
				Assert.Equal(new[] { "1|ｽﾚ|雑談スレ その２ |" + info.RemainText, "2|板|ニュース速報+ [ニュース]" }, afterUp);
				App.Exit(form);

				// read back at the next start; open the board, then remove the thread
				form = App.Start();
				// After the restart only the number, kind and name columns are compared; the
				// fourth column is left out.
				Assert.Equal(new[] { "1|ｽﾚ|雑談スレ その２ ", "2|板|ニュース速報+ [ニュース]" },
					Rows(form.FavoriteForm).Select(r => string.Join("|", r.Split('|').Take(3))).ToArray());
				App.Answer(f =>
				{
					FavoriteListForm fav = (FavoriteListForm)f;
					fav.m_MainList.SelectedIndex = 1;
					// After the reorder, row 1 is the board, so opening it switches the main
					// window to that board's thread list.
					App.Field<MenuItem>(fav, "menuItemOpen").PerformClick();
				});
				App.Click(form, "menuItemFavoriteList");
				Assert.Equal(ViewType.ThreadList, form.ViewType);
				Assert.Equal("newsplus", form.ThreadListView.BoardInfo.BoardKey);

				// a thread or board whose category the menu no longer holds is reported, and the list stays open
				File.WriteAllLines(Path.Combine(Server.Data, "menu.txt"), File.ReadAllLines(Path.Combine(Server.Data, "menu.txt")).Skip(2).ToArray());
				form.ViewType = ViewType.Category;
				App.Click(form, "menuItemUpdate");
				App.Answer(f =>
				{
					FavoriteListForm fav = (FavoriteListForm)f;
					fav.m_MainList.SelectedIndex = 0;
					App.Field<MenuItem>(fav, "menuItemOpen").PerformClick();
					Assert.True(fav.Visible);
					fav.m_MainList.SelectedIndex = 1;
					App.Field<MenuItem>(fav, "menuItemOpen").PerformClick();
					Assert.True(fav.Visible);
					App.Field<MenuItem>(fav, "menuItemBack").PerformClick();
				});
				App.Click(form, "menuItemFavoriteList");
				Assert.Contains("の板が見つかりません", App.Message(form));
				App.Answer(f =>
				{
					FavoriteListForm fav = (FavoriteListForm)f;
					fav.m_MainList.SelectedIndex = 0;
					App.Field<MenuItem>(fav, "menuItemRemove").PerformClick();
					App.Field<MenuItem>(fav, "menuItemBack").PerformClick();
				}, box => box.DialogResult = DialogResult.OK);
				App.Click(form, "menuItemFavoriteList");
				Assert.Equal(new[] { "1|板|ニュース速報+ [ニュース]" }, Rows(form.FavoriteForm));
				App.Exit(form);
				form = App.Start();
				Assert.Single(form.FavoriteForm.m_MainList.Items);

				// 操作→戻る closes the list when the last entry is removed
				App.Answer(f =>
				{
					FavoriteListForm fav = (FavoriteListForm)f;
					fav.m_MainList.SelectedIndex = 0;
					App.Field<MenuItem>(fav, "menuItemRemove").PerformClick();
					// App.Popup runs the Operate menu's popup handlers, and these set whether Back
					// is enabled on an empty list.
					App.Popup(App.Field<MenuItem>(fav, "menuItemOperate"));
					Assert.True(App.Field<MenuItem>(fav, "menuItemBack2").Enabled);
					App.Field<MenuItem>(fav, "menuItemBack2").PerformClick();
				}, box => box.DialogResult = DialogResult.OK);
				App.Click(form, "menuItemFavoriteList");
				Assert.Empty(form.FavoriteForm.m_MainList.Items);
				App.Exit(form);
			});
		}
	}
}
