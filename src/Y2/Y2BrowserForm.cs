#region Using Directives

using Lorvotor._2ch;
using System.Windows.Forms;
using Lorvotor.Windows;

#endregion

namespace Y2
{
	/// <summary>
	/// Form control class.
	/// </summary>
	public class Y2BrowserForm : Form
    {
        private string m_Url;

		#region Constructor and Destructor
		/// <summary>
		/// Form constructor. Form controls are initialized here.
		/// </summary>
		public Y2BrowserForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Dispose this object.
		/// </summary>
		/// <param name="disposing">True if Disposing.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
		#endregion

		#region InitializeComponent (Managed by the GUI designer)
		/// <summary>
		/// DO NOT EDIT!
		/// This method is managed strictly by the GUI Designer.
		/// If you edit the contents of InitializeComponent you
		/// risk having your changes lost and/or causing a build
		/// failure.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.Menu = this.mainMenu1;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Text = "Y2BrowserForm";
			this.AutoScroll = true;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Url 取得 設定
		/// </summary>
		public string Url
		{
			get { return m_Url; }
			set { m_Url = value; }
		}
		#endregion

		#region Private Members
		// Required designer variable.
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;
		#endregion

	}
}
