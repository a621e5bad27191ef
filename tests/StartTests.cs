/*
 * Checks the first start and the saving at exit: after App.Start the category view shows and
 * key.ini exists, and a key binding and a history limit changed during the run are read back by a
 * new manager after exit. A second test writes TextMeasure's width cache to a .tmc file with
 * Terminate and reads it back after a new Initialize.
 */
using System.Drawing;
using System.IO;
using Lorvotor._2ch;
using Lorvotor.Common;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsCategoryViewAndExitSavesConfigAndKeys()
		{
			App.Ui(() =>
			{
				App.Fresh();
				MainForm form = App.Start();
				Assert.Equal(ViewType.Category, form.ViewType);
				Assert.True(form.CategoryView.Visible);
				Assert.EndsWith("起動しました。", App.Field<YLabel>(form, "textBoxMessage").Text);
				Assert.True(File.Exists(Path.Combine(App.Root, "key.ini")));

				// a binding changed in this run is in key.ini at the next start
				_2chManager.Instance.KeyBind[_2chFunction.Refresh].Add(System.Windows.Forms.Keys.F8);
				_2chManager.Instance.Config.HistoryMax = 7;
				App.Exit(form);
				Assert.True(File.Exists(Path.Combine(App.Root, "Y2.config")));

				_2chManager second = App.NewManager();
				Assert.Equal(7, second.Config.HistoryMax);
				Assert.Equal(_2chFunction.Refresh, second.KeyToFunc(System.Windows.Forms.Keys.F8));
			});
		}

		[Fact]
		public void TextMeasureReadsBackTheCacheThatTerminateSaved()
		{
			App.Ui(() =>
			{
				string dir = Path.Combine(Path.GetTempPath(), "y2-measure");
				Directory.CreateDirectory(dir);
				// The folder is emptied, so Assert.Single sees only the cache file this run
				// writes.
				foreach (string f in Directory.GetFiles(dir)) File.Delete(f);
				Font font = new Font(FontFamily.GenericSansSerif, 11);
				TextMeasure.Initialize(dir);
				int width = TextMeasure.GetMeasure(font).MeasureString("書き込みabc");
				Assert.True(width > 0);
				TextMeasure.Terminate();
				Assert.Single(Directory.GetFiles(dir, "*.tmc"));

				TextMeasure.Initialize(dir);
				// A new Font of the same family and size gets the same width and font name, which
				// come from the file Terminate wrote.
				TextMeasure read = TextMeasure.GetMeasure(new Font(FontFamily.GenericSansSerif, 11));
				Assert.Equal(width, read.MeasureString("書き込みabc"));
				Assert.Equal(font.Name, read.Font.Name);
				TextMeasure.Terminate();
			});
		}
	}
}
