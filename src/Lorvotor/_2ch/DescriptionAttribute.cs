/*
 * Attribute that attaches one settable description string to whatever it marks.
 */
using System;

namespace Lorvotor._2ch
{
	public class DescriptionAttribute : Attribute
	{
		private String m_Text = "";

		public String Text { get { return m_Text; } set { m_Text = value; } }

		public DescriptionAttribute(string text)
		{
			m_Text = text;
		}
	}
}
