/*
 * Tests the list and thread search, the View and Setup menus, and the view keys. The "/" key opens
 * a search box in the message bar. Typing selects the first match, arrows and F3 move between
 * matches, and in a thread the matching line becomes the top line. Other tests change the font
 * size through the font menu, whose five items are rebuilt on each popup. They also switch the
 * margin and grid and toggle full screen. F7 and F6 step between views. A last test calls
 * OnSearchItem directly to check its direction and end rules.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class SearchAndViewTests
	{
		/// <summary>
		/// The last subitem of a board row holds the board name, so trimming it gives the text the
		/// asserts compare.
		/// </summary>
		static string Selected(YListView list)
		{
			return list.SelectedItem.SubItems[list.SelectedItem.SubItems.Count - 1].Text.Trim();
		}

		[Fact]
		public void SearchBoxSelectsMatchesMovesBetweenThemAndKeepsTheWord()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				form.SetView(ViewType.BoardList);
				YListView boards = ThreadTests.List(form.BoardListView);
				TextBoxIme box = App.Field<TextBoxIme>(form, "textSearch");
				App.Key(form, Keys.OemQuestion);
				Assert.True(box.Visible);
				// the box shows whole in the message bar, where its window lies on the screen
				Assert.True(box.Parent.RectangleToScreen(box.Parent.ClientRectangle).Contains(new System.Drawing.Rectangle(box.PointToScreen(System.Drawing.Point.Empty), box.Size)));
				box.Text = "ニュース";
				Assert.Equal("ニュース速報+", Selected(boards));
				// With the box open, Down moves to the next match and Up to the previous one.
				App.Key(form, Keys.Down);
				Assert.Equal("旧ニュース", Selected(boards));
				App.Key(form, Keys.Up);
				Assert.Equal("ニュース速報+", Selected(boards));
				// Return closes the box but keeps the word, so F3 and Shift+F3 below step forward
				// and back with it.
				App.Key(form, Keys.Return);
				Assert.False(box.Visible);
				App.Key(form, Keys.F3);
				Assert.Equal("旧ニュース", Selected(boards));
				App.Key(form, Keys.Shift | Keys.F3);
				Assert.Equal("ニュース速報+", Selected(boards));
				Assert.StartsWith("ニュース | ", App.Message(form));

				// in a thread, the line holding the word becomes the top line
				ThreadTests.OpenThread(form, _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1700000000"), 4);
				Y2chBox thread = ThreadTests.Box(form.ThreadView);
				App.Key(form, Keys.OemQuestion);
				box.Text = "三行目";
				// The word is in post 3, so that post becomes the current one.
				Assert.Equal(3, thread.CurResNo);
				Assert.Contains(thread.Dat.GetShowLine(thread.TopLine), w => w.Text.Contains("三行目"));
				App.Exit(form);
			});
		}

		[Fact]
		public void ViewMenuChangesFontMarginGridFullScreenAndTheViewKeysStep()
		{
			Server.Start();
			App.Ui(() =>
			{
				MainForm form = ThreadTests.StartWithMenu();
				_2chConfig config = _2chManager.Instance.Config;
				// opening 設定 readies the font items, however their submenu is opened
				MenuItem font = App.Field<MenuItem>(form, "menuItemFont");

				// a smaller font keeps a long thread's top post, though its old line lies past the new last line
				for (int i = 0; i < 25; i++) Server.AddPost("news.2ch.net/newsplus", "1700000000", "長いスレ");
				ThreadTests.OpenThread(form, _2chManager.Instance.GetThreadInfo(ThreadTests.Board("ニュース", "newsplus"), "1700000000"), 29);
				Y2chBox thread = ThreadTests.Box(form.ThreadView);
				config.FontSize = 22;
				App.Popup(App.Field<MenuItem>(form, "menuItemSetUp"));
				// Item 4 is the last of the five sizes. At 22 pt they run from 20 to 24, so this
				// picks 24 pt.
				font.MenuItems[4].PerformClick();
				App.Key(form, Keys.End);
				int top = thread.CurResNo;
				config.FontSize = 7;
				App.Popup(App.Field<MenuItem>(form, "menuItemSetUp"));
				// At 7 pt the items run from 5 to 9, so item 4 gives 9 pt. That is the size
				// asserted below.
				font.MenuItems[4].PerformClick();
				// Going from 24 pt to 9 pt keeps the same current post, although the top line it
				// had at 24 pt lies past the last line at 9 pt.
				Assert.Equal(top, thread.CurResNo);
				form.ViewType = ViewType.Category;
				Assert.Equal(9, config.FontSize);
				Assert.Equal(9, (int)form.ThreadView.Font.Size);
				Assert.Equal(9, (int)ThreadTests.List(form.CategoryView).Font.Size);
				// The new size reaches the thread view, the category list and the favourite list.
				Assert.Equal(9, (int)form.FavoriteForm.m_MainList.Font.Size);

				App.Popup(App.Field<MenuItem>(form, "menuItemView"));
				App.Click(form, "menuItemGrid");
				Assert.True(config.GridLines);
				// A zero margin turns the grid off as well.
				App.Click(form, "menuItemMargine0");
				Assert.Equal(0, config.Margine);
				Assert.False(config.GridLines);
				Assert.Equal(0, ThreadTests.List(form.CategoryView).Margine);
				App.Popup(App.Field<MenuItem>(form, "menuItemView"));
				App.Click(form, "menuItemGrid");
				Assert.True(config.GridLines);
				// Turning the grid back on sets the margin to 1.
				Assert.Equal(1, config.Margine);

				config.FullScreenWithoutMenu = true;
				// With FullScreenWithoutMenu set, F11 toggles the menu bar each time it is
				// pressed.
				App.Key(form, Keys.F11);
				Assert.Null(form.Menu);
				App.Key(form, Keys.F11);
				Assert.NotNull(form.Menu);
				App.Key(form, Keys.F11);
				Assert.Null(form.Menu);
				// F1 brings the menu back while the window is in full screen.
				App.Key(form, Keys.F1);
				Assert.NotNull(form.Menu);

				string version = null;
				App.Answer(b => { version = App.MessageText(b); b.Close(); });
				App.Click(form, "menuItemVersion");
				Assert.Contains("0.96", version);

				// From the category view F7 goes to the board list. Four presses from the category
				// view end on the thread view, and F6 steps back to the thread list.
				App.Key(form, Keys.F7);
				Assert.Equal(ViewType.BoardList, form.ViewType);
				App.Key(form, Keys.F7);
				App.Key(form, Keys.F7);
				App.Key(form, Keys.F7);
				Assert.Equal(ViewType.Thread, form.ViewType);
				App.Key(form, Keys.F6);
				Assert.Equal(ViewType.ThreadList, form.ViewType);
				App.Exit(form);
			});
		}

		[Fact]
		public void FontMenuOffersFiveSizesFromTwoBelowWithinFourToTwentyFour()
		{
			App.Ui(() =>
			{
				App.Fresh();
				MainForm form = App.Start();
				MenuItem font = App.Field<MenuItem>(form, "menuItemFont");
				// The size is set before the popup, because the popup builds the items from it.
				// Each checked item is marked with "*".
				string[] Sizes(int size)
				{
					_2chManager.Instance.Config.FontSize = size;
					App.Popup(font);
					return font.MenuItems.Cast<MenuItem>().Select(m => m.Text.Trim() + (m.Checked ? "*" : "")).ToArray();
				}
				// Five sizes start two below the current one: 9 gives 7–11, with 9 checked.
				Assert.Equal(new[] { "7 pt", "8 pt", "9 pt*", "10 pt", "11 pt" }, Sizes(9));
				// The range is kept at 4 or above, so 5 gives 4–8, with 5 checked.
				Assert.Equal(new[] { "4 pt", "5 pt*", "6 pt", "7 pt", "8 pt" }, Sizes(5));
				// The range is kept at 24 or below, so 26 gives 20–24, with nothing checked.
				Assert.Equal(new[] { "20 pt", "21 pt", "22 pt", "23 pt", "24 pt" }, Sizes(26));
				App.Exit(form);
			});
		}

		[Fact]
		public void ListSearchGoesBothWaysStepsOnlyForTheSameWordAndStopsAtTheEnds()
		{
			App.Ui(() =>
			{
				App.Fresh();
				Lorvotor.Common.Util.WriteTextFile(_2chManager.Instance.Config.LogPath + "\\bbsmenu.html", _2chManager.MS932,
					"<BR><BR><B>あ</B><BR>\n<A HREF=http://a.2ch.net/a1/>犬</A><br>\n<A HREF=http://a.2ch.net/a2/>猫</A><br>\n<A HREF=http://a.2ch.net/a3/>犬猫</A><br>\n");
				MainForm form = App.Start();
				BoardListView view = form.BoardListView;
				YListView list = ThreadTests.List(view);
				// The rows are 犬, 猫 and 犬猫. The first search for "犬" selects row 0.
				view.OnSearchItem("犬", false, true, true);
				Assert.Equal(0, list.SelectedIndex);
				view.OnSearchItem("犬", false, false, true);
				Assert.Equal(2, list.SelectedIndex);
				view.OnSearchItem("犬", false, false, true);
				// No match lies after row 2, so the selection stays at the end.
				Assert.Equal(2, list.SelectedIndex);
				view.OnSearchItem("犬", false, false, false);
				// Searching backward from row 2 for the same word steps back to row 0.
				Assert.Equal(0, list.SelectedIndex);
				// a new word starts at the current item, which may match again
				view.OnSearchItem("犬猫", false, false, false);
				// No row at or before row 0 holds "犬猫", so the selection stays put.
				Assert.Equal(0, list.SelectedIndex);
				list.SelectedIndex = 2;
				view.OnSearchItem("猫", false, false, false);
				// A new word is tried on the current row first, and row 2 holds "猫", so it stays.
				Assert.Equal(2, list.SelectedIndex);
				view.OnSearchItem("猫", false, false, false);
				// The same word again steps back to row 1.
				Assert.Equal(1, list.SelectedIndex);
				App.Exit(form);
			});
		}
	}
}
