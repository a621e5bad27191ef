/*
 * Drives the board menu through the running program. A clean start shows no categories; an update
 * downloads the menu, fills the category and board lists and saves bbsmenu.html; a second start
 * shows the same lists from that file. Enter then moves from a category to its board list and from
 * a board to its thread list, and a later update leaves five board rows. All steps run through
 * App.Ui on the one shared UI thread, after App.Fresh has removed earlier files.
 */
using System.IO;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class BoardTests
	{
		[Fact]
		public void RefreshDownloadsTheMenuListsItsCategoriesAndTheNextStartReadsTheCache()
		{
			Server.Start();
			App.Ui(() =>
			{
				App.Fresh();
				MainForm form = App.Start();
				// Fresh removed every saved file, so nothing is listed until the update below.
				Assert.Empty(ThreadTests.List(form.CategoryView).Items);
				App.Click(form, "menuItemUpdate");
				Assert.Equal(new[] { "ニュース", "ＰＣ等", "まちＢＢＳ" }, ThreadTests.List(form.CategoryView).Items.ConvertAll(i => i.Text).ToArray());
				Assert.True(File.Exists(Path.Combine(_2chManager.Instance.Config.LogPath, "bbsmenu.html")));
				Assert.Equal(5, ThreadTests.List(form.BoardListView).Items.Count);
				App.Exit(form);

				form = App.Start();
				Assert.Equal(3, ThreadTests.List(form.CategoryView).Items.Count);
				Assert.Equal(5, ThreadTests.List(form.BoardListView).Items.Count);

				// Enter on a category opens the board list at it, Enter on a board its threads
				App.ListKey(ThreadTests.List(form.CategoryView), Keys.Down);
				App.ListKey(ThreadTests.List(form.CategoryView), Keys.Return);
				Assert.Equal(ViewType.BoardList, form.ViewType);
				Assert.Equal("ソフトウェア", ThreadTests.List(form.BoardListView).SelectedItem.SubItems[1].Text);
				// The focused row is set to the selected one first, so that Enter acts on the
				// board the category jump selected.
				ThreadTests.List(form.BoardListView).FocusedIndex = ThreadTests.List(form.BoardListView).SelectedIndex;
				App.ListKey(ThreadTests.List(form.BoardListView), Keys.Return);
				Assert.Equal(ViewType.ThreadList, form.ViewType);
				Assert.Equal("software", form.ThreadListView.BoardInfo.BoardKey);
				// The thread list fills while the UI thread is pumped, so the test polls until the
				// single thread shows instead of asserting at once.
				Wait.Until(() => ThreadTests.List(form.ThreadListView).Items.Count == 1);

				// 最新取得 reloads the board list, whose top row is not its first
				form.ViewType = ViewType.Category;
				App.Click(form, "menuItemUpdate");
				Assert.Equal(5, ThreadTests.List(form.BoardListView).Items.Count);
				App.Exit(form);
			});
		}
	}
}
