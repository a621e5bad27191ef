using System;
using System.Windows.Forms;

using System.Runtime.InteropServices;

namespace Lorvotor.Windows
{
    public class ControlHooker : IDisposable
    {
        public delegate int WndProcDelegate(IntPtr hwnd, UInt32 msg, UInt32 wParam, Int32 lParam);
        public const uint WM_KEYDOWN = 0x100, WM_KEYUP = 0x101;

        bool m_Disposed = false;
        IntPtr m_OldWndProc;
        IntPtr m_TargetHandle;
        WndProcDelegate m_WndProc;
        IntPtr m_WndProcPtr;
        Control m_Target = null;
        public Control Target
        {
            get
            {
                return m_Target;
            }
        }

        public void Hook(Control c, WndProcDelegate proc)
        {
            if (m_Target != null)
            {
                throw new Exception("既にフック済です");
            }
            m_Disposed = false;
            m_Target = c;

            m_WndProc = proc;
            m_WndProcPtr = Marshal.GetFunctionPointerForDelegate(m_WndProc);

            if (c.IsHandleCreated)
            {
                m_TargetHandle = m_Target.Handle;
                m_OldWndProc = Win32.SetWindowLong(m_TargetHandle, Win32.GWLP_WNDPROC, m_WndProcPtr);
            }
            m_Target.HandleCreated += m_Target_HandleCreated;
            m_Target.HandleDestroyed += m_Target_HandleDestroyed;
        }

        private void m_Target_HandleCreated(object sender, EventArgs e)
        {
            if (m_Target != null)
            {
                m_TargetHandle = m_Target.Handle;
                m_OldWndProc = Win32.SetWindowLong(m_TargetHandle, Win32.GWLP_WNDPROC, m_WndProcPtr);
            }
        }

        private void m_Target_HandleDestroyed(object sender, EventArgs e)
        {
            if (m_TargetHandle != System.IntPtr.Zero
                && m_OldWndProc != System.IntPtr.Zero)
            {
                Win32.SetWindowLong(m_TargetHandle, Win32.GWLP_WNDPROC, m_OldWndProc);
                m_TargetHandle = System.IntPtr.Zero;
                m_OldWndProc = System.IntPtr.Zero;
            }
            
        }

        public int CallDefaultWndProc(IntPtr hwnd, UInt32 msg, UInt32 wParam, Int32 lParam)
        {
            if (m_OldWndProc == System.IntPtr.Zero)
            {
                return 0;
            }
            return Win32.CallWindowProc(m_OldWndProc, hwnd, msg, wParam, lParam);
        }


        #region IDisposable メンバ

        public void Dispose()
        {
            if (!m_Disposed && m_Target != null)
            {
                m_Target.HandleCreated -= m_Target_HandleCreated;
                m_Target.HandleDestroyed -= m_Target_HandleDestroyed;

                if (m_TargetHandle != System.IntPtr.Zero
                    && m_OldWndProc != System.IntPtr.Zero)
                {
                    Win32.SetWindowLong(m_TargetHandle, Win32.GWLP_WNDPROC, m_OldWndProc);
                    m_TargetHandle = System.IntPtr.Zero;
                    m_OldWndProc = System.IntPtr.Zero;
                }
                m_Disposed = true;
                m_Target = null;
            }
        }



        #endregion
    }
}
