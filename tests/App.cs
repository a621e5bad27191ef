using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Y2.Tests
{
	/// <summary>
	/// Runs the program as its Main does, on one UI thread that every test shares.
	/// </summary>
	public static class App
	{
		static readonly BlockingCollection<Action> s_Work = new BlockingCollection<Action>();
		static Exception s_AnswerError;

		static App()
		{
			Application.AddMessageFilter(new KeyPreprocessing());
			Thread t = new Thread(() => { foreach (Action a in s_Work.GetConsumingEnumerable()) a(); });
			t.IsBackground = true;
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
		}

		/// <summary>Runs the action on the UI thread and waits for it.</summary>
		public static void Ui(Action action)
		{
			Exception error = null;
			using (ManualResetEventSlim done = new ManualResetEventSlim())
			{
				s_Work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
				if (!done.Wait(TimeSpan.FromMinutes(2))) throw new TimeoutException("the UI thread did not finish; open forms: "
					+ string.Join(", ", new System.Collections.ArrayList(Application.OpenForms).ToArray()) + "; requests: " + string.Join(" / ", Server.Log.ToArray()));
			}
			if (s_AnswerError != null) error = error == null ? s_AnswerError : new AggregateException(s_AnswerError, error);
			s_AnswerError = null;
			if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>The folder of Y2.exe, where Y2.config and key.ini are kept.</summary>
		public static string Root
		{
			get { return Path.GetDirectoryName(typeof(MainForm).Assembly.Location); }
		}

		/// <summary>Removes what an earlier start left, so the next start is a first one.</summary>
		public static void Fresh()
		{
			foreach (string f in new[] { "Y2.config", "key.ini", "thread.his", "threadlist.his", "favorite.xml" })
				File.Delete(Path.Combine(Root, f));
			if (Directory.Exists(Path.Combine(Root, "log")))
				Directory.Delete(Path.Combine(Root, "log"), true);
			// and no folder listing that ThreadInfo kept of what was deleted here
			typeof(ThreadInfo).GetField("s_ExistsFileDir", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
			NewManager();
		}

		/// <summary>A new _2chManager, as a new process would make, reading Y2.config and key.ini.</summary>
		public static _2chManager NewManager()
		{
			typeof(_2chManager).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			return _2chManager.Instance;
		}

		/// <summary>Starts the program as Main does (on the UI thread).</summary>
		public static MainForm Start()
		{
			NewManager();
			TextMeasure.Initialize(_2chManager.Instance.Config.LogPath);
			MainForm form = new MainForm();
			form.Show();
			Pump();
			return form;
		}

		/// <summary>操作→終了, then what Main does after the message loop.</summary>
		public static void Exit(MainForm form)
		{
			Click(form, "menuItemExit");
			Pump();
			TextMeasure.Terminate();
		}

		/// <summary>
		/// Answers the modal forms (dialogs, message boxes) that open next, in turn: each answer
		/// gets the form, reads it and closes it.
		/// </summary>
		public static void Answer(params Action<Form>[] answers)
		{
			System.Collections.Generic.Queue<Action<Form>> queue = new System.Collections.Generic.Queue<Action<Form>>(answers);
			System.Collections.Generic.List<Form> seen = new System.Collections.Generic.List<Form>();
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 50;
			timer.Tick += (s, e) =>
			{
				foreach (Form f in new System.Collections.ArrayList(Application.OpenForms))
				{
					if (!f.Modal || !f.Visible || seen.Contains(f)) continue;
					seen.Add(f);
					// a kept dialog is answered anew when it opens again
					f.FormClosed += (o, a) => seen.Remove(f);
					Action<Form> answer = queue.Dequeue();
					if (queue.Count == 0) timer.Stop();
					// run outside the tick, so the timer goes on to answer the forms this one opens
					f.BeginInvoke(new Action(() =>
					{
						try { answer(f); }
						catch (Exception ex) { s_AnswerError = ex; f.Close(); }
					}));
					return;
				}
			};
			timer.Start();
		}

		/// <summary>The text of a message box.</summary>
		public static string MessageText(Form box)
		{
			return Field<string>(box, "msgbox_text");
		}

		/// <summary>
		/// A key pressed on the keyboard (xdotool), reaching the focused control of the main window
		/// as a user's key does; bound keys act through key.ini.
		/// </summary>
		public static void Key(MainForm form, Keys key)
		{
			string name;
			switch (key & Keys.KeyCode)
			{
				case Keys.Return: name = "Return"; break;
				case Keys.PageUp: name = "Prior"; break;
				case Keys.PageDown: name = "Next"; break;
				case Keys.Back: name = "BackSpace"; break;
				case Keys.OemPeriod: name = "period"; break;
				case Keys.Oemcomma: name = "comma"; break;
				case Keys.OemOpenBrackets: name = "bracketleft"; break;
				case Keys.OemCloseBrackets: name = "bracketright"; break;
				case Keys.OemQuestion: name = "slash"; break;
				default: name = (key & Keys.KeyCode).ToString(); break;
			}
			System.Diagnostics.Process.Start("xdotool", "key " + ((key & Keys.Shift) != 0 ? "shift+" : "") + name).WaitForExit();
			for (int i = 0; i < 10; i++) { Application.DoEvents(); Thread.Sleep(10); }
			Pump();
		}

		/// <summary>A menu opened, as its Popup handlers see it.</summary>
		public static void Popup(MenuItem menu)
		{
			typeof(MenuItem).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { EventArgs.Empty });
		}

		/// <summary>A key pressed in a list view, which takes the focus first.</summary>
		public static void ListKey(Lorvotor.Windows.YListView list, Keys key)
		{
			list.Focus();
			Key((MainForm)list.FindForm(), key);
		}

		/// <summary>The message bar's text.</summary>
		public static string Message(MainForm form)
		{
			return Field<Lorvotor.Windows.YLabel>(form, "textBoxMessage").Text;
		}

		/// <summary>
		/// What Application.Run does with a key before it dispatches it (ProcessCmdKey, and the
		/// dialog keys: arrows and Tab move the focus unless the control claims them), which
		/// Mono's DoEvents leaves out.
		/// </summary>
		class KeyPreprocessing : IMessageFilter
		{
			public bool PreFilterMessage(ref Message m)
			{
				Control c = m.Msg >= 0x100 && m.Msg <= 0x106 && m.Msg != 0x103 ? Control.FromHandle(m.HWnd) : null;
				return c != null && c.PreProcessControlMessage(ref m) == PreProcessControlState.MessageProcessed;
			}
		}

		public static void Pump()
		{
			for (int i = 0; i < 20; i++) Application.DoEvents();
		}

		public static T Field<T>(object owner, string name)
		{
			for (Type t = owner.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
				if (f != null) return (T)f.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		/// <summary>Clicks a menu item held in a field of the form.</summary>
		public static void Click(object owner, string menuItem)
		{
			Field<MenuItem>(owner, menuItem).PerformClick();
			Pump();
		}
	}
}

namespace Y2.Tests
{
	public static class Wait
	{
		/// <summary>Pumps the UI thread until the condition holds (at most 20 s).</summary>
		public static void Until(Func<bool> condition)
		{
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			while (!condition())
			{
				if (sw.Elapsed.TotalSeconds > 20)
					throw new TimeoutException("message: " + (MainForm.GetInstance() == null ? "" : App.Message(MainForm.GetInstance()))
						+ "; requests: " + string.Join(" / ", Server.Log.ToArray()));
				Application.DoEvents();
				Thread.Sleep(10);
			}
			App.Pump();
		}
	}
}
