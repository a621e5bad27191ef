/*
 * Drives the settings dialog through the main form's menu and checks what it writes back to the
 * shared _2chManager config and key bindings. Each test runs on the UI thread through App.Ui after
 * App.Fresh, and the dialogs a click opens are answered by handlers queued with App.Answer before
 * that click. The first test edits three pages, presses OK, and then checks the config, the copied
 * log folder, the thread view's link colour and a manager built anew. It then shows that Cancel
 * and a refused folder leave the config as it was. The other tests cover a number box's range
 * warning and SetConfigToObject.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;
using Xunit;

namespace Y2.Tests
{
	public class SettingTests
	{
		/// <summary>
		/// Returns the first direct child of the dialog that is a T, or null; only top-level
		/// controls are searched, so a page nested deeper would not be found.
		/// </summary>
		static T Page<T>(Form f) where T : Control
		{
			foreach (Control c in f.Controls) if (c is T) return (T)c;
			return null;
		}

		/// <summary>A click on a button of a dialog.</summary>
		static void Press(Control button)
		{
			// OnClick is protected, so it is reached by reflection; this raises Click without any
			// mouse input and moves no focus, which is why the key boxes below are focused by hand
			// first.
			typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
		}

		[Fact]
		public void OkAppliesAndKeepsEveryPageCancelChangesNothing()
		{
			App.Ui(() =>
			{
				App.Fresh();
				MainForm form = App.Start();
				_2chConfig config = _2chManager.Instance.Config;
				string oldLog = config.LogPath;
				// A marker file in a subfolder of the old log folder shows after OK that changing
				// the log path copies the old contents into the new folder.
				Directory.CreateDirectory(oldLog + "/ニュース");
				File.WriteAllText(oldLog + "/ニュース/marker.txt", "x");
				string newLog = Path.Combine(Path.GetTempPath(), "y2-newlog");
				// The target folder is removed and made again, so a marker left from an earlier
				// run cannot make the copy check pass.
				if (Directory.Exists(newLog)) Directory.Delete(newLog, true);
				Directory.CreateDirectory(newLog);
				// Filled in by the last handler, so the colour dialog can still be checked after
				// the settings dialog has closed.
				Form colours = null;

				// The handlers follow the order in which dialogs open in this test: the settings
				// dialog, the folder dialog from the folder button, then the colour dialog twice.
				App.Answer(f =>
				{
					UcSettingSystem basic = Page<UcSettingSystem>(f);
					// The value set here comes back as config.HistoryMax after OK.
					App.Field<YNumericBox>(basic, "numericBox2").Value = 4;
					// the folder button opens the Windows Forms folder dialog (cancelled below)
					FileSelectControl folder = App.Field<FileSelectControl>(basic, "fileSelectControl1");
					Control button = App.Field<Control>(folder, "button1");
					Press(button);
					// The folder dialog was answered with Cancel, so the path must still be the
					// old log folder.
					Assert.Equal(oldLog, folder.Path);
					folder.Path = newLog;
					CheckBox maru = App.Field<CheckBox>(basic, "checkBox7");
					// textBox8 follows checkBox7: it is disabled while the box is unchecked and
					// enabled while it is checked; the box is unchecked again before OK.
					Assert.False(App.Field<TextBox>(basic, "textBox8").Enabled);
					maru.CheckState = CheckState.Checked;
					Assert.True(App.Field<TextBox>(basic, "textBox8").Enabled);
					maru.CheckState = CheckState.Unchecked;
					// Switches the dialog to its view page, which Page then finds among the form's
					// controls.
					App.Field<MenuItem>(f, "menuItemView").PerformClick();
					// the margins are offered once each, and the one picked is kept
					ComboBox margin = App.Field<ComboBox>(Page<UcSettingView>(f), "m_ComboBoxMargine2");
					// Five entries; index 2 is picked and comes back as a Margine of 2 after OK.
					Assert.Equal(5, margin.Items.Count);
					margin.SelectedIndex = 2;
					// the colour button opens ColorSelectForm (answered below)
					Control link = App.Field<belnoro.Windows.Uc.ColorSelectCtl>(Page<UcSettingView>(f), "colorSelectLinkColor9");
					// The first opening is answered by the handler that sets the colour to
					// 200,0,100 and presses OK.
					Press(link);
					// opened again (its window made anew), it keeps its palette
					Press(link);
					App.Field<MenuItem>(f, "menuItemKey").PerformClick();
					// Each binding control is named "key" followed by the function's number; only
					// the one for Refresh is changed.
					foreach (Control c in Page<UcSettingKey>(f).Controls)
						if (c.Name == "key" + (int)_2chFunction.Refresh)
						{
							// a click on the other box, after the first lost the focus, captures there
							belnoro.Windows.Uc.KeyBindCtl key = (belnoro.Windows.Uc.KeyBindCtl)c;
							Control box1 = App.Field<Control>(key, "textBox1"), box2 = App.Field<Control>(key, "textBox2");
							// Each box is focused before its click because Press moves no focus;
							// the text 受付中 in the second box shows that it took the capture.
							box1.Focus();
							Press(box1);
							box2.Focus();
							Press(box2);
							Assert.Equal("受付中", box2.Text);
							box1.Focus();
							// F8 as the second key is what KeyToFunc maps back to Refresh after OK
							// and after the restart.
							key.Key1 = Keys.F5;
							key.Key2 = Keys.F8;
						}
					App.Field<MenuItem>(f, "menuItemOk").PerformClick();
				}, dialog => dialog.DialogResult = DialogResult.Cancel, colors =>
				{
					((belnoro.Windows.Uc.ColorSelectForm)colors).Color = Color.FromArgb(200, 0, 100);
					App.Field<MenuItem>(colors, "menuItemOk").PerformClick();
				}, again =>
				{
					colours = again;
					// m_ColorButtons[0] is the first palette button, which must give pure red,
					// 255,0,0.
					Control red = App.Field<System.Collections.Generic.List<YButton>>(again, "m_ColorButtons")[0];
					Press(red);
					Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), ((belnoro.Windows.Uc.ColorSelectForm)again).Color.ToArgb());
					App.Field<MenuItem>(again, "menuItemCancel").PerformClick();
				});
				// Opening the settings dialog runs the queued handlers; the assertions below run
				// once the dialog has closed.
				App.Click(form, "menuItemSetting");
				// the kept colour dialog lets go of the settings dialog
				Assert.Null(colours.Owner);
				Assert.Equal(4, config.HistoryMax);
				Assert.Equal(2, config.Margine);
				Assert.Equal(newLog, config.LogPath);
				Assert.True(File.Exists(newLog + "/ニュース/marker.txt"));
				// The link colour reaches the open thread view's box, not only the config.
				Assert.Equal(Color.FromArgb(200, 0, 100).ToArgb(), ThreadTests.Box(form.ThreadView).LinkColor.ToArgb());
				Assert.Equal(_2chFunction.Refresh, _2chManager.Instance.KeyToFunc(Keys.F8));

				// キャンセル leaves config and keys as they were; a folder that does not exist is refused
				string refused = null;
				// A changed number followed by Cancel must leave HistoryMax at 4.
				App.Answer(f =>
				{
					App.Field<YNumericBox>(Page<UcSettingSystem>(f), "numericBox2").Value = 9;
					App.Field<MenuItem>(f, "menuItemCancel").PerformClick();
				});
				App.Click(form, "menuItemSetting");
				Assert.Equal(4, config.HistoryMax);
				// For a folder that does not exist, OK brings up a message box; its text is kept,
				// the box is closed, and the dialog stays open.
				App.Answer(f =>
				{
					App.Field<FileSelectControl>(Page<UcSettingSystem>(f), "fileSelectControl1").Path = "/no/such/folder";
					App.Field<MenuItem>(f, "menuItemOk").PerformClick();
				}, box => { refused = App.MessageText(box); box.Close(); });
				App.Click(form, "menuItemSetting");
				Assert.Equal("フォルダ：/no/such/folder は存在しません!", refused);
				// so is a folder inside the log folder, which the copy would fill with itself
				string inside = Path.Combine(newLog, "sub");
				Directory.CreateDirectory(inside);
				App.Answer(f =>
				{
					App.Field<FileSelectControl>(Page<UcSettingSystem>(f), "fileSelectControl1").Path = inside;
					App.Field<MenuItem>(f, "menuItemOk").PerformClick();
				}, box => { refused = App.MessageText(box); box.Close(); });
				App.Click(form, "menuItemSetting");
				Assert.Equal("ログフォルダ設定：このフォルダは指定できません!", refused);
				// Neither refused folder replaced the log path set by the first OK.
				Assert.Equal(newLog, config.LogPath);
				App.Exit(form);

				// in force after a restart
				_2chManager next = App.NewManager();
				Assert.Equal(4, next.Config.HistoryMax);
				Assert.Equal(newLog, next.Config.LogPath);
				Assert.Equal(Color.FromArgb(200, 0, 100).ToArgb(), ((Color)next.Config.LinkColor).ToArgb());
				Assert.Equal(_2chFunction.Refresh, next.KeyToFunc(Keys.F8));
				// The old log path is put back on the reloaded manager before it is disposed.
				next.Config.LogPath = oldLog;
				next.Dispose();
			});
		}

		[Fact]
		public void ANumberOutOfRangeOrEmptyWarnsOnceAndCanBeCorrected()
		{
			App.Ui(() =>
			{
				App.Fresh();
				MainForm form = App.Start();
				int boxes = 0;
				TextBox history = null;
				// Three handlers: the settings dialog, then the first and the second warning box.
				App.Answer(f =>
				{
					history = App.Field<YNumericBox>(Page<UcSettingSystem>(f), "numericBox2");
					history.Focus();
					// 123 lies outside 1-16; Tab away from the box brings one warning, and the
					// focus goes back to the box.
					history.Text = "123";
					App.Key(form, Keys.Tab);
					Assert.Equal(1, boxes);
					Assert.True(history.Focused);
					// An empty box is refused the same way, which brings the second warning.
					history.Text = "";
					App.Key(form, Keys.Tab);
					Assert.Equal(2, boxes);
					// By this point the second warning's handler has set the box to 4, so OK
					// applies 4.
					App.Field<MenuItem>(f, "menuItemOk").PerformClick();
				}, box =>
				{
					boxes++;
					Assert.Equal("数値が入力範囲外です。(1-16)", App.MessageText(box));
					box.Close();
				}, box =>
				{
					// the number corrected, so that a box shown again in turn ends there
					boxes++;
					history.Text = "4";
					box.Close();
				});
				App.Click(form, "menuItemSetting");
				Assert.Equal(4, _2chManager.Instance.Config.HistoryMax);
				App.Exit(form);
			});
		}
	
		[Fact]
		public void SetConfigToObjectCopiesTheViewSettingsOntoWhatHasThem()
		{
			App.Ui(() =>
			{
				App.Fresh();
				// No main form is started in this test, so TextMeasure is initialised by hand on
				// the log folder.
				Lorvotor.Common.TextMeasure.Initialize(_2chManager.Instance.Config.LogPath);
				_2chConfig config = _2chManager.Instance.Config;
				config.Margine = 3;
				config.GridLines = true;
				config.ForeColor = Color.FromArgb(1, 2, 3);
				YListView list = new YListView();
				// True for a YListView, which takes the margin, grid lines and fore colour; false
				// for a plain object, which has none of them.
				Assert.True(config.SetConfigToObject(list));
				Assert.Equal(3, list.Margine);
				Assert.True(list.GridLines);
				Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), list.ForeColor.ToArgb());
				Assert.False(config.SetConfigToObject(new object()));
				list.Dispose();
			});
		}
	}
}
