/*
 * Base form that applies the shared configuration's font, foreground and background colours, and
 * sends its window messages through a ControlHooker. A WM_HOTKEY message whose wParam is 2 becomes
 * synthetic Backspace key events; every other message goes to the default window procedure.
 */
using System;
using System.Windows.Forms;
using Lorvotor._2ch;

namespace Lorvotor.Windows
{
	public class Y2FormBase : System.Windows.Forms.Form
	{
		ControlHooker m_Hooker;
		/// <summary>
		/// The manager's configuration is read on first access and cached, so later reads return
		/// the same object.
		/// </summary>
		protected _2chConfig Config
		{
			get
			{
				if (m_Config == null)
				{
					m_Config = _2chManager.Instance.Config;
				}
				return m_Config;
			}
		}
		private _2chConfig m_Config;

		public Y2FormBase()
		{
			m_Hooker = new ControlHooker();
			// The hook is installed before the colour and font setters run, so messages those
			// setters cause already pass through WndProc.
			m_Hooker.Hook(this, new ControlHooker.WndProcDelegate(WndProc));
			this.Font = Config.Font;
			this.ForeColor = Config.ForeColor;
			this.BackColor = Config.BackColor;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (m_Hooker != null)
			{
				// The hooker is released after the base form is disposed and then cleared, so a
				// second Dispose call skips it.
				m_Hooker.Dispose();
				m_Hooker = null;
			}
		}
	
		private int WndProc(IntPtr hwnd, uint msg, uint wParam, int lParam)
		{
			if (msg == 786 && wParam == 0x02)	//WM_HOTKEY
			{
				// keybd_event flag 2 marks a key-up event, so releasing the hotkey sends a
				// Backspace release and pressing it sends a Backspace press.
				if ((lParam & (1 << 12)) != 0)	//キーが離されたとき
				{
					Win32.keybd_event(0x08, 0x08, 2, 0);	//BS↑
				}
				else
				{
					Win32.keybd_event(0x08, 0x08, 0, 0);	//BS↓
				}
				return 0;
			}
			// Messages not handled above go to the default procedure with their original
			// arguments.
			return m_Hooker.CallDefaultWndProc(hwnd, msg, wParam, lParam);
		}
	}
}
