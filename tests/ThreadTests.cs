/*
 * Holds the helpers other test classes share to start the main form with a loaded board menu, look
 * up boards, open a board or thread and wait until it has loaded. Two end-to-end tests use them
 * against the stub server: one lists a board's threads, the other downloads a thread, fetches the
 * added post on update, reopens a thread left mid-download, and reads the saved thread after a
 * restart.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class ThreadTests
	{
		/// <summary>
		/// First YListView among the view's direct children, or null.
		/// </summary>
		internal static YListView List(Control view)
		{
			foreach (Control c in view.Controls) if (c is YListView) return (YListView)c;
			return null;
		}

		internal static Y2chBox Box(ThreadView view)
		{
			return App.Field<Y2chBox>(view, "m_TextBox");
		}

		internal static Y2chBox Box2(Form f)
		{
			return App.Field<Y2chBox>(f, "m_TextBox");
		}

		internal static MainForm StartWithMenu()
		{
			App.Fresh();
			MainForm form = App.Start();
			// The update click loads the board menu that Board then looks boards up in.
			App.Click(form, "menuItemUpdate");
			return form;
		}

		internal static BoardInfo Board(string category, string key)
		{
			return _2chManager.Instance.Menu.GetBoardInfo(category, key);
		}

		internal static void OpenBoard(MainForm form, BoardInfo board)
		{
			form.SetView(ViewType.ThreadList, board);
			// Waits until the list has rows and the status no longer says 取得中, so that the
			// download has ended.
			Wait.Until(() => !form.ThreadListView.BoardInfo.Equals(null) && List(form.ThreadListView).Items.Count > 0
				&& !App.Field<YLabel>(form, "textBoxMessage").Text.Contains("取得中"));
		}

		internal static void OpenThread(MainForm form, ThreadInfo info, int posts)
		{
			form.SetView(ViewType.Thread, info);
			// Done once at least posts posts are loaded and the thread no longer reports a
			// download.
			Wait.Until(() => Box(form.ThreadView).Dat.MaxResNo >= posts && !info.Downloading);
		}

		[Fact]
		public void ThreadListDownloadsSubjectAndListsEveryThread()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = StartWithMenu();
				OpenBoard(form, Board("ニュース", "newsplus"));
				YListView list = List(form.ThreadListView);
				Assert.Equal(2, list.Items.Count);
				YListViewItem item = list.Items.First(i => i.SubItems[1].Text.Trim() == "【速報】テストのスレ");
				// Sub item 2 is the post count; this thread has 4 posts.
				Assert.Equal("4", item.SubItems[2].Text);
				App.Exit(form);
			});
		}

		[Fact]
		public void ThreadDownloadsShowsPostsAndThenAsksOnlyForNewBytes()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = StartWithMenu();
				ThreadInfo info = _2chManager.Instance.GetThreadInfo(Board("ニュース", "newsplus"), "1700000000");
				OpenThread(form, info, 4);
				Y2chDat dat = Box(form.ThreadView).Dat;
				Assert.Equal(4, dat.MaxResNo);
				Assert.Equal("abcd1234", dat.GetRes(1).Id);
				Assert.Equal("sage", dat.GetRes(2).Mail);

				// The server's copy gets one more post and a later write time, so the update finds
				// a newer file.
				Server.AddPost("news.2ch.net/newsplus", "1700000000", "&gt;&gt;4 新しいレス");
				App.Click(form, "menuItemUpdate");
				Wait.Until(() => dat.MaxResNo == 5 && !info.Downloading);
				Assert.Equal("zzzz0000", dat.GetRes(5).Id);

				// A second update with nothing new keeps 5 posts and shows 誰も書いてない.
				App.Click(form, "menuItemUpdate");
				Wait.Until(() => !info.Downloading && App.Field<YLabel>(form, "textBoxMessage").Text.Contains("誰も書いてない"));
				Assert.Equal(5, dat.MaxResNo);

				// a thread left while it downloads, and opened again before that ends, shows its posts
				ThreadInfo slow = _2chManager.Instance.GetThreadInfo(Board("ニュース", "newsplus"), "1700000100");
				// The dat is sent slowly, so switching away and back happens while it is still
				// downloading.
				Server.Slow("news.2ch.net/newsplus", "1700000100");
				form.SetView(ViewType.Thread, slow);
				form.SetView(ViewType.Thread, info);
				OpenThread(form, slow, 2);
				App.Exit(form);

				// the next start reads the saved thread, though its folder was listed before it was saved
				form = App.Start();
				Assert.Equal(5, _2chManager.Instance.GetThreadInfo(Board("ニュース", "newsplus"), "1700000000").ResNum);
				App.Exit(form);
			});
		}
	}
}
