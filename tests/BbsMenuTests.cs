using Lorvotor.Common;
using Xunit;

namespace Y2.Tests
{
	public class StrUtilTests
	{
		[Fact]
		public void ParseAnchorReadsRanges()
		{
			Assert.Equal(new[] { 2, 3, 4 }, StrUtil.ParseAnchor(">>2-4", 100).ToArray());
		}
	}
}
