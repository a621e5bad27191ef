/*
 * Runs one end-to-end test of the thread list against the stub server. It opens a board, shows
 * that returning to it reads the cached subject list, and that an update downloads a fresh one. It
 * then works the 履歴/設定 menu (board history, sort, column toggles, view mode), the property dialog,
 * and following a board whose server moved. Starting the form, opening boards and waiting all go
 * through the ThreadTests helpers.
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
	public class ThreadListTests
	{
		/// <summary>
		/// Title column, sub item 1, trimmed, in display order.
		/// </summary>
		static string[] Titles(YListView list)
		{
			return list.Items.Select(i => i.SubItems[1].Text.Trim()).ToArray();
		}

		/// <summary>
		/// Matches a direct child item by exact text and throws when none matches, so the failure
		/// names the missing entry.
		/// </summary>
		static MenuItem Item(Menu menu, string text)
		{
			foreach (MenuItem m in menu.MenuItems) if (m.Text == text) return m;
			throw new Exception("no menu item " + text);
		}

		[Fact]
		public void ThreadListIsCachedRefreshedSortedFilteredAndFollowsAMovedBoard()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				ThreadListView view = form.ThreadListView;
				YListView list = ThreadTests.List(view);
				ThreadTests.OpenBoard(form, ThreadTests.Board("ニュース", "newsplus"));
				Assert.Equal(new[] { "雑談スレ その２", "【速報】テストのスレ" }, Titles(list));
				// Each sub item is linked to the column it is shown in.
				Assert.Same(list.Columns[1], list.Items[0].SubItems[1].Column);
				Assert.EndsWith("雑談スレ その２ ", App.Field<YLabel>(form, "textBoxMessage").Text);

				// the cached list is read again; 最新取得 downloads it anew
				File.Copy(Path.Combine(Server.Data, "pc.2ch.net/software/dat/1700000200.dat"),
					Path.Combine(Server.Data, "news.2ch.net/newsplus/dat/1700000050.dat"));
				ThreadTests.OpenBoard(form, ThreadTests.Board("ＰＣ等", "software"));
				ThreadTests.OpenBoard(form, ThreadTests.Board("ニュース", "newsplus"));
				Assert.Equal(2, list.Items.Count);
				App.Click(form, "menuItemUpdate");
				Wait.Until(() => list.Items.Count == 3 && App.Field<YLabel>(form, "textBoxMessage").Text.EndsWith(" "));

				// 履歴/設定 stands where 設定 was: history, sort, shown columns, view mode
				MenuItem root = App.Field<MainMenu>(form, "m_MenuMain").MenuItems[0];
				Assert.Equal("履歴/設定", root.Text);
				App.Popup(root);
				// History entries read category and board name; clicking one opens that board.
				Item(root, "ＰＣ等 ソフトウェア").PerformClick();
				App.Pump();
				Assert.Equal("software", view.BoardInfo.BoardKey);
				App.Popup(root);
				Item(root, "ニュース ニュース速報+").PerformClick();
				App.Pump();
				Assert.Equal(3, list.Items.Count);
				App.Popup(root);
				MenuItem settings = Item(root, "表示設定");
				Item(Item(settings, "ソート"), "ﾚｽ").PerformClick();
				Assert.Equal(new[] { "【速報】テストのスレ", "おすすめソフトを語るスレ", "雑談スレ その２" }, Titles(list));
				// Sorting by 新 and then by ﾀｲﾄﾙ must end in title order under the current culture.
				Item(Item(settings, "ソート"), "新").PerformClick();
				Item(Item(settings, "ソート"), "ﾀｲﾄﾙ").PerformClick();
				Assert.Equal(Titles(list).OrderBy(t => t, StringComparer.CurrentCulture).ToArray(), Titles(list));
				App.Popup(root);
				// The same column toggle clicked twice hides the column (width 0) and then shows
				// it again.
				Item(Item(Item(root, "表示設定"), "表示項目選択"), "ﾚｽ").PerformClick();
				Assert.Equal(0, list.Columns[(int)ThreadListColumn.ResNum].Width);
				Item(Item(Item(root, "表示設定"), "表示項目選択"), "ﾚｽ").PerformClick();
				Assert.NotEqual(0, list.Columns[(int)ThreadListColumn.ResNum].Width);
				Item(Item(root, "表示設定"), "表示ﾓｰﾄﾞ切替").PerformClick();
				Assert.Equal(ThreadListViewMode.AllColumn, App.Field<ThreadListViewMode>(view, "m_ViewMode"));

				// プロパティ shows the board's name and URL
				string property = null;
				App.Answer(f => { property = ((PropertyForm)f).Info; f.Close(); });
				App.Click(form, "menuItemProperty");
				Assert.Contains("ニュース速報+", property);
				Assert.Contains("http://news.2ch.net/newsplus/", property);

				// a moved board is followed, and the menu cache rewritten
				BoardInfo moved = ThreadTests.Board("ニュース", "oldnews");
				// The stub server answers oldnews as moved: the status mentions 鯖移転, the host
				// becomes new.2ch.net, and bbsmenu.html in the log folder gets the new URL.
				form.SetView(ViewType.ThreadList, moved);
				Wait.Until(() => App.Field<YLabel>(form, "textBoxMessage").Text.Contains("鯖移転"));
				Assert.Equal("new.2ch.net", moved.Host);
				Assert.Contains("http://new.2ch.net/oldnews/", File.ReadAllText(Path.Combine(_2chManager.Instance.Config.LogPath, "bbsmenu.html")));
				App.Click(form, "menuItemUpdate");
				Wait.Until(() => list.Items.Count == 1);
				Assert.Equal("移転先のスレ", Titles(list)[0]);
				App.Exit(form);
			});
		}
	}
}
