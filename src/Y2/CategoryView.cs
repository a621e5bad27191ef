/*
 * Shows the category names from the menu as a one-column list. Each item's Tag holds its category
 * string, which search, copy and the Enter key all read. Refreshing downloads the menu again and
 * then reloads both this list and the board list view.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Lorvotor.Windows;
using Lorvotor._2ch;

namespace Y2
{
    public class CategoryView : ListViewBase
	{
		public CategoryView()
		{
			this.Name = "CategoryView";

			m_MainList.BeginUpdate();
			// カラムを作成
			m_MainList.Columns.Add(new YColumnHeader("ｶﾃｺﾞﾘ", 0, 60));
			m_MainList.Columns[0].TextVAlign = VerticalAlignment.Center;
			m_MainList.KeyDown += new KeyEventHandler(listCategory_KeyDown);
			m_MainList.EndUpdate();

			// Fills the list from the menu that is already loaded, without downloading anything.
			LoadList();
		}

		public void LoadList()
		{
			// Clearing and refilling inside BeginUpdate and EndUpdate holds off drawing until the
			// whole list is rebuilt.
			m_MainList.BeginUpdate();
			m_MainList.Items.Clear();
			foreach (string category in _2chManager.Instance.Menu.Categories)
			{
				YListViewItem item = new YListViewItem(category);
				item.Tag = category;
				m_MainList.Items.Add(item);
			}
			m_MainList.EndUpdate();
		}

		/// <summary>
		/// 板一覧をダウンロードする
		/// </summary>
		public override void RefreshList()
		{
			MainForm.GetInstance().Message = "板一覧取得中...";
			// When the download fails, the method returns early after showing the error. Both
			// lists then keep their current contents.
			try
			{
				_2chManager.Instance.Menu.Update();
			}
			catch (Exception e)
			{
				MainForm.GetInstance().Message = "板一覧取得失敗(" + e.Message + ")";
				return;
			}
			LoadList();
			MainForm.GetInstance().BoardListView.LoadList();
			MainForm.GetInstance().Message = "板一覧取得完了";
		}

		#region 検索
		public override bool CompareItem(YListViewItem item, string keyword)
		{
			// Matches when the keyword occurs anywhere in the category, ignoring case under the
			// current culture.
			return ((string)item.Tag).IndexOf(keyword, StringComparison.CurrentCultureIgnoreCase) >= 0;
		}
		#endregion

		#region お気に入り
		public override bool CanFavorite
		{
			get { return false; }
		}

		public override void OnFavoriteAdd()
		{
		}
		#endregion

		private void listCategory_KeyDown(object sender, KeyEventArgs e)
		{
			// A key already handled by an earlier handler is ignored.
			if (e.Handled)
			{
				return;
			}
			if (e.KeyCode == Keys.Return && m_MainList.FocusedItem != null)
			{
				// Enter opens the board list for the focused category.
				MainForm.GetInstance().SetView(ViewType.BoardList, (string)m_MainList.FocusedItem.Tag);
			}
		}

		public override void OnVisible(bool show)
		{
			if (show)
			{
				MainForm.GetInstance().MessageLines = 1;
				MainForm.GetInstance().Text = "Y2";
			}
		}

		public override void OnCopy()
		{
			YListViewItem item = m_MainList.SelectedItem;
			if (item != null)
			{
				Clipboard.SetDataObject((string)item.Tag);
			}
		}
	}
}
