/*
 * A button whose background is the chosen colour; a click opens a dialog to pick a new one.
 */
using System;

namespace belnoro.Windows.Uc
{
	public class ColorSelectCtl : Lorvotor.Windows.YButton
	{
		/// <summary>
		/// One dialog instance serves every ColorSelectCtl for the life of the process.
		/// </summary>
		private static ColorSelectForm s_Form = new ColorSelectForm();
		
		public System.Drawing.Color Color{
			get{ return this.BackColor; }
			set{ this.BackColor = value; }
		}
		
		public ColorSelectCtl()
		{
			Click += new EventHandler(this.ColorSelectCtl_Click);
		}
		
		private void ColorSelectCtl_Click(object sender, System.EventArgs e)
		{
			s_Form.Color = this.Color;
			s_Form.Owner = Lorvotor.Common.Util.GetParentForm(this);
			// Only OK copies the colour back; cancelling leaves it unchanged.
			if(s_Form.ShowDialog() == System.Windows.Forms.DialogResult.OK){
				this.Color = s_Form.Color;
			}
			// The kept dialog lets go of its owner and of the message boxes it showed.
			s_Form.Owner = null;
			foreach (System.Windows.Forms.Form box in s_Form.OwnedForms) box.Owner = null;
		}
	}
}
