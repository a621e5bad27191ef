/*
 * Covers a machi-type board. One test opens its thread list, reads a thread, posts to it and
 * fetches only the posts after the last one held. It also checks that the thread's URL resolves to
 * the same ThreadInfo object. A second test feeds raw lines of this board type to SetDat and
 * checks which lines become posts.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Common;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class MachiTests
	{
		[Fact]
		public void MachiBoardListsReadsPostsAndReadsOnlyTheNewPosts()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				ThreadTests.OpenBoard(form, ThreadTests.Board("まちＢＢＳ", "tokyo"));
				// The board serves a single thread, so Single fails if the list holds any other
				// count.
				YListViewItem row = ThreadTests.List(form.ThreadListView).Items.Single();
				Assert.Equal("東京の雑談スレ", row.SubItems[1].Text);
				ThreadInfo info = (ThreadInfo)row.Tag;
				ThreadTests.OpenThread(form, info, 2);
				Y2chDat dat = ThreadTests.Box(form.ThreadView).Dat;
				Assert.Equal("wxyz9012", dat.GetRes(2).Id);

				// write through write.cgi, no default name
				App.Answer(f =>
				{
					App.Field<TextBoxIme>(f, "textBoxRes").Text = "まちの書き込み";
					App.Field<MenuItem>(f, "menuItemWrite").PerformClick();
				});
				// The write form is modal, so its answer is queued before the click that opens it;
				// the answer fills in the text and sends the post.
				App.Click(form, "menuItemWrite");
				App.Click(form, "menuItemUpdate");
				Wait.Until(() => !info.Downloading && dat.MaxResNo == 3);
				Assert.Contains(Server.Log.ToArray(), l => l.Contains("POST http://kanto.machi.to/bbs/write.cgi?BBS=tokyo&KEY=1700000300"));
				// The fetch asks from post 3 onward ("3-"), so only the new post is downloaded and
				// the two held posts are not read again.
				Assert.Contains(Server.Log.ToArray(), l => l.Contains("/bbs/offlaw.cgi/tokyo/1700000300/3-"));
				// The post was sent with no name, so the default name is the one read back.
				Assert.Equal("名無しさん", dat.GetRes(3).Name);

				// the machi thread URL in post 2 names this same thread
				ThreadInfo linked = _2chManager.Instance.ParseThreadUrl("http://kanto.machi.to/bbs/read.pl?BBS=tokyo&KEY=1700000300");
				// Same, not Equal: parsing the URL returns the ThreadInfo already held for the
				// thread, not a copy of it.
				Assert.Same(info, linked);
				App.Exit(form);
			});
		}

		[Fact]
		public void ParseResMachiTakesTheNumberFromTheLineAndRejectsOthers()
		{
			App.Ui(() =>
			{
				Y2chDat dat = ThreadRulesTests.NewDat("<A HREF=http://kanto.machi.to/tokyo/>東京</A>");
				dat.SetDat("1<>名無し<>sage<>2023/11/15(水) 13:00:00 ID:stuv5678<> こんにちは <>東京スレ\n"
					+ "x<>no number<><>d<> b <>\n"
					+ "5<>太郎<><>2023/11/15(水) 13:05:00<> &gt;&gt;1 <>\n", Y2chBbsType.MachiBbs);
				// The post number comes from the first field of each line, so the lines give posts
				// 1 and 5. The "x" line has no number and is dropped.
				Assert.Equal(new[] { 1, 5 }, dat.Items.Cast<Y2chRes>().Select(r => r.ResNo).ToArray());
				Assert.Equal("stuv5678", dat.GetRes(1).Id);
				Assert.Equal("sage", dat.GetRes(1).Mail);
				// The title is read from the last field of the first line.
				Assert.Equal("東京スレ", dat.Info.Title);
				Assert.Equal("太郎", dat.GetRes(5).Name);
			});
		}
	}
}
