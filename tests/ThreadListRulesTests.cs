/*
 * Checks thread-list rules below the UI: how ThreadListView parses a subject line into an item,
 * how the list comparer sorts each column, and that a board that did not move keeps its host.
 * Private and internal members are reached through reflection, and the tests that need a board
 * start the stub server first.
 */
using System;
using System.Collections.Generic;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class ThreadListRulesTests
	{
		/// <summary>
		/// cells[0] becomes the item's text, and the remaining cells become sub items in column
		/// order.
		/// </summary>
		static YListViewItem Row(params string[] cells)
		{
			YListViewItem item = new YListViewItem(cells[0]);
			for (int i = 1; i < cells.Length; i++) item.SubItems.Add(new YListViewSubItem(cells[i]));
			return item;
		}

		[Fact]
		public void ParseLineReadsKeyTitleAndCountAndRejectsBrokenLines()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				ThreadListView view = form.ThreadListView;
				// ParseLine needs a board, so the private m_BoardInfo is set directly instead of
				// opening the board.
				typeof(ThreadListView).GetField("m_BoardInfo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
					.SetValue(view, ThreadTests.Board("ニュース", "newsplus"));
				// The line is key.dat<>title (count): the last parenthesised number is the count,
				// earlier parentheses stay in the title, &amp; decodes, and the first argument
				// becomes the item's text.
				YListViewItem item = view.ParseLine(3, "1234567890.dat<>題名 (かっこ) &amp; (12)");
				ThreadInfo info = (ThreadInfo)item.Tag;
				Assert.Equal("1234567890", info.ThreadKey);
				Assert.Equal("題名 (かっこ) & ", info.Title);
				Assert.Equal(12, info.ResNum);
				Assert.Equal("3", item.Text);
				// An empty line, a key without a dot before <>, or a missing (count) each give
				// null.
				Assert.Null(view.ParseLine(4, ""));
				Assert.Null(view.ParseLine(4, "no dot here<>title (3)"));
				Assert.Null(view.ParseLine(4, "1234567890.dat<>no count"));

				// Machi lines use key.cgi,title(count) with a comma; with a space instead of the
				// comma the line gives null.
				YListViewItem machi = view.ParseLineMachiBbs(1, "1700000300.cgi,東京(2)");
				Assert.Equal("東京", ((ThreadInfo)machi.Tag).Title);
				Assert.Null(view.ParseLineMachiBbs(1, "1700000300.cgi 東京(2)"));
				App.Exit(form);
			});
		}

		[Fact]
		public void ComparerOrdersNumberTitleAscendingAndCountsRateNewDescending()
		{
			// ThreadListComparer is internal, so it is found by name and built through Activator
			// with the column index.
			Type comparer = typeof(MainForm).Assembly.GetType("Y2.ThreadListComparer");
			List<YListViewItem> rows = new List<YListViewItem> {
				Row("2", "い", "10", "1.5", ""),
				Row("10", "あ", "3", "20.0", "4"),
				Row("1", "う", "200", "0.3", "1"),
			};
			string[] Order(int column)
			{
				rows.Sort((IComparer<YListViewItem>)Activator.CreateInstance(comparer, column));
				return rows.ConvertAll(r => r.Text).ToArray();
			}
			// Column 0 compares numbers, so 1,2,10 rather than text order; title sorts ascending
			// (あ,い,う); count (200,10,3) and rate (20.0,1.5,0.3) sort descending; the new column
			// (4,1,empty) sorts descending with the empty one last.
			Assert.Equal(new[] { "1", "2", "10" }, Order(0));
			Assert.Equal(new[] { "10", "2", "1" }, Order(1));
			Assert.Equal(new[] { "1", "2", "10" }, Order(2));
			Assert.Equal(new[] { "10", "2", "1" }, Order(3));
			Assert.Equal(new[] { "10", "1", "2" }, Order(4));
		}

		[Fact]
		public void CheckServerMovedIsFalseForABoardThatDidNotMove()
		{
			Server.Start();
			App.Ui(() =>
			{
				App.Fresh();
				_2chManager.Instance.Menu.Update();
				BoardInfo board = ThreadTests.Board("ニュース", "newsplus");
				// CheckServerMoved is private; with the menu updated from the stub server,
				// newsplus keeps the host news.2ch.net.
				Assert.False((bool)typeof(BoardInfo).GetMethod("CheckServerMoved", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(board, null));
				Assert.Equal("news.2ch.net", board.Host);
			});
		}
	}
}
