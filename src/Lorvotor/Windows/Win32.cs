/*
 * Declares the Windows CE GDI, window and input functions exported by coredll.dll, along with the
 * constants, structures and helpers that callers pass to them. The RGB and RECT helpers turn .NET
 * Color and Rectangle values into the native COLORREF and RECT forms that the drawing calls
 * expect. SetWindowLong returns the previous value it replaces, and that value is what
 * CallWindowProc later takes as lpPrevWndFunc. Callers create brushes and pens here and release
 * them with DeleteObject.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Lorvotor.Windows
{
	/// <summary>
	/// Windows CE API (coredll.dll)
	/// </summary>
	public static class Win32
	{
		public const int GWLP_WNDPROC = -4;
		public const int LOGPIXELSX = 88;
		public const int SM_CXVSCROLL = 2;
		public const int SM_CYHSCROLL = 3;
		public const uint DT_CENTER = 1;
		public const uint DT_RIGHT = 2;
		public const uint DT_VCENTER = 4;
		public const uint DT_BOTTOM = 8;
		public const uint ETO_OPAQUE = 2;
		public const uint ETO_CLIPPED = 4;

		public enum OBJECT_TYPE
		{
			OBJ_PEN = 1,
			OBJ_BRUSH = 2,
			OBJ_FONT = 6,
		}

		public struct RECT
		{
			public int left;
			public int top;
			public int right;
			public int bottom;

			/// <summary>
			/// Fields are laid out in the native order left, top, right, bottom, which is the order
			/// coredll reads through the ref RECT parameters.
			/// </summary>
			public RECT(int left, int top, int right, int bottom)
			{
				this.left = left;
				this.top = top;
				this.right = right;
				this.bottom = bottom;
			}

			/// <summary>
			/// Rectangle.Right and Bottom are the exclusive edges Left+Width and Top+Height, so
			/// Rectangle(10, 20, 30, 40) becomes RECT(10, 20, 40, 60).
			/// </summary>
			public static RECT FromRectangle(Rectangle r)
			{
				return new RECT(r.Left, r.Top, r.Right, r.Bottom);
			}
		}

		public struct POINT
		{
			public int X;
			public int Y;
		}

		/// <summary>
		/// With the Unicode charset, the char fields marshal as two-byte characters. That matches
		/// GetTextMetricsW, which is the entry point GetTextMetrics binds to.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct TEXTMETRIC
		{
			public int tmHeight;
			public int tmAscent;
			public int tmDescent;
			public int tmInternalLeading;
			public int tmExternalLeading;
			public int tmAveCharWidth;
			public int tmMaxCharWidth;
			public int tmWeight;
			public int tmOverhang;
			public int tmDigitizedAspectX;
			public int tmDigitizedAspectY;
			public char tmFirstChar;
			public char tmLastChar;
			public char tmDefaultChar;
			public char tmBreakChar;
			public byte tmItalic;
			public byte tmUnderlined;
			public byte tmStruckOut;
			public byte tmPitchAndFamily;
			public byte tmCharSet;
		}

		/// <summary>
		/// COLORREF (0x00BBGGRR)
		/// </summary>
		public static int RGB(Color c)
		{
			// Red goes in the low byte, then green, then blue, so Color(R=0x12, G=0x34, B=0x56)
			// gives 0x563412.
			return c.R | (c.G << 8) | (c.B << 16);
		}

		[DllImport("coredll.dll")]
		public static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
		[DllImport("coredll.dll")]
		public static extern int GetSystemMetrics(int nIndex);
		[DllImport("coredll.dll")]
		public static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, uint dwRop);
		[DllImport("coredll.dll")]
		public static extern IntPtr SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
		[DllImport("coredll.dll")]
		public static extern int CallWindowProc(IntPtr lpPrevWndFunc, IntPtr hWnd, uint msg, uint wParam, int lParam);
		[DllImport("coredll.dll")]
		public static extern bool DeleteObject(IntPtr hObject);
		[DllImport("coredll.dll")]
		public static extern IntPtr CreateSolidBrush(int crColor);
		[DllImport("coredll.dll")]
		public static extern IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor);
		[DllImport("coredll.dll")]
		public static extern int SetBkColor(IntPtr hdc, int crColor);
		[DllImport("coredll.dll")]
		public static extern int SetTextColor(IntPtr hdc, int crColor);
		[DllImport("coredll.dll")]
		public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
		[DllImport("coredll.dll")]
		public static extern IntPtr GetCurrentObject(IntPtr hdc, OBJECT_TYPE uObjectType);
		[DllImport("coredll.dll")]
		public static extern int FillRect(IntPtr hDC, ref RECT lprc, IntPtr hbr);
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		public static extern int DrawTextW(IntPtr hDC, string lpString, int nCount, ref RECT lpRect, uint uFormat);
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		public static extern bool ExtTextOutW(IntPtr hdc, int X, int Y, uint fuOptions, ref RECT lprc, string lpString, uint cbCount, int[] lpDx);
		/// <summary>
		/// Binds the same ExtTextOutW entry point, but takes the rectangle as an IntPtr so a caller
		/// can pass IntPtr.Zero instead of a RECT reference.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint = "ExtTextOutW", CharSet = CharSet.Unicode)]
		public static extern bool ExtTextOutW2(IntPtr hdc, int X, int Y, uint fuOptions, IntPtr lprc, string lpString, uint cbCount, int[] lpDx);
		[DllImport("coredll.dll", EntryPoint = "GetTextMetricsW", CharSet = CharSet.Unicode)]
		public static extern bool GetTextMetrics(IntPtr hdc, out TEXTMETRIC lptm);
		[DllImport("coredll.dll")]
		public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);
		[DllImport("coredll.dll")]
		private static extern bool MessageBeep(uint uType);

		public static void Beep()
		{
			// Passes the all-ones value, which MessageBeep treats as the simple default beep.
			MessageBeep(0xFFFFFFFF);
		}
	}
}
