/*
 * Draws a button-like control itself: an image or, without one, its text, on a filled background
 * with an optional border that thickens on focus. A shared _Pushed flag is set by mouse down or
 * Enter and cleared by mouse up, Enter release or focus loss. Every change invalidates, and
 * PaintControl picks colours, image and offset from the flag. Enter pressed and released on the
 * control raises Click, while Up and Down move focus within the parent form.
 */
namespace Lorvotor.Windows
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Lorvotor.Common;

	public class YButton : Control
	{
		private Image _Image;
		/// <summary>
		/// With FitToImage on, a new image also sets the control's size to the image's size.
		/// </summary>
		public Image Image { get { return _Image; } set { _Image = value; if (_Image != null && FitToImage) { Size = _Image.Size; } } }
		private Image _PushedImage;
		public Image PushedImage { get { return _PushedImage; } set { _PushedImage = value; } }
		protected bool _Pushed;
		private BorderStyle _BorderStyle = BorderStyle.FixedSingle;
		[ DefaultValue( "FixedSingle" )]
		public BorderStyle BorderStyle {get{return _BorderStyle;}set{_BorderStyle=value;Invalidate();}}
		private HorizontalAlignment _TextAlign = HorizontalAlignment.Center;
		[ DefaultValue( "Center" )]
		public HorizontalAlignment TextAlign {get{return _TextAlign;}set{_TextAlign=value;Invalidate();}}
		private StringAlignment _TextVAlign = StringAlignment.Center;
		[ DefaultValue( "Center" )]
		public StringAlignment TextVAlign {get{return _TextVAlign;}set{_TextVAlign=value;Invalidate();}}
		private bool _FitToImage = true;
		public bool FitToImage{get{return _FitToImage;}set{_FitToImage=value;if(_FitToImage&&_Image != null) Size = _Image.Size; Invalidate();}}

		public YButton()
		{
			_Pushed = false;
			this.TextChanged += new EventHandler(YButton_TextChanged);
			this.Resize += new EventHandler(YButton_Resize);
			this.EnabledChanged += new EventHandler(YButton_EnabledChanged);
		}

		/// <summary>
		/// With an image and FitToImage on, any resize is undone here, so the control keeps the
		/// image's size.
		/// </summary>
		private void YButton_Resize(object sender, EventArgs e)
		{
			if (_Image != null && FitToImage)
			{
				Size = _Image.Size;
			}
		}

		private void YButton_TextChanged(object sender, EventArgs e)
		{
			Invalidate();
		}
		private void YButton_EnabledChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			Invalidate();
		}
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus (e);
			// Without this, focus leaving mid-press would leave the button drawn pushed.
			_Pushed = false;
			Invalidate();
		}
		private bool _HandleCreated;
		/// <summary>
		/// The first window takes the system colours; a window made again (a dialog shown anew)
		/// keeps the colours set since.
		/// </summary>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated (e);
			if (_HandleCreated) { return; }
			_HandleCreated = true;
			this.BackColor = SystemColors.Control;
			ForeColor = SystemColors.WindowText;
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);
			_Pushed = true;
			Invalidate();
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			_Pushed = false;
			Invalidate();
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			Form f = Util.GetParentForm(this);
			if (e.KeyCode == Keys.Up)
			{
				// Without a parent form, the arrow keys do nothing here.
				if (f != null)
				{
					f.SelectNextControl(this, false, true, true, true);
					return;
				}
			}
			else if (e.KeyCode == Keys.Down)
			{
				if (f != null)
				{
					f.SelectNextControl(this, true, true, true, true);
					return;
				}
			}
			else if (   e.Control == false
				  	   && e.Alt == false
				  	   && e.Shift == false
				  	   && e.KeyCode == Keys.Return
				  	 )
			{
				_Pushed = true;
				Invalidate();
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp (e);
			// Click fires only when the Enter press also set _Pushed, so an Enter pressed
			// elsewhere and released here does nothing. A press with Ctrl, Alt or Shift held never
			// sets the flag.
			if (   e.Control == false
				&& e.Alt == false
				&& e.Shift == false
				&& e.KeyCode == Keys.Return
				&& _Pushed
				)
			{
				_Pushed = false;
				Invalidate();
				OnClick(EventArgs.Empty);
			}
		}
		protected override void OnClick(EventArgs e)
		{
			// Focus comes first, so the button is focused before Click handlers run.
			Focus();
			base.OnClick (e);
		}

		/// <summary>
		/// Left empty because PaintControl fills and borders the client area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			PaintControl(e.Graphics);
		}


		private void PaintControl(Graphics g)
		{
			Rectangle rect;
			Brush brsh;

			// With a FixedSingle border, focus gives squish 2: the fill shrinks by one pixel per
			// side and the border pen is 3 pixels wide. Otherwise the fill grows by one pixel and
			// the pen is 1 pixel wide.
			int squish = 0;

			if (BorderStyle == BorderStyle.FixedSingle)
			{
				squish = this.Focused ? 2 : 0;
			}

			Rectangle r = this.ClientRectangle;

			if (!_Pushed)
			{
				brsh = new SolidBrush(BackColor);
			}
			else
			{
				if (_Image == null)
				{
					Color c = BackColor;
					int sum = c.R + c.G + c.B;
					// A sum over 384 (mean channel above 128) darkens by half, so 240,240,240
					// gives 120,120,120. A darker colour moves halfway to white, so 40 gives 40 +
					// 215/2 = 147.
					if (sum > 384)
					{
						c = Color.FromArgb(c.R * 1 / 2, c.G * 1 / 2, c.B * 1 / 2);
					}
					else
					{
						c = Color.FromArgb(c.R + (255-c.R)/2, c.G + (255-c.G)/2, c.B + (255-c.B)/2);
					}
					brsh = new SolidBrush(c);
				}
				else
				{
					Color c = BackColor;
					// With an image, the pushed fill is 75% of each channel, so 240 gives 180.
					Color gc = Color.FromArgb(c.R * 75 / 100, c.G * 75 / 100, c.B * 75 / 100);
					brsh = new SolidBrush(gc);
				}
			}
			Rectangle r2 = r;
			r2.Inflate(-squish+1, -squish+1);
			g.FillRectangle(brsh, r2);
			brsh.Dispose();

			if (_Image != null)
			{
				Image pimg = _Image;
				Point pt = CalcAlignedLocation(_Image.Size);
				// A disabled button draws its normal image unshifted even while _Pushed is set.
				if (!_Pushed || !Enabled)
				{
					rect = new Rectangle(pt.X, pt.Y, _Image.Width, _Image.Height );
				}
				else
				{
					if (_PushedImage == null)
					{
						// Without a pushed image, pushing is shown by shifting the normal image
						// one pixel right and down.
						rect = new Rectangle(pt.X + 1, pt.Y + 1, _Image.Width, _Image.Height);
					}
					else
					{
						pimg = _PushedImage;
						rect = new Rectangle(pt.X, pt.Y, _Image.Width, _Image.Height);
					}
				}
				ImageAttributes ia = new ImageAttributes();
				// The colour of the drawn image's top-left pixel becomes transparent.
				ia.SetColorKey(GetTransColor(pimg), GetTransColor(pimg));
				try
				{
					// The source area uses the normal image's width and height, even when the
					// pushed image is drawn.
					g.DrawImage(pimg, rect, 0, 0, _Image.Width, _Image.Height, GraphicsUnit.Pixel, ia);
				}
				catch(Exception )
				{}
			}
			else if(this.Text != null && Text.Length > 0)
			{
				Brush txtBrsh = null;

				// Text is drawn only when there is no image: white while pushed, and the inactive
				// caption colour while disabled.
				if (Enabled)
				{
					if (!_Pushed)
					{
						txtBrsh = new SolidBrush(ForeColor);
					}
					else
					{
						txtBrsh = new SolidBrush(Color.White);
					}
				}
				else
				{
					txtBrsh = new SolidBrush(SystemColors.InactiveCaptionText);
				}
				SizeF sz = g.MeasureString(Text, Font);
				Point pt = CalcAlignedLocation(sz.ToSize());
				g.DrawString(Text, this.Font, txtBrsh, pt.X, pt.Y);
				txtBrsh.Dispose();
			}

			if (BorderStyle == BorderStyle.FixedSingle)
			{
				Rectangle bdr = r;
				bdr.Width -= 1;
				bdr.Height -= 1;
				if (Focused)
				{
					using (Pen pen = new Pen(SystemColors.Highlight, (float)squish+1)) g.DrawRectangle(pen, bdr);
				}
				else
				{
					using (Pen pen = new Pen(Color.Black, (float)squish+1)) g.DrawRectangle(pen, bdr);
				}
			}
		}

		/// <summary>
		/// Places content of size s by TextAlign and TextVAlign, clamping to 0 when the content is
		/// larger than the control. For example, with Width 80, a centred width of 30 gives x 25,
		/// and a width of 100 gives x 0.
		/// </summary>
		private Point CalcAlignedLocation(Size s)
		{
			int x = 0;
			switch(TextAlign)
			{
				case HorizontalAlignment.Center:
					x = (Width - s.Width) / 2;
					break;
				case HorizontalAlignment.Left:
					x = 0;
					break;
				case HorizontalAlignment.Right:
					x = Width - s.Width;
					break;
			}
			if ( x < 0 ) {x = 0;}
			int y = 0;
			switch(TextVAlign)
			{
				case StringAlignment.Center:
					y = (Height - s.Height) / 2;
					break;
				case StringAlignment.Near:
					y = 0;
					break;
				case StringAlignment.Far:
					y = (Height - s.Height);
					break;
			}
			if (y < 0) { y = 0; }
			return new Point(x, y);
		}

		private Color GetTransColor(Image image)
		{
			using (Bitmap bmp = new Bitmap(image))
			{
				return bmp.GetPixel(0,0) ;
			}
		}

	}
}
