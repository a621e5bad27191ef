/*
 * Models the board type as a closed set of named instances. The private constructor keeps callers
 * from making new ones, so instances compare by reference. Y2ch points at the same object as
 * Bbs2ch, so the two compare equal. Y2WordType lists the kinds of word a parsed line can hold.
 */
using System;

namespace Lorvotor.Windows
{
	/// <summary>
	/// 掲示板の種類
	/// </summary>
	public class Y2chBbsType
	{
		public static readonly Y2chBbsType MachiBbs = new Y2chBbsType("MachiBbs");
		public static readonly Y2chBbsType Bbs2ch = new Y2chBbsType("Bbs2ch");
		/// <summary>
		/// Bbs2chと同じ
		/// </summary>
		public static readonly Y2chBbsType Y2ch = Bbs2ch;

		private string m_Name;

		private Y2chBbsType(string name)
		{
			m_Name = name;
		}

		public override string ToString()
		{
			return m_Name;
		}
	}

	/// <summary>
	/// 単語の種類
	/// </summary>
	public enum Y2WordType
	{
		Text,
		Name,
		Mail,
		Id,
		ResNo,
		Anchor,
		Url,
		Image,
		Separator,
	}
}
