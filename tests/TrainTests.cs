using Xunit;

public class TrainTests
{
	/// <summary>Open land around row 100, a rail along its centre line over cells 80..99, stations
	/// above cells 82 and 97 (platforms there), towns of both families above each station.</summary>
	static MainCanvas world()
	{
		MainCanvas m = Play.newGame();
		int y;
		int x;

		m.m_sba[5] = 0;
		for(y = 90; y < 112; y++)
			for(x = 70; x < 110; x++)	m.setMapTyp(y, x, 2);
		Play.rail(m, 6432, 5120, 6432, 6400);
		Play.station(m, 101, 82);
		Play.station(m, 101, 97);
		for(x = -3; x <= 3; x++) {
			m.setMapTyp(102, 82 + x, 15 + (x & 1) * 12);
			m.setMapTyp(102, 97 + x, 15 + (x & 1) * 12);
		}
		return m;
	}

	/// <summary>Moves the train list's cursor to the row.</summary>
	static void pick(MainCanvas m, int row)
	{
		int i;

		Play.press(m, Play.UP, Play.UP, Play.UP);
		for(i = 0; i < row; i++)	Play.press(m, Play.DOWN);
	}

	/// <summary>Train, Buy, the list's row, then model and red in BuyTrain, Yes.</summary>
	static void buy(MainCanvas m, int row, int model, int red)
	{
		int i;

		Play.press(m, Play.SELECT, Play.DOWN, Play.DOWN, Play.SELECT, Play.SELECT);
		pick(m, row);
		Play.press(m, Play.SELECT, Play.UP, Play.UP);
		for(i = 0; i < model; i++)	Play.press(m, Play.RIGHT);
		Play.press(m, Play.DOWN, Play.RIGHT);
		for(i = 0; i < red; i++)	Play.press(m, Play.UP);
		Play.press(m, Play.SELECT, Play.CANCEL);
	}

	/// <summary>Train, List, the list's row, Place, the cell, arrows, select.</summary>
	static void place(MainCanvas m, int row, int y, int x, int turns)
	{
		int i;

		Play.press(m, Play.SELECT, Play.DOWN, Play.DOWN, Play.SELECT, Play.DOWN, Play.SELECT);
		pick(m, row);
		Play.press(m, Play.SELECT, Play.SELECT);
		m.m_swa[1] = (short)y;
		m.m_swa[2] = (short)x;
		Play.press(m, Play.SELECT);
		for(i = 0; i < turns; i++)	Play.press(m, Play.RIGHT);
		Play.press(m, Play.SELECT);
	}

	/// <summary>Runs s game seconds a second at a time; gives the most each form made the train
	/// stand, the top speed, the most aboard and the headings seen (bits).</summary>
	static int[] run(MainCanvas m, int i, int s)
	{
		int[] r = new int[5];
		int t;

		for(t = 0; t < s; t++) {
			m.nextFrame(1000);
			if(Train.m_SP[i] < 0)	r[Train.m_NF[i]] = System.Math.Max(r[Train.m_NF[i]], -Train.m_SP[i]);
			r[2] = System.Math.Max(r[2], Train.m_SP[i]);
			r[3] = System.Math.Max(r[3], Train.getTakeP(i));
			r[4] |= 1 << Train.getAngle16(i);
		}
		return r;
	}

	[Fact]
	public void BuyAddsToTheListOrSaysNotEnoughMoney()
	{
		MainCanvas m = world();
		long f = m.m_la[1];
		int i;

		buy(m, 0, 2, 5);
		i = Train.toIndex(0);
		Assert.Equal(2, Train.m_Typ[i]);
		Assert.Equal(0x858080, Train.m_Clr[i]);
		Assert.Equal(0, Train.isArrange(i));
		Assert.Equal(f - m.getCostTrain(2), m.m_la[1]);
		Assert.Equal("No.00 Model 2", Play.text(m.m_iWndTrainList, 0));
		m.m_la[1] = 0;
		m.m_la[3] = 0;
		buy(m, 1, 0, 0);
		Assert.Equal(-1, Train.toIndex(1));
		Assert.Equal("Not enough money", Play.text(m.m_iWndMsg, 0));
	}

	[Fact]
	public void PlacedTrainRunsStopsTurnsAndCarriesPassengers()
	{
		MainCanvas m = world();
		int b = Form.searchIndex(100, 97);
		long inc;
		long exp;
		long c;
		int[] r;
		int i;

		for(i = 0; i < 144; i++)	Form.m_DD[b * 144 + i] = 3;
		buy(m, 0, 2, 0);
		place(m, 0, 100, 85, 1);
		i = Train.toIndex(0);
		Assert.Equal(8, Train.getAngle16(i));
		Assert.Equal(0, Train.m_SP[i]);
		Assert.Equal(5472, Train.m_aRX[i * 2]);
		Assert.Equal(5504, Train.m_aRX[i * 2 + 1]);
		inc = m.m_sdwa[0];
		exp = m.m_sdwa[6];
		c = m.m_la[2];
		r = run(m, i, 3600);
		Assert.Equal(60000, r[1 - b]);
		Assert.Equal(180000, r[b]);
		Assert.Equal(Train.getMaxSP_um(i), r[2]);
		Assert.Equal(255, r[3]);
		Assert.Equal(1 << 0 | 1 << 8, r[4]);
		Assert.True(Station.m_PTM[0] > 0 && Station.m_PTM[1] > 0);
		Assert.True(m.m_sdwa[0] - inc > 0);
		// What the fares brought less the train's income is its running cost, charged to the fund.
		Assert.Equal((m.m_sdwa[0] - inc) * 300000 - Train.m_IncomeD[i], (m.m_sdwa[6] - exp) * 300000 + m.m_la[2] - c);
	}

