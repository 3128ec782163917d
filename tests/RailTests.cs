using Xunit;

public class RailTests
{
	const int U = Play.UP, D = Play.DOWN, L = Play.LEFT, R = Play.RIGHT, S = Play.SELECT, C = Play.CANCEL;

	/// <summary>A new game with open land around the cursor cell (96, 96), auto-save off.</summary>
	static MainCanvas open()
	{
		MainCanvas m = Play.newGame();

		for(int y = 80; y < 113; y++)	for(int x = 80; x < 113; x++)	m.setMapTyp(y, x, 2);
		m.m_sba[5] = 0;
		return m;
	}

	static int[] rail(int i)
	{
		return new int[] { Rail.m_iFY[i], Rail.m_iFX[i], Rail.m_iTY[i], Rail.m_iTX[i] };
	}

	[Fact]
	public void BuildJoinAndBranch()
	{
		MainCanvas m = open();
		long f = m.m_la[1];
		long c;
		int p = 0;

		// Rail > Build, start at the left edge of (96, 96), five cells right.
		Play.press(m, S, S, S, U, S, R, R, R, R, R, S);
		c = m.m_sqwCost;
		Assert.Equal(1, m.m_bYesNo);
		Assert.Equal("Cost " + c.ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Play.text(m.m_iWndMsg, 0));
		Play.press(m, S);
		for(int x = 96; x < 101; x++) {
			Assert.Equal(4, m.getMapTyp(96, x));
			p += m.getLandValue(96, x);
		}
		Assert.Equal(f - c - p, m.m_la[1]);
		Assert.Equal(p, m.m_la[3]);
		Assert.Equal(new[] { 6176, 6144, 6176, 6464 }, rail(0));

		// Building goes on from the end: three cells more join it.
		Play.press(m, R, R, R, S, S);
		Assert.Equal(new[] { 6176, 6464, 6176, 6656 }, rail(1));

		// From the middle of the first rail up-right: the first rail is divided there.
		Play.press(m, C, L, L, L, L, L, L, S, U, U, R, R, S, S);
		Assert.Equal(new[] { 6176, 6144, 6176, 6272 }, rail(0));
		Assert.Equal(new[] { 6176, 6272, 6176, 6464 }, rail(2));
		Assert.Equal(new[] { 6176, 6272, 6240, 6400 }, rail(3));
		Assert.Equal(6176, Bunki.m_y[0]);
		Assert.Equal(6272, Bunki.m_x[0]);
		Assert.Equal(new[] { 96, 98 }, new int[] { Bunki.m_my[0], Bunki.m_mx[0] });
	}
}
