/*
 * A list of words that stamps each word added through Add(type, text) with the owning line and its
 * position as Index.
 */
using System;
using System.Collections.Generic;

namespace Lorvotor.Windows
{
	/// <summary>
	/// Y2chWordList の概要の説明です
	/// </summary>
	public class Y2chWordList : List<Y2chWord>
	{
		private Y2chLine	m_Line;

		public Y2chWordList(Y2chLine line) : base(10)
		{
			m_Line = line;
		}
		public Y2chWordList(Y2chLine line, int capacity) : base(capacity)
		{
			m_Line = line;
		}

		public Y2chWord Add(Y2WordType wordType, string text)
		{
			Y2chWord word = new Y2chWord(wordType, text);
			word.Line		= m_Line;
			word.Index = Count;
			base.Add(word);
			word.Line = m_Line;
			word.WordType = wordType;
			word.Text = text;
			return word;
		}

		public void Reduce(int num)
		{
			// Removes the last num words, so the remaining Index values still match their
			// positions.
			RemoveRange(Count - num, num);
		}
	}
}
