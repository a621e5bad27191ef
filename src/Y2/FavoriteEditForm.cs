/*
 * Defines a form with only a main menu, a 240 by 268 client area, scrolling and DPI-based scaling.
 * Its constructor just builds these through InitializeComponent.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Lorvotor.Common;
using Lorvotor.Windows;

namespace Y2
{
	public class FavoriteEditForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;

		protected override void Dispose( bool disposing ) {
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Menu = this.mainMenu1;
			this.Name = "FavoriteEditForm";
			this.Text = "お気に入りの編集";
			this.ResumeLayout(false);
		}

        public FavoriteEditForm()
		{
			InitializeComponent();
		}
	}
}
