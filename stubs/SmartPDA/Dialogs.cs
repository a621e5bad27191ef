// Stand-in for the SmartPDA Windows Mobile dialog library (a third party's, not served by any
// registry): the two dialogs the program opens, handing on to the Windows Forms dialogs.
using System.Drawing;

namespace SmartPDA.Windows.Forms
{
	public class FolderBrowserDialog
	{
		public string SelectedPath = "";
		public Font Font;
		public System.Windows.Forms.Form Owner;

		public System.Windows.Forms.DialogResult ShowDialog()
		{
			using (System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog())
			{
				dlg.SelectedPath = SelectedPath;
				System.Windows.Forms.DialogResult result = dlg.ShowDialog(Owner);
				if (result == System.Windows.Forms.DialogResult.OK)
				{
					SelectedPath = dlg.SelectedPath;
				}
				return result;
			}
		}
	}

	public class OpenFileDialog
	{
		public string FileName = "";
		public Font Font;
		public System.Windows.Forms.Form Owner;

		public System.Windows.Forms.DialogResult ShowDialog()
		{
			using (System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog())
			{
				dlg.FileName = FileName;
				System.Windows.Forms.DialogResult result = dlg.ShowDialog(Owner);
				if (result == System.Windows.Forms.DialogResult.OK)
				{
					FileName = dlg.FileName;
				}
				return result;
			}
		}
	}
}
