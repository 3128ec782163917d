/*
 * Buys a 2x3 block of prepared cells through the Cmd menu and sells two of them, checking the map
 * types, the shown cost, and how fund m_la[1] and assets m_la[3] move.
 */
using Xunit;

public class LandTests
{
	[Fact]
	public void BuyARegionThenSellPartOfIt()
	{
		MainCanvas m = Play.newGame();
		// Cells of type 4 and 0 add nothing to the cost. After the purchase every bought cell
		// reads 0, while the type-4 cell keeps 4.
		int[] t = { 2, 7, 4, 2, 0, 20 };
		long cost = 0;

		for(int i = 0; i < 6; i++) {
			m.setMapTyp(96 + i / 3, 96 + i % 3, t[i]);
			if(t[i] != 4 && t[i] != 0)	cost += m.getPrice(96 + i / 3, 96 + i % 3);
		}
		long fund = m.m_la[1];
		long assets = m.m_la[3];
		Play.press(m, Play.SELECT, Play.DOWN, Play.DOWN, Play.DOWN, Play.SELECT, Play.SELECT);
		Assert.Equal(31, m.m_iCmdNow);
		Play.press(m, Play.SELECT, Play.RIGHT, Play.RIGHT, Play.UP);
		Play.paint(m);
		Assert.Equal(cost, m.m_sqwCost);
		Play.press(m, Play.SELECT, Play.SELECT);
		Assert.Equal(new sbyte[] { 0, 0, 4, 0, 0, 0 }, new[] { m.m_sbaMapTyp[96*192+96], m.m_sbaMapTyp[96*192+97], m.m_sbaMapTyp[96*192+98], m.m_sbaMapTyp[97*192+96], m.m_sbaMapTyp[97*192+97], m.m_sbaMapTyp[97*192+98] });
		Assert.Equal(fund - cost, m.m_la[1]);
		Assert.Equal(assets + cost, m.m_la[3]);

		// Selling (96, 96) and (96, 97) pays 95% of their land value, rounded down, so a value of
		// 1,000 would give 950; the whole value comes off the assets.
		long value = m.getLandValue(96, 96) + m.getLandValue(96, 97);
		fund = m.m_la[1];
		Play.press(m, Play.CANCEL, Play.SELECT, Play.DOWN, Play.DOWN, Play.DOWN, Play.SELECT, Play.DOWN, Play.SELECT);
		Play.press(m, Play.DOWN, Play.LEFT, Play.LEFT, Play.SELECT, Play.RIGHT, Play.SELECT, Play.SELECT);
		Assert.Equal(new[] { 1, 1, 0 }, new int[] { m.m_sbaMapTyp[96*192+96], m.m_sbaMapTyp[96*192+97], m.m_sbaMapTyp[97*192+96] });
		Assert.Equal(fund + value * 95 / 100, m.m_la[1]);
		Assert.Equal(assets + cost - value, m.m_la[3]);
	}
}
