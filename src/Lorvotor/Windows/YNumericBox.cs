using System;
using System.Windows.Forms;

using Lorvotor.Common;

namespace Lorvotor.Windows
{
	/// <summary>
	/// Digits-only text box with clamping, rounding and arrow-key stepping.
	/// </summary>
	public class YNumericBox : TextBoxIme
	{
		private decimal m_Maximum = 100;
		private decimal m_Minimum = 0;
		private decimal m_Increment = 1;
		private int m_DecimalPlaces = 0;
		private decimal m_OldValue = 0;
		// Set when the range box shows, cleared when a number box's text changes, so that the
		// focus moving to and fro as the box closes, here or in the next box, shows it only once.
		private static bool s_Warned = false;

		public decimal Value
		{
			// Text that doesn't parse, such as an empty box, reads as 0.
			get
			{
				try
				{
					return decimal.Parse(Text);
				}
				catch(Exception)
				{
					return 0;
				}
			}
			set
			{
				// Clamps to Minimum..Maximum, then rounds; e.g. with a range of 0-100 and 0
				// places, 123.6 becomes 100. The event is raised only when the stored value
				// changes.
				decimal oldv = Value;
				value = Math.Max(value, m_Minimum);
				value = Math.Min(value, m_Maximum);
				value = Decimal.Round(value, m_DecimalPlaces);
				if (oldv != value)
				{
					Text = value.ToString();
					OnValueChantged(this, new EventArgs());
				}
			}
		}

		public decimal Maximum
		{
			get{return m_Maximum;}
			set
			{
				// Maximum is kept at or above Minimum, and Value is pulled down to fit.
				m_Maximum = Decimal.Round(value, m_DecimalPlaces);
				if(m_Maximum < m_Minimum)
				{
					m_Maximum = m_Minimum;
				}
				if ( Value > m_Maximum)
				{
					Value = m_Maximum;
				}
			}
		}
		public decimal Minimum
		{
			get{return m_Minimum;}
			set
			{
				m_Minimum = Decimal.Round(value, m_DecimalPlaces);
				if(m_Maximum < m_Minimum)
				{
					m_Minimum = m_Maximum;
				}
				if ( Value < m_Minimum)
				{
					Value = m_Minimum;
				}
			}
		}
		public decimal Increment
		{
			get{return m_Increment;}
			set{m_Increment = value;}
		}
		public int DecimalPlaces
		{
			get{return m_DecimalPlaces;}
			set
			{
				m_DecimalPlaces = value;
				// Reassigning each bound re-rounds it to the new number of decimal places.
				Maximum = Maximum;
				Minimum = Minimum;
				Value   = Value;
			}
		}

		private event EventHandler h;
		public event EventHandler ValueChanged
		{
			add
			{
				h += value;
			}
			remove
			{
				h -= value;
			}
		}
		
		protected virtual void OnValueChantged(object sender, EventArgs e)
		{
			if(h!=null)h(sender, e);
		}

		/// <summary>
		/// Hidden so that callers go through Value, which keeps the range and rounding.
		/// </summary>
		private new bool Multiline
		{
			get{return base.Multiline;}
			set{base.Multiline = value;}
		}
		private new string Text
		{
			get{return base.Text;}
			set{base.Text = value;}
		}
		private new int TextLength
		{
			get{return base.TextLength;}
		}
		
		public YNumericBox()
		{
			Text = "0";
			base.ImeMode = ImeMode.Off;
		}
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				return ;
			}
			base.OnKeyPress (e);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Decimal:
					if (m_DecimalPlaces <= 0)
					{
						return;
					}
					base.OnKeyDown (e);
					return;
				// Left at the start of the text steps down by Increment instead of moving the
				// caret.
				case Keys.Left:
					if (this.SelectionStart != 0)
					{
						base.OnKeyDown (e);
						return;
					}
					Value -= m_Increment;
					e.Handled = true;
					return;
				// Right at the end steps up, then puts the caret back at the end.
				case Keys.Right:
					if (this.SelectionStart != Text.Length)
					{
						base.OnKeyDown (e);
						return;
					}
					Value += m_Increment;
					this.SelectionStart = Text.Length;
					e.Handled = true;
					return;
				case Keys.Back:
				case Keys.Return:
				case Keys.End:
				case Keys.Home:
				case Keys.Up:
				case Keys.Down:
				case Keys.Delete:
				case Keys.D0:
				case Keys.D1:
				case Keys.D2:
				case Keys.D3:
				case Keys.D4:
				case Keys.D5:
				case Keys.D6:
				case Keys.D7:
				case Keys.D8:
				case Keys.D9:
					base.OnKeyDown (e);
					return;
				// Any other key is swallowed, including '.' when DecimalPlaces is 0.
				default:
					e.Handled = true;
					return;
			}
		}
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
			m_OldValue = Value;
		}
		/// <summary>
		/// Out-of-range, over-precise or unparsable text beeps, shows the range (once until a text
		/// changes) and takes focus back; the event fires only if the value differs from what it
		/// was on focus.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			if (Util.InDesigner) return;
			base.OnLostFocus (e);
			bool notify = false;
			try
			{
				decimal val = decimal.Parse(Text);
				if(val > m_Maximum || val < m_Minimum || Decimal.Round(val, m_DecimalPlaces) != val)
				{
					notify = true;
				}
				else
				{
					if(m_OldValue != val) OnValueChantged(this, new EventArgs());
				}
			}
			catch(Exception)
			{
				notify = true;
			}
			if(notify && !s_Warned)
			{
				s_Warned = true;
				Win32.Beep();
				MessageBox.Show(string.Format("数値が入力範囲外です。({0}-{1})", m_Minimum, m_Maximum),"入力エラー",MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				this.Focus();
			}
		}
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			s_Warned = false;
			// Drops everything but digits (and '.' when decimals are allowed, '-' when the minimum is
			// below zero); setting Text raises
			// TextChanged again, and that second pass changes nothing.
			base.Text = Trim(base.Text);
		}
		private string Trim(string p)
		{
			string buf = "0123456789";
			if (m_DecimalPlaces > 0) buf += ".";
			if (m_Minimum < 0) buf += "-";
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (char c in p)
			{
				if (buf.IndexOf(c) >= 0)
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
