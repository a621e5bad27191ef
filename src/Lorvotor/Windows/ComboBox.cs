/*
 * Combo box message ids (CB) and notification codes (CBN) with their Win32 values, plus a vertical
 * alignment choice. CB members go in the message argument of SendMessage to the combo handle, and
 * CBN codes arrive in the high word of the WM_COMMAND wParam sent to the parent.
 */
namespace Lorvotor.Windows
{
	#region Win32
	public enum CB : int
	{
		GETEDITSEL              = 0x0140,
		LIMITTEXT               = 0x0141,
		SETEDITSEL              = 0x0142,
		ADDSTRING               = 0x0143,
		DELETESTRING            = 0x0144,
		GETCOUNT                = 0x0146,
		GETCURSEL               = 0x0147,
		GETLBTEXT               = 0x0148,
		GETLBTEXTLEN            = 0x0149,
		INSERTSTRING            = 0x014A,
		RESETCONTENT            = 0x014B,
		FINDSTRING              = 0x014C,
		SELECTSTRING            = 0x014D,
		SETCURSEL               = 0x014E,
		SHOWDROPDOWN            = 0x014F,
		GETITEMDATA             = 0x0150,
		SETITEMDATA             = 0x0151,
		GETDROPPEDCONTROLRECT   = 0x0152,
		SETITEMHEIGHT           = 0x0153,
		GETITEMHEIGHT           = 0x0154,
		SETEXTENDEDUI           = 0x0155,
		GETEXTENDEDUI           = 0x0156,
		GETDROPPEDSTATE         = 0x0157,
		FINDSTRINGEXACT         = 0x0158,
		SETLOCALE               = 0x0159,
		GETLOCALE               = 0x015A,
		GETTOPINDEX             = 0x015b,
		SETTOPINDEX             = 0x015c,
		GETHORIZONTALEXTENT     = 0x015d,
		SETHORIZONTALEXTENT     = 0x015e,
		GETDROPPEDWIDTH         = 0x015f,
		SETDROPPEDWIDTH         = 0x0160,
		INITSTORAGE             = 0x0161,
    }

    public enum CBN : int
    {
		/// <summary>
		/// Read from the unsigned high word, ERRSPACE shows up as 0xFFFF, so the word is cast to
		/// short before it is compared with this member.
		/// </summary>
		ERRSPACE     = (-1),
		SELCHANGE    = 1,
		DBLCLK       = 2,
		SETFOCUS     = 3,
		KILLFOCUS    = 4,
		EDITCHANGE   = 5,
		EDITUPDATE   = 6,
		DROPDOWN     = 7,
		CLOSEUP      = 8,
		SELENDOK     = 9,
		SELENDCANCEL = 10,
	}
    #endregion

	public enum VerticalAlignment
	{
		Top,
		Center,
		Bottom,
	}
}
