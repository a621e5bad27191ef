/*
 * Tests reading a thread: keyboard movement in the thread box, the status shown for a fallen
 * thread, how a dat is parsed into posts, lines and words, counting posts in raw bytes, and the
 * HTTP client's status codes. Dat builds test dat text in code page 932; the navigation and client
 * tests write it into the stub server's data before use. NewDat builds a Y2chDat without a form
 * for the parsing test, and Fetch runs one download on the client and waits for its final status.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Common;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class ThreadRulesTests
	{
		static string Dat(int posts)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 1; i <= posts; i++)
				sb.Append("名無し<><>2023/11/16(木) 10:00:00 ID:id" + (i % 3) + "<> 本文" + i + " <>" + (i == 1 ? "長いスレ" : "") + "\n");
			return sb.ToString();
		}

		[Fact]
		public void KeysMoveByLinePagePostHundredTopAndEnd()
		{
			Server.Start();
			// Three threads: 250 posts for the long jumps, 120 posts for one never opened, and one
			// whose first post has 60 <br> lines, each with an anchor, followed by the second line
			// of Dat(2).
			System.IO.File.WriteAllText(System.IO.Path.Combine(Server.Data, "news.2ch.net/newsplus/dat/1700000900.dat"), Dat(250), Encoding.GetEncoding(932));
			System.IO.File.WriteAllText(System.IO.Path.Combine(Server.Data, "news.2ch.net/newsplus/dat/1700000901.dat"), Dat(120), Encoding.GetEncoding(932));
			System.IO.File.WriteAllText(System.IO.Path.Combine(Server.Data, "news.2ch.net/newsplus/dat/1700000903.dat"),
				"名無し<><>2023/11/16(木) 10:00:00 ID:id<>" + string.Concat(System.Linq.Enumerable.Repeat(" ああ &gt;&gt;1 <br>", 60)) + " <>長いレス\n" + Dat(2).Split('\n')[1] + "\n", Encoding.GetEncoding(932));
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				Y2chBox box = ThreadTests.Box(form.ThreadView);
				ThreadTests.OpenThread(form, _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1700000900"), 250);
				App.Key(form, Keys.End);
				Assert.Equal(250, box.CurResNo);
				App.Key(form, Keys.Home);
				Assert.Equal(1, box.CurResNo);
				// Right and then . each move one post forward, 1 → 2 → 3; Left and , each move one
				// back.
				App.Key(form, Keys.Right);
				App.Key(form, Keys.OemPeriod);
				Assert.Equal(3, box.CurResNo);
				App.Key(form, Keys.Left);
				Assert.Equal(2, box.CurResNo);
				App.Key(form, Keys.Oemcomma);
				Assert.Equal(1, box.CurResNo);
				// ] jumps 100 posts forward, 1 → 101; [ jumps back the same amount.
				App.Key(form, Keys.OemCloseBrackets);
				Assert.Equal(101, box.CurResNo);
				App.Key(form, Keys.OemOpenBrackets);
				Assert.Equal(1, box.CurResNo);
				App.Key(form, Keys.PageDown);
				// PageDown scrolls one line less than the view holds, so the bottom line stays in
				// sight as the new top.
				Assert.Equal(box.DisplayLines - 1, box.TopLine);
				// the bar's value is the bottom line in view, also after a repaint
				App.Field<Control>(box, "m_Internal").Refresh();
				Assert.Equal(box.TopLine + box.DisplayLines - 1, App.Field<VScrollBar>(box, "m_VScrollBar").Value);
				App.Key(form, Keys.PageUp);
				Assert.True(box.TopLine == 0, "PageUp " + box.TopLine);
				// Up and Down move the selection over the links (post numbers, IDs) in view
				App.Key(form, Keys.Up);
				Y2chWord word = box.SelectedInfo.Word;
				App.Key(form, Keys.Down);
				Assert.NotSame(word, box.SelectedInfo.Word);
				App.Key(form, Keys.Up);
				Assert.Same(word, box.SelectedInfo.Word);
				Assert.Equal(0, box.TopLine);
				// read to its end, then a thread never opened opens at post 1
				App.Key(form, Keys.End);
				ThreadTests.OpenThread(form, _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1700000901"), 120);
				Assert.Equal(0, box.TopLine);
				// back at the top from the end, the selection is the last link in view, on a bottom
				// line that starts with plain text
				ThreadTests.OpenThread(form, _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1700000903"), 2);
				App.Key(form, Keys.End);
				App.Key(form, Keys.Home);
				Assert.Equal(Y2WordType.Anchor, box.SelectedInfo.Word.WordType);
				Assert.Equal(box.TopLine + box.DisplayLines - 1, box.SelectedInfo.ShowLine);
				App.Exit(form);
			});
		}

		[Fact]
		public void AFallenThreadSaysSo()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				// The server answers 503 for this dat, as the client test shows, and the thread
				// view reports it as fallen.
				form.SetView(ViewType.Thread, _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1600000000"));
				Wait.Until(() => App.Message(form).Contains("DAT落ち?"));
				App.Exit(form);
			});
		}

		/// <summary>An empty dat of a thread on the board of that menu line, laid out as the thread view does.</summary>
		internal static Y2chDat NewDat(string boardLine)
		{
			// App.Fresh and TextMeasure come first because the dat measures text with the font set
			// here, within a width of 200.
			App.Fresh();
			TextMeasure.Initialize(_2chManager.Instance.Config.LogPath);
			Y2chDat dat = new Y2chDat();
			dat.Font = new Font(FontFamily.GenericSansSerif, 9);
			dat.ClientWidth = 200;
			dat.Info = new ThreadInfo(new BoardInfo("x", boardLine), "1");
			return dat;
		}

		[Fact]
		public void DatParsingReadsHeaderIdBodyLinesAnchorsAndUrls()
		{
			App.Ui(() =>
			{
				Y2chDat dat = NewDat("<A HREF=http://news.2ch.net/y/>y</A>");
				// First post: tags in the name, sage, an ID with + and /, a <br>, an anchor, a URL
				// and a title after the last <>; the second post has no ID; the third mixes a
				// plain & with entities.
				dat.SetDat("太郎<b>様</b><>sage<>2023/11/16(木) 10:00:00 ID:Ab12+/x<> 一行目 <br> &gt;&gt;1 見て http://example.com/a <>題名\n"
					+ "名無し<><>2023/11/16(木) 10:01:00<> &gt;&gt;1-2 だよ <>\n"
					+ "名無し<><>2023/11/16(木) 10:02:00<> Q&A は 1;2 &#9829; &amp;; <>\n"
					, Y2chBbsType.Bbs2ch);
				Assert.Equal(3, dat.ResNum);
				Y2chRes first = dat.GetRes(1);
				Assert.Equal("太郎様", first.Name);
				Assert.Equal("sage", first.Mail);
				Assert.Equal("Ab12+/x", first.Id);
				Assert.Equal("題名", dat.Info.Title);
				// A post without an ID gives an empty string, not null.
				Assert.Equal("", dat.GetRes(2).Id);
				List<Y2WordType> types = new List<Y2WordType>();
				List<string> body = new List<string>();
				foreach (Y2chRes res in new[] { first, dat.GetRes(3) })
					foreach (Y2chLine line in res.Lines)
					{
						// Header and separator lines are skipped; the words of each body line are
						// joined and trimmed before comparing.
						if (line.IsHeader || line.IsSeparator) continue;
						string text = "";
						foreach (Y2chWord w in line.Words) { types.Add(w.WordType); text += w.Text; }
						body.Add(text.Trim());
					}
				// a plain '&' stays text; entities, numeric ones too, decode
				Assert.Equal(new[] { "一行目", ">>1 見て http://example.com/a", "Q&A は 1;2 ♥ &;" }, body.ToArray());
				Assert.Contains(Y2WordType.Anchor, types);
				Assert.Contains(Y2WordType.Url, types);
				// replies to a post: every post whose anchors name it
				Assert.Equal(new[] { 1, 2 }, Anchored(dat, 1).ConvertAll(r => r.ResNo).ToArray());
				Assert.Equal(new[] { 2 }, Anchored(dat, 2).ConvertAll(r => r.ResNo).ToArray());
			});
		}

		static List<Y2chRes> Anchored(Y2chDat dat, int no)
		{
			return (List<Y2chRes>)typeof(Y2chDat).GetMethod("GetResListByAnchored", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dat, new object[] { no });
		}

		[Fact]
		public void CountResInBinaryCountsLinesOrReadsTheLastMachiNumber()
		{
			// CountResInBinary is private; its arguments are the bytes, a start offset and a
			// length.
			MethodInfo count = typeof(ThreadInfo).GetMethod("CountResInBinary", BindingFlags.NonPublic | BindingFlags.Instance);
			byte[] dat = Encoding.GetEncoding(932).GetBytes(Dat(3));
			// On a 2ch board the count is the number of lines: 3.
			Assert.Equal(3, count.Invoke(new ThreadInfo(new BoardInfo("x", "<A HREF=http://news.2ch.net/y/>y</A>"), "1"), new object[] { dat, 0, dat.Length }));
			BoardInfo machi = new BoardInfo("地域", "<A HREF=http://kanto.machi.to/tokyo/>東京</A>");
			// On a machi.to board each line starts with its post number and the count is the last
			// one, 7, not the two lines.
			byte[] offlaw = Encoding.GetEncoding(932).GetBytes("5<>a<><>d<> x <>t\n7<>b<><>d<> y <>\n");
			Assert.Equal(7, count.Invoke(new ThreadInfo(machi, "1"), new object[] { offlaw, 0, offlaw.Length }));
			byte[] one = Encoding.GetEncoding(932).GetBytes("1<>a<><>d<> x <>t\n");
			Assert.Equal(1, count.Invoke(new ThreadInfo(machi, "1"), new object[] { one, 0, one.Length }));
		}

		/// <summary>
		/// Returns the status of the DataArrived call marked last, waiting up to 20 seconds and
		/// failing the test otherwise.
		/// </summary>
		static List<HttpStatusCode> Fetch(string url, DateTime since, int range)
		{
			List<HttpStatusCode> results = new List<HttpStatusCode>();
			using (ManualResetEvent done = new ManualResetEvent(false))
			{
				_2chClient client = new _2chClient();
				client.DataArrived += (_2chClient c, byte[] b, int yet, int total, bool last, HttpStatusCode st, ref bool cancel) =>
				{
					if (last) { results.Add(st); done.Set(); }
				};
				client.GetAsync(url, since, range, true);
				Assert.True(done.WaitOne(20000));
			}
			return results;
		}

		[Fact]
		public void ClientReportsNotModifiedRangeNotSatisfiableAndHtmlAnswers()
		{
			Server.Start();
			string url = "http://news.2ch.net/newsplus/dat/1700000100.dat";
			int size = (int)new System.IO.FileInfo(System.IO.Path.Combine(Server.Data, "news.2ch.net/newsplus/dat/1700000100.dat")).Length;
			// The default date and a range of 0 ask for the whole file, giving 200.
			Assert.Equal(HttpStatusCode.OK, Fetch(url, _2chClient.DefaultDate, 0)[0]);
			// a first line that comes in pieces is still a dat
			Server.Slow("news.2ch.net/newsplus", "1700000100");
			Assert.Equal(HttpStatusCode.OK, Fetch(url, _2chClient.DefaultDate, 0)[0]);
			// A modified-since date a day ahead gives 304; a range equal to the file size leaves
			// no bytes and gives 416.
			Assert.Equal(HttpStatusCode.NotModified, Fetch(url, DateTime.Now.AddDays(1), 0)[0]);
			Assert.Equal(HttpStatusCode.RequestedRangeNotSatisfiable, Fetch(url, _2chClient.DefaultDate, size)[0]);
			Assert.Equal(HttpStatusCode.ServiceUnavailable, Fetch("http://news.2ch.net/newsplus/dat/1600000000.dat", _2chClient.DefaultDate, 0)[0]);
			// a dat past the client's buffer fails as a download, and the program goes on
			System.IO.File.WriteAllText(System.IO.Path.Combine(Server.Data, "news.2ch.net/newsplus/dat/1700000902.dat"), Dat(20000), Encoding.GetEncoding(932));
			// 20000 posts overrun the client's buffer, which the client reports as 500.
			Assert.Equal(HttpStatusCode.InternalServerError, Fetch("http://news.2ch.net/newsplus/dat/1700000902.dat", _2chClient.DefaultDate, 0)[0]);
		}
	}
}
