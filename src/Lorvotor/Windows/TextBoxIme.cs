/*
 * A TextBox that applies a chosen IME mode each time it gains focus and, when single-line, can
 * keep Up and Down keys away from the native edit control. The constructor hooks the window
 * procedure through m_Hooker, so every message passes through WndProc, which hands all but the
 * intercepted keys to the default procedure. GetResultString reads the finished IME result text,
 * falling back to Text when there is no input context.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Lorvotor.Common;

namespace Lorvotor.Windows
{
    public class TextBoxIme : TextBox
    {
        #region 変数
        protected bool m_ImeStatus = false;

        private IntPtr m_hIme = IntPtr.Zero;
        protected ControlHooker m_Hooker = new ControlHooker();

        /// <summary>
        /// Flag for ImmAssociateContextEx that restores the window's default input context.
        /// </summary>
        private const uint IACE_DEFAULT = 0x0010;
        #endregion

        /// <summary>
        /// The stored mode is read only in OnGotFocus, so a value assigned while the box has focus
        /// is dropped rather than applied later.
        /// </summary>
        public ImeMode ImeMode
        {
            get
            {
                return m_ImeMode;
            }
            set
            {
                if (Focused)
                {
                    return;
                }
                m_ImeMode = value;

            }
        }
        private ImeMode m_ImeMode = ImeMode.NoControl;

        public bool DisableUpDown
        {
            get
            {
                return m_DisableUpDown;
            }
            set
            {
                m_DisableUpDown = value;
            }
        }
        private bool m_DisableUpDown = false;

        public bool UpDownOnTail
        {
            get
            {
                return m_UpDownOnTail;
            }
            set
            {
                m_UpDownOnTail = value;
            }
        }
        private bool m_UpDownOnTail = true;


        public TextBoxIme()
            : base()
        {
            // In the designer no hook is installed, so WndProc never runs there.
            if (Util.InDesigner)
            {
                return;
            }
            m_Hooker.Hook(this, new ControlHooker.WndProcDelegate(WndProc));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            if (Util.InDesigner)
            {
                return;
            }

            base.OnHandleCreated(e) ;
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);
        }

        private int WndProc(IntPtr hwnd, uint msg, uint wParam, int lParam)
        {
            // Only single-line boxes with DisableUpDown set are affected: Up and Down key-down and
            // key-up messages are raised as KeyDown and KeyUp events, and returning 0 without the
            // default procedure keeps the edit control from acting on them.
            if (!Multiline && DisableUpDown)
            {
                if (msg == ControlHooker.WM_KEYDOWN)
                {
                    if (wParam == (uint)Keys.Down || wParam == (uint)Keys.Up)
                    {
                        KeyEventArgs e = new KeyEventArgs((Keys)wParam);
                        OnKeyDown(e);
                        return 0;
                    }
                }
                else if (msg == ControlHooker.WM_KEYUP)
                {
                    if (wParam == (uint)Keys.Down || wParam == (uint)Keys.Up)
                    {
                        KeyEventArgs e = new KeyEventArgs((Keys)wParam);
                        OnKeyUp(e);
                        return 0;
                    }
                }
            }
            return m_Hooker.CallDefaultWndProc(hwnd, msg, wParam, lParam);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            if (Util.InDesigner)
            {
                return;
            }

            base.OnGotFocus(e);
            // Inherit restores the default context, Disable detaches any context so no composition
            // is possible, and every other mode, NoControl included, gets the default context with
            // the IME opened only for On.
            if (m_ImeMode == ImeMode.Inherit)
            {
                ImeManager.ImmAssociateContextEx(Handle, IntPtr.Zero, IACE_DEFAULT);
            }
            else if (m_ImeMode == ImeMode.Disable)
            {
                ImeManager.ImmAssociateContext(Handle, IntPtr.Zero);
            }
            else
            {
                // Imeを許可する
                ImeManager.ImmAssociateContextEx(Handle, IntPtr.Zero, IACE_DEFAULT);
                IntPtr hIme = ImeManager.ImmGetContext(Handle);
                ImeManager.ImmSetOpenStatus(hIme, (m_ImeMode == ImeMode.On));
                // Each ImmGetContext is paired with ImmReleaseContext, as the Win32 IME API
                // requires.
                ImeManager.ImmReleaseContext(Handle, hIme);
            }
        }
        public string GetResultString()
        {
            IntPtr hIme = ImeManager.ImmGetContext(Handle);
            if (hIme == IntPtr.Zero)
            {
                return Text;
            }
            StringBuilder sb = new StringBuilder(1024);
            // GCS_RESULTSTR asks for the completed text rather than the pending composition, read
            // into a buffer of capacity 1024.
            ImeManager.ImmGetCompositionString(hIme, ImeManager.GCS_RESULTSTR, sb, 1024);
            ImeManager.ImmReleaseContext(Handle, hIme);
            return sb.ToString();
        }
    }
}