	[Fact]
	public void InfoShowsEachTrainsOwnValues()
	{
		MainCanvas m = world();
		int i;

		buy(m, 0, 0, 0);
		buy(m, 1, 3, 16);
		place(m, 0, 100, 85, 0);
		place(m, 1, 100, 90, 1);
		run(m, 0, 30);
		Play.press(m, Play.SELECT, Play.DOWN, Play.DOWN, Play.SELECT, Play.DOWN, Play.SELECT);
		pick(m, 1);
		Play.press(m, Play.SELECT, Play.DOWN, Play.SELECT);
		i = Train.toIndex(1);
		Assert.Equal(1, m.m_bTrainLock);
		Play.paint(m);
		Assert.Equal("No.1 Model 3", Play.text(m.m_iWndTrainState, 0));
		Assert.Equal(Train.m_SP[i] / 16000 + " km/h", Play.text(m.m_iWndTrainState, 1));
		Assert.NotEqual(Train.m_SP[i], Train.m_SP[Train.toIndex(0)]);
		Assert.Equal(0x908080, Train.m_Clr[i]);
		Assert.Equal(Train.getRCX(i), m.m_swa[6]);
		Play.press(m, Play.SELECT);
		Assert.Equal(-1, m.m_iTrainNo);
	}

	[Fact]
	public void SellRefundsSeventyPercentAndFreesTheNumber()
	{
		MainCanvas m = world();
		long f;
		long a;

		buy(m, 0, 1, 0);
		place(m, 0, 100, 85, 0);
		f = m.m_la[1];
		a = m.m_la[3];
		Play.press(m, Play.SELECT, Play.DOWN, Play.DOWN, Play.SELECT, Play.DOWN, Play.SELECT, Play.SELECT, Play.DOWN, Play.DOWN, Play.SELECT, Play.SELECT);
		Assert.Equal(f + m.getCostTrain(1) * 7 / 10, m.m_la[1]);
		Assert.Equal(a - m.getCostTrain(1) * 8 / 10, m.m_la[3]);
		Assert.Equal(-1, Train.toIndex(0));
		Assert.Equal("No.00 ---", Play.text(m.m_iWndTrainList, 0));
	}

	[Fact]
	public void JunctionFollowsTheBranchTimetableElseTheStraightest()
	{
		MainCanvas m = world();
		int b;
		int i;
		int j;
		int k;

		Play.rail(m, 6432, 5760, 6752, 6400);
		b = Bunki.searchIndex(100, 90);
		buy(m, 0, 0, 0);
		i = Train.toIndex(0);
		for(k = 0; k < 2; k++) {
			for(j = 0; j < 144; j++)	m.setABit(Bunki.m_sbaDia, b * 144 + j, k);
			place(m, 0, 100, 88, 0);
			Train.advance(i, 288000000L * 112);
			// The slot turns to straight with the head past the point: the tail keeps to its path.
			for(j = 0; j < 144; j++)	m.setABit(Bunki.m_sbaDia, b * 144 + j, 0);
			Train.advance(i, 18432000000L * 2);
			Assert.Equal(k == 0 ? 6432 : 6496, Train.m_aRY[i * 2]);
			Assert.Equal(k == 0 ? 6432 : 6482, Train.m_aRY[i * 2 + 1]);
			Assert.Equal(k, Train.getAngle16(i));
		}
	}

	[Fact]
	public void DeadEndTurnsPassingFormsDoNotStopRemovedRailUnplaces()
	{
		MainCanvas m = world();
		int b = Form.searchIndex(100, 97);
		int i;

		for(i = 0; i < 144; i++)	Form.m_DD[b * 144 + i] = 0;
		// Selecting the end twice builds a rail of no length there; the end stays dead.
		Play.rail(m, 6432, 6400, 6432, 6400);
		Assert.Equal(2, Rail.searchRailEnd(6432, 6400).Length);
		buy(m, 0, 0, 0);
		place(m, 0, 100, 95, 0);
		i = Train.toIndex(0);
		Train.m_SP[i] = 500000;
		Assert.Equal(0, Train.advance(i, 18432000000L * 8));
		Assert.Equal(0, Train.m_SP[i]);
		Assert.Equal(8, Train.getAngle16(i));
		Assert.Equal(6368, Train.m_aRX[i * 2]);
		Assert.Equal(6400, Train.m_aRX[i * 2 + 1]);
		// Rail, Remove on the train's cell: it is bought but no longer placed.
		Play.press(m, Play.SELECT, Play.SELECT, Play.DOWN, Play.SELECT);
		m.m_swa[1] = 100;
		m.m_swa[2] = 99;
		Play.press(m, Play.SELECT, Play.SELECT);
		Assert.Equal(-1, Train.m_aRN[i * 2]);
	}

	[Fact]
	public void DwellCountsDownThenBoardsUpTo255()
	{
		MainCanvas m = world();
		int i;

		buy(m, 0, 0, 0);
		place(m, 0, 100, 82, 0);
		i = Train.toIndex(0);
		m.m_la[0] -= m.m_la[0] % 10000;
		Train.m_SP[i] = -2500;
		Train.m_aPaH[i * 16] = 250;
		Station.m_aSS[i * 16] = 1;
		Assert.Equal(2500, Train.researchNextCount(5000));
		Assert.Equal(2500, m.advanceTrain(5000));
		Assert.Equal(0, Train.m_SP[i]);
		Assert.Equal(255, Train.getTakeP(i));
		Assert.Equal(0, Station.m_aSS[i * 16 + 1]);
		// A station on the other side of the rail is found as well.
		Play.station(m, 99, 90);
		place(m, 0, 100, 90, 0);
		Assert.Equal(Station.searchIndex(99, 90), m.searchStopStation(i));
	}
}
