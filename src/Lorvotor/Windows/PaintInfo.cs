/*
 * Wraps the HDC of a Graphics so callers can draw with Win32 GDI calls. Building an instance takes
 * the HDC and records the brush, font and pen selected into it at that moment. Brushes and pens
 * are created on first use for each color, and fonts for each Font, then cached in dictionaries.
 * SelectFont, SetTextColor and SetBkColor skip the Win32 call when the value equals the last one
 * they set. Callers construct, draw, then Dispose: Dispose puts the recorded objects back, deletes
 * the cached handles, releases the HDC, and disposes the Graphics only if this class created it
 * from a Control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Lorvotor.Windows
{
	/// <summary>
	/// PaintInfo の概要の説明です。
	/// </summary>
	public class PaintInfo : IDisposable
	{
		/// <summary>
		/// True only when the Graphics came from Control.CreateGraphics here, so Dispose disposes
		/// it; a Graphics passed in stays the caller's to dispose.
		/// </summary>
		private bool m_bCreateGraphics;
		public Graphics g;
		/// <summary>
		/// The chained constructor runs first and takes the HDC, then the ownership flag is set.
		/// </summary>
		public PaintInfo(Control c) : this(c.CreateGraphics())
		{
			m_bCreateGraphics = true;
		}

		/// <summary>
		/// Zero means no HDC is held; InitDC and ReleaseDC both test it.
		/// </summary>
		public IntPtr m_hDC = IntPtr.Zero;

		/// <summary>
		/// Indexed by the Win32.OBJECT_TYPE value; holds the objects that were in the DC before
		/// this class selected any of its own.
		/// </summary>
		IntPtr[] m_hOldObject = new IntPtr[8];
		/// <summary>
		/// Handles cached here stay owned by this class until ReleaseDC deletes them, so callers
		/// must not delete what the Get methods return.
		/// </summary>
		System.Collections.Generic.Dictionary<Color,IntPtr> m_BrushList = new System.Collections.Generic.Dictionary<Color, IntPtr>();
		System.Collections.Generic.Dictionary<Color,IntPtr> m_PenList = new System.Collections.Generic.Dictionary<Color, IntPtr>();
		System.Collections.Generic.Dictionary<Font,IntPtr> m_FontList = new System.Collections.Generic.Dictionary<Font, IntPtr>();

		IntPtr m_CurBrush = IntPtr.Zero;
		IntPtr m_CurPen = IntPtr.Zero;
		/// <summary>
		/// Compared by handle in SelectFont, so selecting an equal Font twice in a row costs only
		/// one SelectObject.
		/// </summary>
		IntPtr m_CurFont = IntPtr.Zero;

		/// <summary>
		/// Starting at Color.Empty means the first call with any other color reaches Win32.
		/// </summary>
		Color m_CurBkColor = Color.Empty;
		Color m_CurTextColor = Color.Empty;

		public PaintInfo(Graphics g)
		{
			this.g = g;
			InitDC();
		}

		private void InitDC(){
			// A held HDC is released first, restoring objects and deleting cached handles, so only
			// one HDC is out at a time.
			if(m_hDC != IntPtr.Zero){
				// 複数は許さないようにしたっぽ
				ReleaseDC();
			}
			m_hDC = g.GetHdc();

			// 初期オブジェクトを取得しちゃおうか
			m_hOldObject[(int)Win32.OBJECT_TYPE.OBJ_BRUSH] = Win32.GetCurrentObject(m_hDC, Win32.OBJECT_TYPE.OBJ_BRUSH);
			m_hOldObject[(int)Win32.OBJECT_TYPE.OBJ_FONT] = Win32.GetCurrentObject(m_hDC, Win32.OBJECT_TYPE.OBJ_FONT);
			m_hOldObject[(int)Win32.OBJECT_TYPE.OBJ_PEN] = Win32.GetCurrentObject(m_hDC, Win32.OBJECT_TYPE.OBJ_PEN);
		}

		private void ReleaseDC(){
			if(m_hDC == IntPtr.Zero)
				return;

			// オブジェクトを戻す
			Win32.SelectObject(m_hDC, m_hOldObject[(int)Win32.OBJECT_TYPE.OBJ_BRUSH]);
			Win32.SelectObject(m_hDC, m_hOldObject[(int)Win32.OBJECT_TYPE.OBJ_PEN]);
			Win32.SelectObject(m_hDC, m_hOldObject[(int)Win32.OBJECT_TYPE.OBJ_FONT]);

			//領域を開放すっぞー
			foreach(IntPtr h in m_FontList.Values){
				if(h!=IntPtr.Zero)
					Win32.DeleteObject(h);
			}
			foreach(IntPtr h in m_PenList.Values){
				if(h!=IntPtr.Zero)
					Win32.DeleteObject(h);
			}
			foreach(IntPtr h in m_BrushList.Values){
				if(h!=IntPtr.Zero)
					Win32.DeleteObject(h);
			}

			// Zeroing the handle after release makes a second ReleaseDC return at once.
			g.ReleaseHdc(m_hDC);
			m_hDC = IntPtr.Zero;
		}
		public void Dispose()
		{
			// The HDC is released before the Graphics that lent it is disposed.
			ReleaseDC();
			if(m_bCreateGraphics)
				g.Dispose();
		}

		public IntPtr GetBrush(Color c)
		{
			// Lookup is by Color equality; a brush is created only once for each distinct color.
			if(m_BrushList.ContainsKey(c))
				return m_BrushList[c];

			// 初めて使った色なのでブラシを作る
			IntPtr hBrush = Win32.CreateSolidBrush(Win32.RGB(c));
			m_BrushList.Add(c, hBrush);
			return hBrush;
		}

		public IntPtr GetPen(Color c)
		{
			if(m_PenList.ContainsKey(c))
				return m_PenList[c];

			// 初めて使った色なのでペンを作る
			IntPtr hPen = Win32.CreatePen(2, 1, Win32.RGB(c));
			m_PenList.Add(c, hPen);
			return hPen;
		}

		public IntPtr GetFont(Font f)
		{
			if(m_FontList.ContainsKey(f))
				return m_FontList[f];

			// 初めて使ったフォントなのでフォントを作る
			IntPtr hFont = f.ToHfont();
			m_FontList.Add(f, hFont);
			return hFont;
		}

		public void SelectFont(Font f)
		{
			// Fetching through GetFont keeps the handle in the cache, where ReleaseDC will find
			// and delete it.
			IntPtr hFont = GetFont(f);
			if(hFont == m_CurFont)
				return;
			m_CurFont = hFont;

			Win32.SelectObject(m_hDC, hFont);
		}

		public void SetBkColor(Color c)
		{
			if(c == m_CurBkColor)
				return;
			m_CurBkColor = c;

			Win32.SetBkColor(m_hDC, Win32.RGB(c));
		}

		public void SetTextColor(Color c)
		{
			if(c == m_CurTextColor)
				return;
			m_CurTextColor = c;

			Win32.SetTextColor(m_hDC, Win32.RGB(c));
		}

		public void FillRect(Rectangle rect, Color color)
		{
			// The fill uses a cached brush.
			IntPtr hBrush = GetBrush(color);
			Win32.RECT r = Win32.RECT.FromRectangle(rect);
			Win32.FillRect(m_hDC, ref r, hBrush);
		}

		public void FillRect(int x, int y, int width, int height, Color color)
		{
			Rectangle rc = new Rectangle(x, y, width, height);
			FillRect(rc, color);
		}

		public void DrawRect(Rectangle rect, Color color)
		{
			// The outline is filled through the HDC, edge by edge, inside rect: the Graphics
			// draws nothing while its HDC is out.
			FillRect(rect.X, rect.Y, rect.Width, 1, color);
			// For a rect of (10,10,5,3): top row at y 10, bottom row at y 12, left column at x 10,
			// right column at x 14.
			FillRect(rect.X, rect.Bottom - 1, rect.Width, 1, color);
			FillRect(rect.X, rect.Y, 1, rect.Height, color);
			FillRect(rect.Right - 1, rect.Y, 1, rect.Height, color);
		}

		public void DrawRect(int x, int y, int width, int height, Color color)
		{
			Rectangle rc = new Rectangle(x, y, width, height);
			DrawRect(rc, color);
		}


		/// <summary>
		/// Uses whatever font and colors are already selected; the overload below selects them
		/// first.
		/// </summary>
		public void DrawText(string text, Rectangle clip, uint dt_flags)
		{
			Win32.RECT r = Win32.RECT.FromRectangle(clip);
			Win32.DrawTextW(m_hDC, text, text.Length, ref r, dt_flags);

		}
		public void DrawText(string text, Rectangle clip, Font font, Color fore, Color back, uint dt_flags)
		{
			Win32.RECT r = Win32.RECT.FromRectangle(clip);
			SelectFont(font);
			SetTextColor(fore);
			SetBkColor(back);
			Win32.DrawTextW(m_hDC, text, text.Length, ref r, dt_flags);
		}

		//最適化してなかったらすまそ
		public void DrawTextEx(string text, Rectangle clip, Font font, Color fore, Color back, int margine, uint dt_flags)
		{
			// The full rect is kept for the opaque background and clipping, while clip shrinks by
			// margine on every side for measuring and alignment.
			Rectangle dispRc = clip;
			clip.Inflate(-margine, -margine);
			Common.TextMeasure measure = Common.TextMeasure.GetMeasure(font);
			int sumWidth = 0;
			int len = measure.CalcStringCount(text, 0, clip.Width, ref sumWidth);
			// When the text does not fit, characters come off the end until at least 6 pixels are
			// left for the dot marker: with clip.Width 100 and sumWidth 97, characters are dropped
			// until sumWidth is at most 94.
			if( len != text.Length)
			{
				while(len > 0 && sumWidth > clip.Width - 6)
				{
					len--;
					sumWidth -= measure.GetCharWidth(text[len]);
				}
			}

			// Stays 0 when all text fits; otherwise 6 pixels are reserved for the marker, or
			// whatever smaller room remains.
			int notDispWidth = 0;
			if(text.Length != len)
			{
				notDispWidth = 6;

				if(clip.Width - sumWidth < 6)
					notDispWidth = clip.Width - sumWidth;
			}
			// One horizontal flag and one vertical flag count, each in its own chain.
			int x = 1;
			int y = 0;
			if((dt_flags&Win32.DT_RIGHT) != 0)
			{
				// With clip.Width 100, sumWidth 80 and notDispWidth 6, x is 14 for right alignment
				// and 7 for center.
				x = clip.Width - sumWidth - notDispWidth;
			}
			else if((dt_flags&Win32.DT_CENTER) != 0)
			{
				x = (clip.Width - sumWidth - notDispWidth) / 2;
			}
			if((dt_flags&Win32.DT_VCENTER) != 0)
			{
				// With clip.Height 20 and FontHeight 12, y is 3.
				y = (clip.Height - measure.FontHeight) / 2 - 1;
			}
			else if((dt_flags&Win32.DT_BOTTOM) != 0)
			{
				y = clip.Height - measure.FontHeight;
			}

			Win32.RECT r = Win32.RECT.FromRectangle(dispRc);
			SelectFont(font);
			SetTextColor(fore);
			SetBkColor(back);
			// Only the first len characters are drawn; ETO_OPAQUE fills the whole original rect
			// with the back color, and ETO_CLIPPED keeps glyphs inside it.
			Win32.ExtTextOutW(m_hDC, r.left+x+margine, r.top+y+margine, Win32.ETO_CLIPPED | Win32.ETO_OPAQUE, ref r,  text, (uint)len, null);

			if(notDispWidth > 0)
			{
				// Dots go on the bottom pixel row of the text line, at every odd offset across the
				// reserved width: for a width of 6, offsets 1, 3 and 5, ending margine from the
				// right edge.
				y = y + measure.FontHeight - 1;
				for(int i=0; i<notDispWidth; i++)
				{
					if(i%2 != 0)
						FillRect(r.right - notDispWidth + i - margine, r.top + y + margine, 1, 1, fore);
				}
			}
		}
		public void DrawTextEx2(string text, Rectangle clip, Font font, Color fore, Color back, int margine, uint dt_flags)
		{
			Win32.RECT r = Win32.RECT.FromRectangle(clip);
			SelectFont(font);
			SetTextColor(fore);
			SetBkColor(back);
			// The whole string is drawn at the top-left corner of clip with options 0.
			Win32.ExtTextOutW2(m_hDC, r.left, r.top, 0, IntPtr.Zero, text,(uint)text.Length, null);
		}

	}
}
