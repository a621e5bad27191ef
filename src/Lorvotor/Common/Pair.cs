/*
 * Holds two public integers that callers read and write directly, with no rules between them.
 */
namespace Lorvotor.Common
{
	/// <summary>
	/// Pair の概要の説明です。
	/// </summary>
	public class Pair
	{
		public int Value1;
		public int Value2;

		public Pair()
		{
		}

		public Pair(int value1, int value2)
		{
			Value1 = value1;
			Value2 = value2;
		}
	}
}
