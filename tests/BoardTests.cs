using System.IO;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class BoardTests
	{
		static YListView List(Control view)
		{
			foreach (Control c in view.Controls) if (c is YListView) return (YListView)c;
			return null;
		}

		static void Key(Control c, Keys k)
		{
			typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
				.Invoke(c, new object[] { new KeyEventArgs(k) });
			App.Pump();
		}

		[Fact]
		public void RefreshDownloadsTheMenuListsItsCategoriesAndTheNextStartReadsTheCache()
		{
			Server.Start();
			App.Ui(() =>
			{
				App.Fresh();
				MainForm form = App.Start();
				Assert.Empty(List(form.CategoryView).Items);
				App.Click(form, "menuItemUpdate");
				Assert.Equal(new[] { "ニュース", "ＰＣ等", "まちＢＢＳ" }, List(form.CategoryView).Items.ConvertAll(i => i.Text).ToArray());
				Assert.True(File.Exists(Path.Combine(_2chManager.Instance.Config.LogPath, "bbsmenu.html")));
				Assert.Equal(5, List(form.BoardListView).Items.Count);
				App.Exit(form);

				form = App.Start();
				Assert.Equal(3, List(form.CategoryView).Items.Count);
				Assert.Equal(5, List(form.BoardListView).Items.Count);

				// Enter on a category opens the board list at it, Enter on a board its threads
				List(form.CategoryView).SelectedIndex = 1;
				List(form.CategoryView).FocusedIndex = 1;
				Key(List(form.CategoryView).Controls[1].Controls[0], Keys.Return);
				Assert.Equal(ViewType.BoardList, form.ViewType);
				Assert.Equal("ソフトウェア", List(form.BoardListView).SelectedItem.SubItems[1].Text);
				List(form.BoardListView).FocusedIndex = List(form.BoardListView).SelectedIndex;
				Key(List(form.BoardListView).Controls[1].Controls[0], Keys.Return);
				Assert.Equal(ViewType.ThreadList, form.ViewType);
				Assert.Equal("software", form.ThreadListView.BoardInfo.BoardKey);
				Wait.Until(() => List(form.ThreadListView).Items.Count == 1);
				App.Exit(form);
			});
		}
	}
}
