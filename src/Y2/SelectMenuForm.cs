/*
 * Shows a modal list of strings and returns the index of the one picked. Return or a double-click
 * sets OK, and Escape sets Cancel. Setting DialogResult closes the modal form.
 */
using System;
using System.Windows.Forms;

namespace Y2
{
	/// <summary>
	/// 項目をひとつ選ぶ小さなメニュー
	/// </summary>
	public class SelectMenuForm : Form
	{
		private ListBox m_List = new ListBox();

		public SelectMenuForm(string title, string[] items)
		{
			Text = title;
			m_List.Dock = DockStyle.Fill;
			m_List.Items.AddRange(items);
			if (items.Length > 0) m_List.SelectedIndex = 0;
			m_List.KeyDown += new KeyEventHandler(m_List_KeyDown);
			m_List.DoubleClick += new EventHandler(m_List_DoubleClick);
			Controls.Add(m_List);
			// Width is 160, and height is one ItemHeight per row plus 8. An empty list is still
			// sized for one row.
			ClientSize = new System.Drawing.Size(160, Math.Max(items.Length, 1) * m_List.ItemHeight + 8);
			StartPosition = FormStartPosition.CenterParent;
		}

		void m_List_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				DialogResult = DialogResult.OK;
			}
			else if (e.KeyCode == Keys.Escape)
			{
				DialogResult = DialogResult.Cancel;
			}
		}

		void m_List_DoubleClick(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
		}

		/// <returns>選ばれた項目の位置、キャンセル時は-1</returns>
		public static int ShowSelectMenu(Form owner, string title, string[] items)
		{
			using (SelectMenuForm f = new SelectMenuForm(title, items))
			{
				// Cancel and closing the window both give -1. After OK, the list's current
				// selection is returned, which is -1 if nothing is selected. The form is disposed
				// only after the index has been read.
				if (f.ShowDialog(owner) != DialogResult.OK) return -1;
				return f.m_List.SelectedIndex;
			}
		}
	}
}
