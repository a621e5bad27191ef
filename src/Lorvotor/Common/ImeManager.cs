/*
 * Wraps the Input Method Manager functions of Coredll.dll for one window. The constructor takes
 * the window's input context, the instance methods read or change its open and conversion state
 * through that handle, and Dispose hands the context back. A static helper asks a control whether
 * a composition string is pending, taking and releasing its own context. All instance methods
 * share the one handle, so they belong between construction and Dispose; after Dispose they pass a
 * zero handle.
 */
namespace Lorvotor.Common
{
    using System;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using Lorvotor.Windows;

    /// <summary>
    /// Owns the input context taken in the constructor and has no finalizer, so ImmReleaseContext
    /// runs only when Dispose is called.
    /// </summary>
    public class ImeManager : IDisposable
    {
        /// <summary>
        /// Flags for ImmAssociateContextEx; they can be combined with bitwise OR.
        /// </summary>
        public const uint IACE_CHILDREN = 0x00000001;
        public const uint IACE_DEFAULT = 0x00000010;
        public const uint IACE_IGNORENOCONTEXT = 0x00000020;

        public const uint WM_IME_COMPOSITION = 0x010F;

        /// <summary>
        /// Conversion-mode bits for ImmSetConversionStatus. The language aliases all share bit
        /// 0x0001, and IME_CMODE_LANGUAGE (0x0003) covers the native and katakana bits together, so
        /// a mode of 0x0003 means native plus katakana.
        /// </summary>
        public const uint IME_CMODE_ALPHANUMERIC = 0x0000;
        public const uint IME_CMODE_NATIVE = 0x0001;
        public const uint IME_CMODE_CHINESE = IME_CMODE_NATIVE;
        public const uint IME_CMODE_HANGEUL = IME_CMODE_NATIVE;
        public const uint IME_CMODE_HANGUL = IME_CMODE_NATIVE;
        public const uint IME_CMODE_JAPANESE = IME_CMODE_NATIVE;
        public const uint IME_CMODE_KATAKANA = 0x0002;
        public const uint IME_CMODE_LANGUAGE = 0x0003;
        public const uint IME_CMODE_FULLSHAPE = 0x0008;
        public const uint IME_CMODE_ROMAN = 0x0010;
        public const uint IME_CMODE_CHARCODE = 0x0020;
        public const uint IME_CMODE_HANJACONVERT = 0x0040;
        public const uint IME_CMODE_SOFTKBD = 0x0080;
        public const uint IME_CMODE_NOCONVERSION = 0x0100;
        public const uint IME_CMODE_EUDC = 0x0200;
        public const uint IME_CMODE_SYMBOL = 0x0400;
        public const uint IME_CMODE_PASSWORD = 0x80000000;

        /// <summary>
        /// Sentence-mode values, passed as the second word beside the conversion mode.
        /// </summary>
        public const uint IME_SMODE_NONE = 0x0000;
        public const uint IME_SMODE_PLAURALCLAUSE = 0x0001;
        public const uint IME_SMODE_SINGLECONVERT = 0x0002;
        public const uint IME_SMODE_AUTOMATIC = 0x0004;
        public const uint IME_SMODE_PHRASEPREDICT = 0x0008;

        /// <summary>
        /// Index values for ImmGetCompositionString that choose which part of the composition to
        /// read; IsImeInput uses GCS_COMPSTR.
        /// </summary>
        public const uint GCS_COMPREADSTR = 0x0001;
        public const uint GCS_COMPREADATTR = 0x0002;
        public const uint GCS_COMPREADCLAUSE = 0x0004;
        public const uint GCS_COMPSTR = 0x0008;
        public const uint GCS_COMPATTR = 0x0010;
        public const uint GCS_COMPCLAUSE = 0x0020;
        public const uint GCS_CURSORPOS = 0x0080;
        public const uint GCS_DELTASTART = 0x0100;
        public const uint GCS_RESULTREADSTR = 0x0200;
        public const uint GCS_RESULTREADCLAUSE = 0x0400;
        public const uint GCS_RESULTSTR = 0x0800;

        /// <summary>
        /// Written in place through the ref arguments of ImmGetConversionStatus by
        /// GetConversionStatus; both start at 0.
        /// </summary>
        uint m_dwConv;
        uint m_dwSent;

