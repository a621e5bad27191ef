/*
 * Queues fill, outline and text drawing commands as DrawInfo records and passes them in one batch
 * to the native RenderCmd function against a device context taken from a Graphics. The constructor
 * acquires the HDC at once. Each FillRect, DrawRect or DrawText call only appends to m_Commands,
 * and Rendering sends the whole queue and empties it. Dispose renders whatever is still queued,
 * deletes the cached font handles, releases the HDC, and disposes the Graphics only when it was
 * created here from a Control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Lorvotor.Windows;

namespace Lorvotor.Windows {
    public class PaintInfoEx : IDisposable {
        
        [DllImport("lorvotor32.dll", EntryPoint = "RenderCmd", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int RenderCmd(IntPtr hdc, int count, [In, Out] DrawInfo[] list);

        public IntPtr m_hDC = IntPtr.Zero;
        private IntPtr m_Font = IntPtr.Zero;
        private Color m_BkColor = Color.Empty;
        private Color m_TextColor = Color.Empty;
        private Graphics m_Graphics;
        private bool m_bCreateGraphics = false;

        /// <summary>
        /// Each Font gets one HFONT from ToHfont on its first DrawText, reused for later text with
        /// the same Font and deleted in ReleaseDC.
        /// </summary>
        private Dictionary<Font, IntPtr> m_FontList = new Dictionary<Font, IntPtr>();

        public List<DrawInfo> m_Commands = new List<DrawInfo>();

        /// <summary>
        /// The Graphics from CreateGraphics belongs to this object, so the flag tells Dispose to
        /// dispose it; a Graphics passed in directly stays with the caller.
        /// </summary>
        public PaintInfoEx(Control c)
            : this(c.CreateGraphics()) {
            m_bCreateGraphics = true;
        }

        public PaintInfoEx(Graphics g) {
            m_Graphics = g;
            InitDC();
        }

        private void InitDC() {
            if (m_hDC != IntPtr.Zero) {
                ReleaseDC();
            }
            m_hDC = m_Graphics.GetHdc();
        }

        private void ReleaseDC() {
            if (m_hDC == IntPtr.Zero) {
                return;
            }
            foreach (IntPtr f in m_FontList.Values) {
                if (f != IntPtr.Zero) {
                    Win32.DeleteObject(f);
                }
            }
            m_Graphics.ReleaseHdc(m_hDC);
            m_hDC = IntPtr.Zero;
        }

        #region IDisposable メンバ

        public void Dispose() {
            // Queued commands are rendered before ReleaseDC, because RenderCmd needs the HDC and
            // the fonts that ReleaseDC frees.
            if (m_Commands.Count > 0) {
                Rendering();
            }
            ReleaseDC();
            if (m_bCreateGraphics) {
                m_Graphics.Dispose();
            }
        }

        #endregion

        public void FillRect(Rectangle rect, Color color) {
            DrawInfo d = new DrawInfo();
            d.command = (int)DrawCommand.FillRectangle;
            d.rect = Win32.RECT.FromRectangle(rect);
            // Colors go to the native side as the uint produced by Win32.RGB.
            d.fore = (uint)Win32.RGB(color);
            m_Commands.Add(d);
        }

        public void FillRect(int x, int y, int width, int height, Color color) {
            Rectangle r = new Rectangle(x, y, width, height);
            FillRect(r, color);
        }

        public void DrawRect(Rectangle rect, Color color) {
            DrawInfo d = new DrawInfo();
            d.command = (int)DrawCommand.Rectangle;
            d.rect = Win32.RECT.FromRectangle(rect);
            d.fore = (uint)Win32.RGB(color);
            m_Commands.Add(d);
        }

        public void DrawRect(int x, int y, int width, int height, Color color) {
            Rectangle r = new Rectangle(x, y, width, height);
            DrawRect(r, color);
        }

        public void DrawText(string text, Rectangle clip, Font font, Color fore, Color back, uint dt_flags) {
            DrawInfo d = new DrawInfo();
            d.command = (int)DrawCommand.Text;
            d.fore = (uint)Win32.RGB(fore);
            d.back = (uint)Win32.RGB(back);
            d.rect = Win32.RECT.FromRectangle(clip);
            // The text position is zeroed; placement comes from the clip rectangle and the DT
            // flags.
            d.pos.X = 0;
            d.pos.Y = 0;
            d.dt_flags = dt_flags;
            d.text = text;
            d.text_len = text.Length;
            if (!m_FontList.ContainsKey(font)) {
                m_FontList.Add(font, font.ToHfont());
            }
            d.h_font = m_FontList[font];
            m_Commands.Add(d);
        }

        public void Rendering() {
            DrawInfo[] dis = m_Commands.ToArray();
            // The count passed equals the array length, since the array was just built from the
            // same list.
            RenderCmd(m_hDC, m_Commands.Count, dis);
            m_Commands.Clear();
        }
    }
}
