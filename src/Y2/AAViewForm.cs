/*
 * Shows one post's body text as-is in a read-only multiline text box with word wrap off and both
 * scroll bars. Dat must be set before ResNo, because the ResNo setter reads the response from it.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Lorvotor._2ch;
using Lorvotor.Windows;

namespace Y2
{
	/// <summary>
	/// ﾚｽの本文をそのまま表示する
	/// </summary>
	public class AAViewForm : Form
	{
		private TextBox m_TextBox = new TextBox();
		private ThreadInfo m_Info;
		private Y2chDat m_Dat;

		public ThreadInfo Info
		{
			get { return m_Info; }
			set { m_Info = value; }
		}

		public Y2chDat Dat
		{
			get { return m_Dat; }
			set { m_Dat = value; }
		}

		public int ResNo
		{
			set
			{
				// The caption becomes the number even when no response is found, in which case the
				// text box keeps its previous contents.
				Text = value.ToString();
				Y2chRes res = m_Dat.GetRes(value);
				if (res == null) return;
				StringBuilder builder = new StringBuilder();
				foreach (Y2chLine line in res.Lines)
				{
					// Header and separator lines are left out. The words of every other line are
					// joined, and each line ends with CRLF so the text box breaks lines there.
					if (line.IsHeader || line.IsSeparator) continue;
					foreach (Y2chWord word in line.Words)
					{
						builder.Append(word.Text);
					}
					builder.Append("\r\n");
				}
				m_TextBox.Text = builder.ToString();
			}
		}

		public AAViewForm()
		{
			m_TextBox.Multiline = true;
			m_TextBox.ReadOnly = true;
			m_TextBox.ScrollBars = ScrollBars.Both;
			m_TextBox.WordWrap = false;
			m_TextBox.Dock = DockStyle.Fill;
			Controls.Add(m_TextBox);
		}
	}
}
