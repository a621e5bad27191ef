/*
 * Shared constants and enums: the post limit, favourite item kinds, thread list columns with their
 * header labels, post sampling and list view modes, a parameterless delegate, and Win32 values for
 * DrawText flags, device capabilities, text alignment, virtual keys and BitBlt raster operations.
 * DrawInfo packs one drawing command with its rectangle, position, colours, font handle and text
 * in a layout meant for marshaling.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Y2
{
	public static class Y2Const
	{
		public const int MaxResNum = 1020;
	}
	
	public enum FavoriteItemType
	{
		BOARD,
		THREAD,
	}

	public enum ThreadListColumn
	{
		/// <summary>
		/// The Description attribute carries the header text shown for each column.
		/// </summary>
		[Lorvotor._2ch.Description("No")] ThreadNo,
		[Lorvotor._2ch.Description("ﾀｲﾄﾙ")] Title,
		[Lorvotor._2ch.Description("ﾚｽ")] ResNum,
		[Lorvotor._2ch.Description("勢")] Rate,
		[Lorvotor._2ch.Description("新")] NewResNum,
	}

	/// <summary>
	/// レスの抽出方法
	/// </summary>
	public enum Y2chSampleType
	{
		SampleById,
		SampleByAnchored,
	}

	public enum ThreadListViewMode
	{
		Normal,
		AllColumn,
		ColumnFit,
	}
}

namespace Lorvotor.Common
{
	public delegate void NoParamDelegate();
}

namespace Lorvotor.Windows
{
	#region Win32
	public enum DT : int
	{
		/// <summary>
		/// TOP and LEFT are 0, the defaults when no alignment bit is set; the other flags are
		/// combined with |.
		/// </summary>
		TOP                 = 0x00000000,
		LEFT                = 0x00000000,
		CENTER              = 0x00000001,
		RIGHT               = 0x00000002,
		VCENTER             = 0x00000004,
		BOTTOM              = 0x00000008,
		WORDBREAK           = 0x00000010,
		SINGLELINE          = 0x00000020,
		EXPANDTABS          = 0x00000040,
		TABSTOP             = 0x00000080,
		NOCLIP              = 0x00000100,
		EXTERNALLEADING     = 0x00000200,
		CALCRECT            = 0x00000400,
		NOPREFIX            = 0x00000800,
		INTERNAL            = 0x00001000,
		EDITCONTROL         = 0x00002000,
		PATH_ELLIPSIS       = 0x00004000,
		END_ELLIPSIS        = 0x00008000,
		MODIFYSTRING        = 0x00010000,
		RTLREADING          = 0x00020000,
		WORD_ELLIPSIS       = 0x00040000,
		NOFULLWIDTHCHARBREAK= 0x00080000,
		HIDEPREFIX          = 0x00100000,
		PREFIXONLY          = 0x00200000,
	}
	public enum DeviceCaps : int
	{
	    DRIVERVERSION    = 0x0000,
	    TECHNOLOGY       = 0x0002,
	    HORZSIZE         = 0x0004,
	    VERTSIZE         = 0x0006,
	    HORZRES          = 0x0008,
	    VERTRES          = 0x000A,
		LOGPIXELSX       = 88,
		LOGPIXELSY       = 90,
		BITSPIXEL        = 12,
	}
	/// <summary>
	/// Members form groups, update-position, horizontal and vertical; one from each group is ORed
	/// together, and the zero members are the group defaults.
	/// </summary>
	public enum TA : uint
	{
		NOUPDATECP = 0,
		UPDATECP   = 1,

		LEFT   = 0,
		RIGHT  = 2,
		CENTER = 6,

		TOP    = 0,
		BOTTOM = 8,
		BASELINE = 24,
	}
	public enum VK : int
	{
		SHIFT = 0x10,
		CONTROL = 0x11,
		MENU  = 0x12,
	}
	public enum Rop : uint
	{
		BLACKNESS = 0x42,
		DSTINVERT = 0x00550009,
		MERGECOPY = 0x00C000CA,
		MERGEPAINT = 0x00BB0226,
		NOTSRCCOPY = 0x00330008,
		NOTSRCERASE = 0x001100A6,
		PATCOPY = 0x00F00021,
		PATINVERT = 0x005A0049,
		PATPAINT = 0x00FB0A09,
		SRCAND = 0x008800C6,
		/// <summary>
		/// SRCCOPY is the code Y2chBoxInternal.PaintScroll passes to BitBlt to shift rows.
		/// </summary>
		SRCCOPY = 0x00CC0020,
		SRCERASE = 0x00440328,
		SRCINVERT = 0x00660046,
		SRCPAINT = 0x00EE0086,
		WHITENESS = 0x00FF0062,
	}
	#endregion
	
	#region Y2
	
	/// <summary>
	/// Struct fields keep declaration order when marshaled, so the order must match what the native
	/// side reads; text goes out as a pointer to a UTF-16 string.
	/// </summary>
	public struct DrawInfo
	{
		public int command;
		public Win32.RECT rect;
		public Win32.POINT pos;
		public IntPtr h_font;
		public uint fore;
		public uint back;
		public int text_len;
		public uint dt_flags;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string text;
	}
	public enum DrawCommand
	{
		Text,
		FillRectangle,
		Rectangle,
	}
	#endregion
}
