/*
 * Win32 constants for window metrics, window-long slots, SetWindowPos flags, GetWindow relations,
 * special z-order handles and background mix modes, plus an IME mode choice. Each member carries
 * the Win32 value of the same name, so it is cast and passed straight to the matching user32 or
 * gdi32 call.
 */
using Lorvotor.Common;

namespace Lorvotor.Windows
{
	#region Win32
	public enum SystemMetrics : int
	{
		CXSCREEN             =  0,
		CYSCREEN             =  1,
		CXVSCROLL            =  2,
		CYHSCROLL            =  3,
		CYCAPTION            =  4,
		CXBORDER             =  5,
		CYBORDER             =  6,
		CXDLGFRAME           =  7,
		CYDLGFRAME           =  8,
		/// <summary>
		/// CXFIXEDFRAME and CYFIXEDFRAME repeat the values 7 and 8 of the DLGFRAME pair, so both
		/// names ask for the same metric.
		/// </summary>
		CXFIXEDFRAME         =  7,
		CYFIXEDFRAME         =  8,
		CXICON               = 11,
		CYICON               = 12,
		CXCURSOR             = 13,
		CYCURSOR             = 14,
		CYMENU               = 15,
		CXFULLSCREEN         = 16,
		CYFULLSCREEN         = 17,
		MOUSEPRESENT         = 19,
		CYVSCROLL            = 20,
		CXHSCROLL            = 21,
		DEBUG                = 22,
		CXDOUBLECLK          = 36,
		CYDOUBLECLK          = 37,
		CXICONSPACING        = 38,
		CYICONSPACING        = 39,
		CXEDGE               = 45,
		CYEDGE               = 46,
		CXSMICON             = 49,
		CYSMICON             = 50,
		XVIRTUALSCREEN       = 76,
		YVIRTUALSCREEN       = 77,
		CXVIRTUALSCREEN      = 78,
		CYVIRTUALSCREEN      = 79,
		CMONITORS            = 80,
		SAMEDISPLAYFORMAT    = 81,
	}
	
	public enum GWL
	{
		WNDPROC    = -4,
		HINSTANCE  = -6,
		HWNDPARENT = -8,
		STYLE      = -16,
		EXSTYLE    = -20,
		USERDATA   = -21,
		ID         = -12,
	}

	public enum SWP
	{
		NOSIZE          = 0x0001,
		NOMOVE          = 0x0002,
		NOZORDER        = 0x0004,
		NOREDRAW        = 0x0008,
		NOACTIVATE      = 0x0010,
		FRAMECHANGED    = 0x0020,  /* The frame changed: send WM_NCCALCSIZE */
		SHOWWINDOW      = 0x0040,
		HIDEWINDOW      = 0x0080,
		NOCOPYBITS      = 0x0100,
		NOOWNERZORDER   = 0x0200,  /* Don't do owner Z ordering */
		NOSENDCHANGING  = 0x0400,  /* Don't send WM_WINDOWPOSCHANGING */
		/// <summary>
		/// DRAWFRAME and NOREPOSITION are aliases, not extra bits, so ORing them with FRAMECHANGED
		/// or NOOWNERZORDER changes nothing.
		/// </summary>
		DRAWFRAME       = FRAMECHANGED,
		NOREPOSITION    = NOOWNERZORDER,
		DEFERERASE      = 0x2000,
		ASYNCWINDOWPOS  = 0x4000,
	}

	public enum GW
	{
		HWNDFIRST       = 0,
		HWNDLAST        = 1,
		HWNDNEXT        = 2,
		HWNDPREV        = 3,
		OWNER           = 4,
		CHILD           = 5,
	}
	public enum HWND
	{
		TOP        = 0,
		BOTTOM     = 1,
		TOPMOST    = -1,
		NOTOPMOST  = -2,
		MESSAGE    = -3,
	}
	public enum BkMode : int
	{
		TRANSPARENT = 1,
		OPAQUE = 2,
	}
	#endregion

	/// <summary>
	/// Shares its name with System.Windows.Forms.ImeMode; inside Lorvotor.Windows this type wins
	/// over the imported one, and code elsewhere that imports both must qualify it.
	/// </summary>
	public enum ImeMode
	{
		NoControl,
		On,
		Off,
		Disable,
		Inherit,
	}
}
