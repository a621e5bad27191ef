/*
 * Checks the paid login. One test turns it on in the saved settings and starts a new manager. The
 * refusal box appears, no session is kept, and no session.txt is written. Lists still load, and a
 * thread missing from the board tries the past-log fetch, which fails. A second test splits a
 * cached session line.
 */
using System.IO;
using Lorvotor._2ch;
using Xunit;

namespace Y2.Tests
{
	public class MaruTests
	{
		[Fact]
		public void PaidLoginIsRefusedNoSessionIsKeptAndThePastLogFetchFails()
		{
			Server.Start();
			App.Ui(() =>
			{
				App.Fresh();
				_2chConfig config = _2chManager.Instance.Config;
				config.MaruUse = true;
				config.MaruId = "someone@example.com";
				config.MaruPass = "secret";
				// Marked as updated before Dispose, so the settings are kept and the manager that
				// NewManager makes reads the login as on.
				config.Updated = true;
				_2chManager.Instance.Dispose();

				// a start with ● on tries the login and shows the refusal
				string shown = null;
				// The box opens while the manager is being created, so its answer is queued before
				// NewManager runs.
				App.Answer(box => { shown = App.MessageText(box); box.Close(); });
				_2chManager manager = App.NewManager();
				// The text is recorded by the timer-driven answer, so the loop is pumped until it
				// is set.
				Wait.Until(() => shown != null);
				Assert.Equal("2ちゃんねるビューア●のIDかパスワードが間違ってます！", shown);
				Assert.Equal("", manager.MaruSession);
				Assert.False(File.Exists(Path.Combine(manager.Config.LogPath, "session.txt")));

				// boards and threads read on; a fallen thread tries the past log and fails
				App.Answer(box => box.Close());
				MainForm form = App.Start();
				App.Click(form, "menuItemUpdate");
				form.SetView(ViewType.Thread, _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1600000000"));
				Wait.Until(() => App.Message(form).Contains("過去ﾛｸﾞ読込失敗"));
				Assert.Contains(Server.Log.ToArray(), l => l.Contains("futen.cgi"));
				Assert.Equal("", _2chManager.Instance.MaruSession);
				_2chManager.Instance.Config.MaruUse = false;
				App.Exit(form);
			});
		}

		[Fact]
		public void SplitSessionReadsBackTheCachedLine()
		{
			string session, userAgent;
			// Only the text before the colon becomes the user agent. The session is the whole line
			// with the line break removed.
			MaruUtil.SplitSession("Monazilla/2.00:0123456789ABCDEF\r\n", out session, out userAgent);
			Assert.Equal("Monazilla/2.00", userAgent);
			Assert.Equal("Monazilla/2.00:0123456789ABCDEF", session);
			// A line with no colon gives an empty session.
			MaruUtil.SplitSession("broken", out session, out userAgent);
			Assert.Equal("", session);
		}
	}
}
