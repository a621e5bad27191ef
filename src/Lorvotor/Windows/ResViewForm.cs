/*
 * Modal window that shows a given list of posts in a Y2chBox styled from Config and lets the
 * keyboard drive it. ShowDialog builds the window and shows it through the main form. OnKeyDown
 * translates keys through the shared key binding of _2chManager into jumps and scrolls.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Lorvotor.Windows
{
	public class ResViewForm : Y2FormBase
	{
		private System.ComponentModel.IContainer components = null;
		private MainMenu mainMenu1;
		private Y2chBox m_TextBox;
		private MenuItem menuItemClose;

		protected override void Dispose(bool disposing)
		{
			if(disposing && components!=null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			mainMenu1=new MainMenu();
			menuItemClose=new MenuItem();
			m_TextBox=new Y2chBox();
			SuspendLayout();

			mainMenu1.MenuItems.Add(menuItemClose);

			menuItemClose.Text="閉じる";
			menuItemClose.Click+=new EventHandler(menuItemClose_Click);

			m_TextBox.Dock=DockStyle.Fill;
			m_TextBox.Location=new System.Drawing.Point(0,0);
			m_TextBox.Name="m_TextBox";
			m_TextBox.Size=new System.Drawing.Size(176,180);
			m_TextBox.TabIndex=0;
			m_TextBox.Text="y2chBox1";

			AutoScaleDimensions=new System.Drawing.SizeF(96F,96F);
			AutoScaleMode=AutoScaleMode.Dpi;
			AutoScroll=true;
			ClientSize=new System.Drawing.Size(176,180);
			Controls.Add(m_TextBox);
			KeyPreview=true;
			Menu=mainMenu1;
			Name="ResViewForm";
			Text="ﾚｽ閲覧";
			TopMost=true;
			ResumeLayout(false);
		}

		public static void ShowDialog(string title,_2ch.ThreadInfo info,List<Y2chRes> list)
		{
			ResViewForm f=new ResViewForm(info, list);
			f.Text=title;
			Y2.MainForm.GetInstance().ShowDialog(f);
		}
  
		public ResViewForm(_2ch.ThreadInfo info,List<Y2chRes> list)
		{
			InitializeComponent();
			m_TextBox.Info=info;
			m_TextBox.Font=Config.Font;
			m_TextBox.ForeColor=Config.ForeColor;
			m_TextBox.BackColor=Config.BackColor;
			m_TextBox.SelectedBackColor=Config.SelectedBackColor;
			m_TextBox.LinkColor=Config.LinkColor;
			m_TextBox.HeaderColor=Config.HeaderColor;
			m_TextBox.Dat.Font=Config.Font;
			m_TextBox.Dat.SetList(list);
			// Opens at the first post.
			m_TextBox.JumpRes(0);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// A key that another handler has already handled is left alone.
			if(e.Handled)return;
			
			_2ch._2chFunction f=_2ch._2chManager.Instance.KeyToFunc(e.KeyData);
			if(f==_2ch._2chFunction.None)return;
			
			// Handled is set up front and cleared again in the default branch, so functions this
			// window has no use for pass on.
			e.Handled=true;
			switch(f)
			{
					case _2ch._2chFunction.JumpTop:
					m_TextBox.JumpRes(0);
					break;
					case _2ch._2chFunction.JumpEnd:
					m_TextBox.JumpRes(int.MaxValue);
					break;
					case _2ch._2chFunction.Up:
					m_TextBox.Up();
					break;
					case _2ch._2chFunction.Down:
					m_TextBox.Down();
					break;
					case _2ch._2chFunction.Left:
					m_TextBox.JumpPrevRes();
					break;
					case _2ch._2chFunction.Right:
					m_TextBox.JumpNextRes();
					break;
					case _2ch._2chFunction.PageUp:
					// Page moves scroll one line less than the visible lines, which keeps one line
					// of overlap.
					m_TextBox.Scroll(-m_TextBox.DisplayLines+1);
					break;
					case _2ch._2chFunction.PageDown:
					m_TextBox.Scroll(m_TextBox.DisplayLines-1);
					break;
					case _2ch._2chFunction.ResNext:
					m_TextBox.JumpNextRes();
					break;
					case _2ch._2chFunction.ResPrev:
					m_TextBox.JumpPrevRes();
					break;
					case _2ch._2chFunction.JumpNext100:
					m_TextBox.JumpRelativeRes(100);
					break;
					case _2ch._2chFunction.JumpPrev100:
					m_TextBox.JumpRelativeRes(-100);
					break;
				default:
					e.Handled=false;
					break;
			}
		}

		void menuItemClose_Click(object sender, EventArgs e)
		{
			// Setting DialogResult on a modal form closes it.
			this.DialogResult=DialogResult.OK;
		}
	}
}
