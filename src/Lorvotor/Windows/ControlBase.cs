/*
 * Declares P/Invoke entry points into coredll.dll for window, GDI, IME, keyboard and memory calls,
 * along with small static helpers and two structs that mirror native layouts. They all sit on a
 * Control subclass, so derived controls and other code can call them as static members. None of
 * the members keep state; each helper works only on its arguments. RECT is the form DrawTextW
 * takes by reference, and MEMORYSTATUS is what GlobalMemoryStatus fills.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace Lorvotor.Windows 
{
	public class ControlBase : Control
	{
        /// <summary>
        /// SetLastError = true lets callers read the native error code through
        /// Marshal.GetLastWin32Error after a failed call; declarations without it do not keep that
        /// code.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern System.IntPtr GetCapture();
        /// <summary>
        /// The int and IntPtr overloads of SendMessage bind the same export; use the IntPtr one
        /// when wParam or lParam carry handles or pointers.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern System.IntPtr SendMessage(System.IntPtr hWnd, int msg, int wParam, int lParam);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern System.IntPtr SendMessage(System.IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern int SetWindowPos(System.IntPtr hWnd, HWND pos, int X, int Y, int cx, int cy, SWP uFlags);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern System.IntPtr CallWindowProc(System.IntPtr pfn, System.IntPtr hWnd, Int32 msg, System.IntPtr wParam, System.IntPtr lParam);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern int GetSystemMetrics(int nIndex);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr GetDC(IntPtr hwnd);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern uint SetTextColor(IntPtr hdc, int crColor);
        [DllImport("coredll.dll")]
        public static extern int SetTextAlign(IntPtr hDC, uint wFlags);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern int SetBkMode(IntPtr hdc, int iBkMode);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern int DrawTextW(IntPtr hDC, string lpString, int nCount, ref RECT lpRect, uint uFormat);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern int GetWindowLong(IntPtr hWnd, int nItem);
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr GetWindow(IntPtr hWnd, GW nCmd);
        /// <summary>
        /// The StringBuilder must have a capacity of at least cchClassName characters, since the
        /// native side writes the class name into it.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern int GetClassName(IntPtr hwnd, StringBuilder lpClassName, int cchClassName);

        /// <summary>
        /// The Imm functions work on input context handles; a context obtained with ImmGetContext
        /// should be handed back with ImmReleaseContext for the same window.
        /// </summary>
        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern IntPtr ImmGetContext(IntPtr hWnd);
        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmReleaseContext(IntPtr hWnd, IntPtr hIMC);
        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmGetConversionStatus(IntPtr hIMC, ref int fdwConversion, ref int fdwSentence);
        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmSetConversionStatus(IntPtr hIMC, int fdwConversion, int fdwSentence);
        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern bool ImmDisableIME(uint idThread);
        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern IntPtr ImmAssociateContext(IntPtr hWnd, IntPtr hImc);
        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern IntPtr ImmAssociateContextEx(IntPtr hWnd, IntPtr hImc, uint dwFlags);
        [DllImport("Coredll.dll", SetLastError = true)]
        public static extern int ImmGetCompositionString(IntPtr hImc, uint dwIndex, StringBuilder lpBuf, int dwBufLen);
        [DllImport("CoreDll.DLL", SetLastError = true)]
        public static extern int ImmSetOpenStatus(IntPtr hMMC, int fOpen);

        [DllImport("coredll.dll")]
        public static extern short GetKeyState(int nVirtKey);

        [DllImport("CoreDll.dll")]
        public static extern void GlobalMemoryStatus(ref MEMORYSTATUS lpBuffer);
        [DllImport("CoreDll.dll")]
        public static extern int GetSystemMemoryDivision(ref UInt32 lpdwStorePages, ref UInt32 lpdwRamPages, ref UInt32 lpdwPageSize);

        /// <summary>
        /// Gets the native window handle of c by making c the mouse-capture window and reading the
        /// capture back with GetCapture. Capture is released right after, because leaving it set
        /// would route all mouse input to c; a capture held by another window before the call is
        /// not restored.
        /// </summary>
        public static System.IntPtr GetHandle(Control c)
        {
            c.Capture = true;
            System.IntPtr hwnd = GetCapture();
            c.Capture = false;

            return hwnd;
        }

        /// <summary>
        /// Returns bits 16 to 31 of data: 0x00120034 gives 0x0012, and LowWord gives 0x0034. The
        /// ushort cast drops any bits above 31.
        /// </summary>
        public static ushort HighWord(ulong data)
        {
            return (ushort)(data >> 16);
        }

        public static ushort LowWord(ulong data)
		{
            return (ushort)(data & 0xFFFF);
		}

        /// <summary>
        /// Packs the colour into a Win32 COLORREF, 0x00BBGGRR, with red in the lowest byte, as
        /// SetTextColor expects; R=0x12, G=0x34, B=0x56 gives 0x563412. Alpha is dropped.
        /// </summary>
        public static int ColorToRGB(Color color)
        {
            return color.R | (color.G << 8) | (color.B << 16);
        }

        /// <summary>
        /// Queries the store/RAM page split and the global memory status, then formats the status
        /// fields one per line into a StringBuilder.
        /// </summary>
        public static void ShowMemory()
        {
            uint st = 0, ra = 0, pa = 0;
            GetSystemMemoryDivision(ref st, ref ra, ref pa);
            MEMORYSTATUS ms = new MEMORYSTATUS();
            GlobalMemoryStatus(ref ms);

            StringBuilder sb = new StringBuilder();
            sb.Append("Memory Load: "    + ms.dwMemoryLoad.ToString() + "\n");
            sb.Append("Total Physical: " + ms.dwTotalPhys.ToString() + "\n");
            sb.Append("Avail Physical: " + ms.dwAvailPhys.ToString() + "\n");
            sb.Append("Total Page File: " + ms.dwTotalPageFile.ToString() + "\n");
            sb.Append("Avail Page File: " + ms.dwAvailPageFile.ToString() + "\n");
            sb.Append("Total Virtual: " + ms.dwTotalVirtual.ToString() + "\n");
            sb.Append("Avail Virtual: " + ms.dwAvailVirtual.ToString() + "\n");
        }


        /// <summary>
        /// The field order Left, Top, Right, Bottom matches the native RECT, which is what lets it
        /// pass by reference to DrawTextW.
        /// </summary>
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(int _left, int _top, int _right, int _bottom)
            {
                this.Left = _left;
                this.Top = _top;
                this.Right = _right;
                this.Bottom = _bottom;
            }

            /// <summary>
            /// Rectangle.Right and Bottom are Left+Width and Top+Height, so the native rect gets
            /// the same exclusive right and bottom edges; (10,20) sized 30x40 becomes 10,20,40,60.
            /// </summary>
            public static RECT FromRectangle(Rectangle rectangle)
            {
                return new RECT(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom);
            }
        }

        /// <summary>
        /// Eight 32-bit fields in native declaration order; GlobalMemoryStatus writes them by
        /// position, so they must not be reordered or retyped.
        /// </summary>
        public struct MEMORYSTATUS
        {
            public UInt32 dwLength;
            public UInt32 dwMemoryLoad;
            public UInt32 dwTotalPhys;
            public UInt32 dwAvailPhys;
            public UInt32 dwTotalPageFile;
            public UInt32 dwAvailPageFile;
            public UInt32 dwTotalVirtual;
            public UInt32 dwAvailVirtual;
        }
    }
}
