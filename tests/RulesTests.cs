/*
 * Unit checks of the parsing and bookkeeping rules. These are menu parsing, read and unread
 * counts, anchors, ini files, Unix time, range overlap, cookies, repeated headers, an IPv6 HTTP
 * exchange, font-measure caches and the built-in key bindings. Tests that touch the manager, the
 * log folder or fonts run through App.Ui. The rest run directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Common;
using Lorvotor.Net;
using Xunit;

namespace Y2.Tests
{
	public class RulesTests
	{
		[Fact]
		public void BbsMenuListsCategoriesWithTheirBoardsAndSkipsOtherHosts()
		{
			App.Ui(() =>
			{
				App.Fresh();
				string menu = "<BR><BR><B>ニュース</B><BR>\n"
					+ "<A HREF=http://news.2ch.net/newsplus/>ニュース速報+</A><br>\n"
					+ "<A HREF=http://www.example.com/other/>よそ</A><br>\n"
					+ "<BR><BR><B>空</B><BR>\n"
					+ "<BR><BR><B>地域</B><BR>\n"
					+ "<A HREF=http://kanto.machi.to/tokyo/>東京</A><br>\n";
				Util.WriteTextFile(_2chManager.Instance.Config.LogPath + "\\bbsmenu.html", _2chManager.MS932, menu);
				BbsMenu m = new BbsMenu();
				m.Load();
				// The empty "空" heading has no boards and is left out, and the link to another
				// host is skipped. Only two categories remain.
				Assert.Equal(new[] { "ニュース", "地域" }, m.Categories.ToArray());
				BoardInfo news = Assert.Single(m.GetBoards("ニュース"));
				Assert.Equal("news.2ch.net", news.Host);
				Assert.Equal("newsplus", news.BoardKey);
				Assert.Equal("ニュース速報+", news.BoardName);
				Assert.True(m.GetBoardInfo("地域", "tokyo").IsMachiBbs);
			});
		}

		[Fact]
		public void ThreadInfoCountsUnreadAndNewPosts()
		{
			ThreadInfo t = new ThreadInfo();
			t.ResNum = 10;
			Assert.Equal(0, t.NewResNum);
			t.YetNum = 6;
			// NewResNum is ResNum less YetNum: 10 − 6 = 4.
			Assert.Equal(4, t.NewResNum);
			t.CurNo = 4;
			Assert.Equal(4, t.ReadNo);
			// Remain counts from ReadNo up to YetNum: 6 − 4 = 2.
			Assert.Equal(2, t.Remain);
			t.CurNo = 2;
			// Setting CurNo below ReadNo does not lower it; ReadNo stays at 4.
			Assert.Equal(4, t.ReadNo);
			t.ReadNo = 12;
			Assert.Equal(0, t.Remain);
			// A ReadNo past ResNum raises ResNum to 12, and Remain drops to 0.
			Assert.Equal(12, t.ResNum);
		}

		[Fact]
		public void ParseAnchorReadsListsAndRangesUpToTheLastPost()
		{
			// Ranges and lists mix: "1-3, 5" gives 1, 2, 3 and 5.
			Assert.Equal(new[] { 1, 2, 3, 5 }, StrUtil.ParseAnchor(">>1-3, 5", 100).ToArray());
			// An open range runs to the last post given (10), and the HTML-escaped ">>" is
			// accepted too.
			Assert.Equal(new[] { 8, 9, 10 }, StrUtil.ParseAnchor("&gt;&gt;8-", 10).ToArray());
			// A reversed range keeps only its start.
			Assert.Equal(new[] { 5 }, StrUtil.ParseAnchor(">>5-3", 10).ToArray());
		}

		[Fact]
		public void IniFileWritesAndReadsBackEveryKey()
		{
			string path = Path.Combine(Path.GetTempPath(), "y2-test.ini");
			IniFile ini = new IniFile(path);
			ini.SetString("名前", "値 です");
			ini.SetInt("Count", 42);
			ini.Save();
			IniFile read = new IniFile(path);
			Assert.Equal("値 です", read.GetString("名前", "").TrimEnd('\r'));
			Assert.Equal(42, read.GetInt("Count", 0));
			// A key that was never set gives back the default passed in.
			Assert.Equal(-1, read.GetInt("Missing", -1));
		}

		[Fact]
		public void UnixTimeRangesCookiesAndHttpFollowTheirRules()
		{
			// Unix time counts from 1970-01-01 UTC, whatever kind the time is
			Assert.Equal(0, Util.DateTimeToUnixTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)));
			// The same instant given as local time still gives 86400, one day of seconds.
			Assert.Equal(86400, Util.DateTimeToUnixTime(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc).ToLocalTime()));
			// a range that holds another overlaps it
			MethodInfo overlap = typeof(Util).GetMethod("Overlap", BindingFlags.NonPublic | BindingFlags.Static);
			// Arguments are two ranges. 5–6 lies inside 1–10, so they overlap; 5–6 and 7–10 share
			// nothing.
			Assert.True((bool)overlap.Invoke(null, new object[] { 5, 6, 1, 10 }));
			Assert.False((bool)overlap.Invoke(null, new object[] { 5, 6, 7, 10 }));
			// a cookie is sent until it expires; a header given twice keeps its last value
			List<Cookie> cookies = new List<Cookie> { new Cookie("a", "1", "/", DateTime.Now.AddDays(1)), new Cookie("b", "2", "/", DateTime.Now.AddDays(-1)) };
			// The cookie that expired yesterday is left out, and each cookie sent ends with ';'.
			Assert.Equal("a=1;", Cookie.ToString(cookies));
			Assert.Equal("b=2", HttpResult.Parse("HTTP/1.0 200 OK\r\nSet-Cookie: a=1\r\nSet-Cookie: b=2\r\n\r\n<html></html>").Headers["Set-Cookie"]);
			// the HTTP client reaches a host whose address is IPv6
			System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.IPv6Loopback, 0);
			listener.Start();
			System.Threading.Tasks.Task.Run(() =>
			{
				using (System.Net.Sockets.TcpClient c = listener.AcceptTcpClient())
				{
					// The request is read before the answer is written, so the client gets its
					// answer after sending.
					c.GetStream().Read(new byte[1024], 0, 1024);
					byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\n\r\n<html>ok</html>");
					c.GetStream().Write(answer, 0, answer.Length);
				}
			});
			Assert.Equal(200, new HttpClient("::1", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port, 1024, HttpClient.DefaultUserAgent).GetByResult("/").Code);
			listener.Stop();
		}

		[Fact]
		public void FontCachesOfSizesThatDifferInTheFractionAreKeptApart()
		{
			App.Ui(() =>
			{
				string dir = Path.Combine(Path.GetTempPath(), "y2-measure");
				if (Directory.Exists(dir)) Directory.Delete(dir, true);
				Directory.CreateDirectory(dir);
				TextMeasure.Initialize(dir);
				TextMeasure.GetMeasure(new Font(FontFamily.GenericSansSerif, 9));
				TextMeasure.Terminate();
				// After the 9 pt measure is made and Terminate is called, a 9.5 pt request must
				// return a 9.5 pt font and not the 9 pt entry.
				Assert.Equal(9.5f, TextMeasure.GetMeasure(new Font(FontFamily.GenericSansSerif, 9.5f)).Font.Size);
				TextMeasure.Terminate();
			});
		}

		[Fact]
		public void EveryEmbeddedKeyBindingNamesAFunctionWithALabel()
		{
			// Fresh deletes key.ini and then makes a new manager, after which key.ini holds the
			// bindings read below.
			App.Fresh();
			string path = Path.Combine(App.Root, "key.ini");
			SortedList keys = IniFile.ReadIniFile(path);
			Assert.Equal(23, keys.Count);
			foreach (string name in keys.Keys)
			{
				// The part of the key name before '_' names the function, matched without regard
				// to case.
				_2chFunction f = (_2chFunction)Enum.Parse(typeof(_2chFunction), name.Split('_')[0], true);
				Assert.NotEqual(_2chFunction.None, f);
				Assert.NotEqual("", Util.GetDescriptionAttribute(f));
				// Each value is the integer of a Keys value, and the manager must map it back to
				// the same function.
				Assert.Equal(f, _2chManager.Instance.KeyToFunc((Keys)int.Parse((string)keys[name])));
			}
		}
	}
}
