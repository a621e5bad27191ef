/*
 * Holds a place in a thread's text two ways: a display-row index (LineIndex) and a res number with
 * line and character offsets inside that res; Y2chDat.ResToShowLine and ShowLineToRes fill one
 * from the other.
 */
namespace Lorvotor.Windows
{
	public class Y2TextPosition
	{
		private int m_LineIndex;
		private int m_ResNo;
		private int m_LineIndexInRes;
		private int m_CharIndexInRes;

		public int LineIndex
		{
			get { return m_LineIndex         ; }
			set { m_LineIndex = value        ; }
		}
		public int ResNo
		{
			get { return m_ResNo          ; }
			set { m_ResNo = value         ; }
		}
		public int LineIndexInRes
		{
			get { return m_LineIndexInRes    ; }
			set { m_LineIndexInRes = value   ; }
		}
		public int CharIndexInRes
		{
			get { return m_CharIndexInRes    ; }
			set { m_CharIndexInRes = value   ; }
		}
			
	}

}
