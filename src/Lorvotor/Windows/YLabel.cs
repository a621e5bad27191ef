/*
 * Draws a label-like control entirely by itself: border, background and text. Painting, text
 * changes and becoming visible all lead to PaintControl. PaintControl draws a one-pixel border
 * unless BorderStyle is None, then writes either one aligned line through DrawText flags or, with
 * WordWrap, one row at a time, splitting the text with TextMeasure. Setters for alignment and
 * border style call Invalidate. PaintOnTextChanged instead draws at once on a temporary Graphics.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using Lorvotor.Common;


namespace Lorvotor.Windows {
	public class YLabel : Control {
		public YLabel() {
			this.BackColor = SystemColors.Control;
			this.ForeColor = SystemColors.WindowText;
			this.TabStop = false;
		}

		private BorderStyle m_BorderStyle;

		[DefaultValue("FixedSingle")]
		public BorderStyle BorderStyle {
			get { return m_BorderStyle; }
			set {
				m_BorderStyle = value;
				Invalidate();
			}
		}

		private HorizontalAlignment m_TextAlign;

		[DefaultValue("Center")]
		public HorizontalAlignment TextAlign {
			get { return m_TextAlign; }
			set {
				m_TextAlign = value;
				Invalidate();
			}
		}

		private VerticalAlignment m_TextVAlign = VerticalAlignment.Center;

		[DefaultValue("Center")]
		public VerticalAlignment TextVAlign {
			get { return m_TextVAlign; }
			set {
				m_TextVAlign = value;
				Invalidate();
			}
		}

		private bool m_WordWrap;

		/// <summary>
		/// Wordwrap設定
		/// </summary>
		[DefaultValue(false)]
		public bool WordWrap {
			get { return m_WordWrap; }
			set { m_WordWrap = value; }
		}

		private Color m_BorderColor = Color.Black;

		public Color BorderColor {
			get { return m_BorderColor; }
			set { m_BorderColor = value; }
		}

		/// <summary>
		/// Hides the base Visible so that going from hidden to shown also paints at once on a
		/// temporary Graphics; every other change only sets the base value.
		/// </summary>
		public new bool Visible {
			get {
				return base.Visible;
			}
			set {
				bool prevVisible = base.Visible;
				base.Visible = value;
				if (prevVisible == false && value == true) {
					Graphics g = CreateGraphics();
					PaintControl(g);
					g.Dispose();
				}
			}
		}

		private bool m_PaintOnTextChanged = false;
		public bool PaintOnTextChanged {
			get { return m_PaintOnTextChanged; }
			set { m_PaintOnTextChanged = value; }
		}

		/// <summary>
		/// Kept private so callers cannot set it; the constructor turns it off.
		/// </summary>
		private new bool TabStop {
			get { return base.TabStop; }
			set { base.TabStop = value; }
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
		}

		protected override void OnTextChanged(EventArgs e) {
			base.OnTextChanged(e);
			if (PaintOnTextChanged) {
				// Painting immediately, outside the message loop, avoids the delay of Invalidate.
				Graphics g = CreateGraphics();
				PaintControl(g);
				g.Dispose();
			} else {
				Invalidate();
			}
		}

		protected override void OnEnabledChanged(EventArgs e) {
			base.OnEnabledChanged(e);
			Invalidate();
		}

		/// <summary>
		/// Left empty so the base erase does not run; PaintControl fills every pixel of the client
		/// area with BackColor itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e) {
			//BackColorプロパティが反映されるようにする
		}

		protected override void OnPaint(PaintEventArgs e) {
			//コントロールを描画する
			PaintControl(e.Graphics);
		}

		/// <summary>
		/// コントロールを描画する
		/// </summary>
		/// <param name="g">描画するのに使用するGraphics</param>
		private void PaintControl(Graphics g) {
			PaintInfo paint = new PaintInfo(g);

			Rectangle rect = ClientRectangle;
			if (BorderStyle != BorderStyle.None) {
				paint.DrawRect(rect, BorderColor);
				// Shrinks the area by one pixel on each side so fills and text stay inside the
				// border, e.g. a 100x20 client area becomes 98x18 at (1,1).
				rect.Inflate(-1, -1);
			}

			// With no text only the background is filled, and TextMeasure is never asked.
			if (this.Text == null || this.Text == "") {
				paint.FillRect(rect, this.BackColor);
				paint.Dispose();
				return; //文字列がなければ、描画の必要なし
			}

			//コントロールの文字列の描画サイズを取得
			TextMeasure tm = TextMeasure.GetMeasure(Font);

			if (WordWrap == false) { // 改行無し1行表示
				// コントロールの文字列の描画サイズを取得
				Size size = new Size(tm.MeasureString(Text), tm.FontHeight);

				//位置調整パラメータ
				uint hVert = 0;
				// Builds DrawText flags from the two alignments; Left and Top add no flag, leaving
				// the default placement.
				switch (TextAlign) {
					case HorizontalAlignment.Left:
						break;
					case HorizontalAlignment.Center:
						hVert |= Win32.DT_CENTER;
						break;
					case HorizontalAlignment.Right:
						hVert |= Win32.DT_RIGHT;
						break;
				}
				switch (TextVAlign) {
					case VerticalAlignment.Top:
						break;
					case VerticalAlignment.Center:
						hVert |= Win32.DT_VCENTER;
						break;
					case VerticalAlignment.Bottom:
						hVert |= Win32.DT_BOTTOM;
						break;
				}
				paint.FillRect(rect, BackColor);
				paint.DrawText(Text, rect, Font, ForeColor, BackColor, hVert);
			} else { // 改行を含む複数行表示
				// startPos is the index of the first character of the current row, and startHigh
				// is the row number.
				int startPos = 0;
				int startHigh = 0;

				Rectangle bgRect;
				// Each pass draws one row; the loop ends when the text is used up or the next row
				// would start below the area.
				do {
					// Row top is rect.Top + row * FontHeight, cut at the bottom, e.g. FontHeight
					// 12 and a 30-pixel area give the third row top 24 and height 6.
					bgRect = new Rectangle(rect.Left, rect.Top + startHigh * tm.FontHeight, rect.Width, tm.FontHeight);
					if (bgRect.Bottom > rect.Bottom) {
						bgRect.Height -= (bgRect.Bottom - rect.Bottom);
					}

					int end_x = 0;

					// 行を分割
					int n = tm.CalcStringCount(Text, startPos, rect.Width, ref end_x);
					string text = Text.Substring(startPos, n);

					paint.DrawText(text, bgRect, Font, ForeColor, BackColor, 0);

					// Fills the rest of the row to the right of the text with the background.
					bgRect = new Rectangle(end_x, bgRect.Top, bgRect.Width - end_x, bgRect.Height);
					paint.FillRect(bgRect, BackColor);

					startHigh++;
					startPos += n;
				} while (startPos < Text.Length && startHigh * tm.FontHeight < rect.Height);

				// Fills whatever is left below the last drawn row; its height is zero or less when
				// the rows reached the bottom.
				bgRect = new Rectangle(rect.Left, bgRect.Bottom, rect.Width, rect.Bottom - bgRect.Bottom);
				if (bgRect.Height > 0) {
					paint.FillRect(bgRect, BackColor);
				}
			}
			paint.Dispose();
		}
	}
}