        /// <summary>
        /// SetLastError lets a caller read the failure code through Marshal.GetLastWin32Error after
        /// a false or zero result.
        /// </summary>
        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern IntPtr ImmGetContext(IntPtr hWnd);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmGetConversionStatus(IntPtr hIMC, ref uint fdwConversion, ref uint fdwSentence);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmSetConversionStatus(IntPtr hIMC, uint fdwConversion, uint fdwSentence);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmDisableIME(uint idThread);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern IntPtr ImmAssociateContext(IntPtr hWnd, IntPtr hImc);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern IntPtr ImmAssociateContextEx(IntPtr hWnd, IntPtr hImc, uint dwFlags);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern int ImmGetCompositionString(IntPtr hImc, uint dwIndex, StringBuilder lpBuf, int dwBufLen);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmGetOpenStatus(IntPtr hImc);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmSetOpenStatus(IntPtr hImc, bool status);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmGetCompositionWindow(IntPtr hImc, ref IntPtr lpCompForm);

        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmGetStatusWindowPos(IntPtr hImc, ref Lorvotor.Windows.Win32.POINT lpptPos);

        /// <summary>
        /// True when the control's input context holds an unconverted composition string. A null
        /// buffer with length 0 makes ImmGetCompositionString return the size it needs, so a
        /// positive length means composition is in progress. A control with no context, or with no
        /// window yet (asking would create it before its parent's), counts as no input. The context
        /// is released before returning.
        /// </summary>
        public static bool IsImeInput(Control c)
        {
            IntPtr hImc = IntPtr.Zero;
            int cmpLen = 0;

            if (!c.IsHandleCreated) return false;
            hImc = ImmGetContext(c.Handle);
            if (hImc != IntPtr.Zero)
            {
                cmpLen = ImmGetCompositionString(hImc, GCS_COMPSTR, null, 0);
                ImmReleaseContext(c.Handle, hImc);
            }
            return cmpLen > 0;

        }

        /// <summary>
        /// Window and input context paired by the constructor. Dispose needs both to be non-zero,
        /// then zeros both so that a second Dispose does nothing.
        /// </summary>
        IntPtr m_hWnd = IntPtr.Zero;
        IntPtr m_hImc = IntPtr.Zero;

        public ImeManager(IntPtr hWnd)
        {
            m_hWnd = hWnd;
            // Can be IntPtr.Zero when the window has no input context; the instance methods then
            // pass that zero handle straight to the API.
            m_hImc = ImmGetContext(hWnd);
        }

        public void Dispose()
        {
            // When no context was obtained, nothing is released.
            if (m_hWnd != IntPtr.Zero && m_hImc != IntPtr.Zero)
            {
                ImmReleaseContext(m_hWnd, m_hImc);
                m_hWnd = IntPtr.Zero;
                m_hImc = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Returns the API's result; on success the current modes are left in m_dwConv and
        /// m_dwSent.
        /// </summary>
        public bool GetConversionStatus()
        {
            return ImmGetConversionStatus(m_hImc, ref m_dwConv, ref m_dwSent);
        }

        public bool GetOpenStatus()
        {
            return ImmGetOpenStatus(m_hImc);
        }

        /// <summary>
        /// Calls ImmSetOpenStatus only when the state differs from on. If the IME is closed and on
        /// is true, it opens it. The second check reads the state again, finds it open with on
        /// true, and does nothing. Asking to close an IME that is already closed makes no call at
        /// all.
        /// </summary>
        public void SetOpenStatus(bool on)
        {
            if (!this.GetOpenStatus())
                if (on)
                    ImmSetOpenStatus(m_hImc, true);
            if (this.GetOpenStatus())
                if (!on)
                    ImmSetOpenStatus(m_hImc, false);
        }

        /// <summary>
        /// Writes both modes in one call, for example IME_CMODE_NATIVE | IME_CMODE_FULLSHAPE
        /// (0x0009) with IME_SMODE_NONE; returns the API's success flag.
        /// </summary>
        public bool SetConversionStatus(uint dwConv, uint dwSent)
        {
            return ImmSetConversionStatus(m_hImc, dwConv, dwSent);
        }

    }

}
