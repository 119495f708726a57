/*
 * Checks the text-cutting helpers: splitting a page into a fixed number of blocks, forward or
 * backward, with include and exclude filters; reading a number found between two markers or by a
 * pattern; splitting an anchor into its address and title; and recognising dates.
 */
using dravaria.CatchPat;
using Xunit;

namespace dravaria.Tests
{
	public class CatchFactoryTests
	{
		[Fact]
		public void ForwardCuttingKeepsOrderAndLeavesRejectedSlotsNull()
		{
			// a later block runs from its predecessor's end marker, skipping the start marker's length
			string html="[one][two][three]";
			// Three blocks are asked for, and each kept block gets "!" appended. The exclude list
			// drops the block holding "two", and its slot stays null instead of the third block
			// moving up, so the third block keeps its leading "[".
			Assert.Equal(new[] { "one!", null, "[three!" },
				CatchFactory.CatchContentToAlow(html,3,"[","]","!",null,new[] { "two" }));
			// An include list keeps only the block that contains "tw", and an empty suffix appends
			// nothing.
			Assert.Equal(new[] { null, "[two", null },
				CatchFactory.CatchContentToAlow(html,3,"[","]","",new[] { "tw" },null));
		}

		[Fact]
		public void BackwardCuttingFillsFromTheEndAndFiltersWithTheStartMarker()
		{
			string html="<table h>百度一下，找到相关网页</table><br><table a>A</table><br><table b>B</table><br>";
			string[] blocks=CatchFactory.CatchContentToPre(html,3,"</table><br>","<table ","",null,new[] { "百度一下" });
			// The first block holds excluded text and is nulled. The middle block keeps its end
			// marker; the last block is cut just before it.
			Assert.Equal(new[] { null, "<table a>A</table><br>", "<table b>B" }, blocks);
			// the start marker counts for the in-filter, though it is not kept
			Assert.Equal("<table b>B",CatchFactory.CatchContentToPre(html,1,"</table><br>","<table ","",new[] { "B</table><br>" },null)[0]);
		}

		[Fact]
		public void NumbersAreReadWithoutNoiseOrGiveTheirMissingValue()
		{
			// The thousands separator is dropped, so 1,234 reads as 1234. A zero count and a
			// missing marker both give -1.
			Assert.Equal(1234m,CatchFactory.CatchNumberAlow("找到约1,234篇，","找到","篇"));
			Assert.Equal(-1m,CatchFactory.CatchNumberAlow("找到0篇","找到","篇"));
			Assert.Equal(-1m,CatchFactory.CatchNumberAlow("nothing","找到","篇"));
			// The pattern form finds 12 in the size field, and gives 0 rather than -1 when the
			// pattern does not match.
			Assert.Equal(12m,CatchFactory.CatchNumberByPat("a.com - 12k - x","[0-9]{1,2}k -","-","-"));
			Assert.Equal(0m,CatchFactory.CatchNumberByPat("a.com - x","[0-9]{1,2}k -","-","-"));
		}

		[Fact]
		public void ParseHrefTakesTheAddressAsWrittenAndTheHighlightedLowerCaseTitle()
		{
			Assert.Equal(new[] { "http://A.com/X?y=1", "ti<font color=cc0033>kw</font>" },
				CatchFactory.ParseHref("href=\"http://A.com/X?y=1\" class=l>Ti<b>KW</b>"));
		}

		[Fact]
		public void DatesInBothFormsAreRecognised()
		{
			Assert.True(CatchFactory.IsDateTime("2006年1月5日"));
			Assert.True(CatchFactory.IsDateTime("2006-1-5"));
			Assert.False(CatchFactory.IsDateTime("5K"));
			// Null input gives false rather than an exception.
			Assert.False(CatchFactory.IsDateTime(null));
		}
	}
}
