/*
 * Plays games through Play, which drives a MainCanvas on a 480x640 screen with key frames and
 * paints. The tests then check the state fields, window texts and counters of the canvas. Each
 * test starts its own canvas, but the Train and Rail tables are static and shared, and Play's
 * assembly attribute runs the tests one at a time.
 */
using Xunit;

public class GameTests
{
	const int KEY1 = 0x002;
	const int KEY3 = 0x008;

	[Fact]
	public void NewGameStartsOnANewMap()
	{
		MainCanvas m = Play.newGame();
		sbyte[] a = (sbyte[])m.m_sbaMapTyp.Clone();

		Assert.Equal(11, m.m_iState);
		// 7,776,000,000 ms is 90 days of 86,400,000 ms, the day length the clock test advances by.
		Assert.Equal(7776000000L, m.m_la[0]);
		Assert.Equal("1970/04/01", Play.text(m.m_iWndDate, 0));
		Assert.StartsWith("00:00", Play.text(m.m_iWndTime, 0));
		Assert.Equal("Fund 1,000,000", Play.text(m.m_iWndFund, 0));
		Assert.Contains((sbyte)3, a);
		Assert.Contains((sbyte)7, a);
		m = Play.newGame();
		Assert.NotEqual(a, m.m_sbaMapTyp);
	}

	[Fact]
	public void ClockRunsAGameMinuteASecondAndRollsTheCounters()
	{
		MainCanvas m = Play.newGame();
		long t = m.m_la[0];

		// Backdating m_dwCount by 1000 ms makes the frames see one real second gone, so seven runs
		// must add 60,000 to 61,000 game ms.
		m.m_dwCount = Module1.timeGetTime() - 1000;
		for(int i = 0; i < 7; i++)	m.run();
		Assert.InRange(m.m_la[0] - t, 60000, 61000);

		// The +7 must land in indices 0 to 2, and the −5 must land as 5 in indices 6 to 8.
		m.addFund(-5);
		m.addFund(7);
		Assert.Equal(new[] { 7, 7, 7, 5, 5, 5 }, new[] { m.m_sdwa[0], m.m_sdwa[1], m.m_sdwa[2], m.m_sdwa[6], m.m_sdwa[7], m.m_sdwa[8] });
		// One day clears the first counter of each three; thirty days more clear the second, and
		// the third keeps 7 and 5.
		Play.advance(m, 86400000);
		Assert.Equal("1970/04/02", Play.text(m.m_iWndDate, 0));
		Assert.Equal(new[] { 0, 7, 7, 0, 5, 5 }, new[] { m.m_sdwa[0], m.m_sdwa[1], m.m_sdwa[2], m.m_sdwa[6], m.m_sdwa[7], m.m_sdwa[8] });
		for(int i = 0; i < 30; i++)	Play.advance(m, 86400000);
		Assert.Equal("1970/05/02", Play.text(m.m_iWndDate, 0));
		Assert.Equal(new[] { 0, 0, 7, 0, 0, 5 }, new[] { m.m_sdwa[0], m.m_sdwa[1], m.m_sdwa[2], m.m_sdwa[6], m.m_sdwa[7], m.m_sdwa[8] });
	}

	[Fact]
	public void TownNearAStationWithDeliveredPassengersGrows()
	{
		MainCanvas m = Play.open();
		int y, x, grown = 0;

		// The station at the cursor cell gets 100,000 in m_PDH before each of four days, and some
		// cell within 16 of it must then reach map type 7 or more.
		int st = Station.add(96, 96);
		m.setMapTyp(96, 96, 6, st);
		for(int d = 0; d < 4; d++) {
			Station.m_PDH[st] = 100000;
			Play.advance(m, 86400000);
		}
		for(y = 80; y < 113; y++)	for(x = 80; x < 113; x++)	if(m.getMapTyp(y, x) >= 7)	grown++;
		Assert.True(grown > 0);
	}

	[Fact]
	public void CursorAndViewMoveByKeysAndMouseAndStopAtTheEdge()
	{
		MainCanvas m = Play.newGame();

		// UP raises the row and RIGHT the column, starting from (96, 96).
		Play.press(m, Play.UP, Play.RIGHT, Play.RIGHT);
		Assert.Equal(new short[] { 97, 98 }, new[] { m.m_swa[1], m.m_swa[2] });
		// 110 LEFT presses overshoot by 12, so the column stops at 0 and the view x falls below 96
		// × 64.
		for(int i = 0; i < 110; i++)	Play.press(m, Play.LEFT);
		Assert.Equal(0, m.m_swa[2]);
		Assert.True(m.m_swa[6] < 96 * 64);

		m.m_iMouseY = 320 - m.m_iBlockSize;
		m.m_iMouseX = 240;
		m.m_bMouseMove = 1;
		m.run();
		Assert.Equal(m.getMYfromSY(319 + m.m_iBlockSize), m.m_swa[1]);
		Assert.Equal(m.m_swa[6] / 64, m.m_swa[2]);

		// A left drag on the map, one cell size down the screen from 300, must add 64, one cell,
		// to the view's m_swa[5].
		short v = m.m_swa[5];
		m.m_iMouseL = 2;
		m.m_bCursorMap = 1;
		m.m_iMouseLY = 300;
		m.m_iMouseLRCY = v;
		m.m_iMouseY = 300 + m.m_iBlockSize;
		m.run();
		Assert.Equal(v + 64, m.m_swa[5]);
	}

	[Fact]
	public void ZoomChangesTheCellSize()
	{
		MainCanvas m = Play.newGame();
		int b = m.m_iBlockSize;

		// After one KEY1 and two KEY3, a wheel step of 1 must bring back the starting size.
		Play.press(m, KEY1);
		Assert.True(m.m_iBlockSize > b);
		Play.press(m, KEY3, KEY3);
		Assert.True(m.m_iBlockSize < b);
		m.m_iMouseWheel = 1;
		m.run();
		Assert.Equal(b, m.m_iBlockSize);
		for(int i = 0; i < 6; i++)	Play.press(m, KEY3);
		Assert.Equal(7, m.m_swa[0]);
	}

	[Fact]
	public void MenusOpenAndCloseAndPauseTheClock()
	{
		MainCanvas m = Play.newGame();

		// With Cmd open, a backdated real second must leave the clock m_la[0] unchanged.
		Play.press(m, Play.SELECT);
		Assert.Equal(1, m.m_bCmd);
		long t = m.m_la[0];
		m.m_dwCount = Module1.timeGetTime() - 1000;
		m.run();
		Assert.Equal(t, m.m_la[0]);
		Play.press(m, Play.DOWN, Play.SELECT);
		Assert.Equal(1, m.m_bCStation);
		Play.paint(m);
		Play.press(m, Play.CANCEL);
		Assert.Equal(0, m.m_bCStation);
		Play.press(m, Play.DOWN, Play.SELECT, Play.DOWN, Play.SELECT);
		Assert.Equal(new[] { 0, 22, 1, 1 }, new[] { m.m_bCmd, m.m_iCmdNow, m.m_bTrain, m.m_bCTrain });
		Play.press(m, Play.CANCEL);
		Assert.Equal(new[] { 0, 0, 0 }, new[] { m.m_iCmdNow, m.m_bTrain, m.m_bCTrain });
	}

	[Fact]
	public void FunctionMenu()
	{
		MainCanvas m = Play.newGame();

		// Function row 0 shows the balance: row 3 gives the day's 123, and row 6 gives the fund
		// 1,000,000 − 123 = 999,877.
		m.addFund(-123);
		Play.function(m, 0);
		Assert.Equal(1, m.m_bCFCBalance);
		Assert.Equal("Expenses: day 123", Play.text(m.m_iWndCFCBalance, 3));
		Assert.Equal("Fund 999,877", Play.text(m.m_iWndCFCBalance, 6));
		Play.press(m, Play.LEFT);
		Assert.Equal(0, m.m_bCFCBalance);
		Play.press(m, Play.CANCEL, Play.CANCEL);
		Play.function(m, 1, Play.DOWN, Play.SELECT);
		Assert.Equal(new[] { 1, 20 }, new[] { (int)m.m_sba[10], m.getRRate() });
		Assert.Equal(0, m.m_bCmd);
		Play.function(m, 2, Play.DOWN, Play.DOWN, Play.SELECT);
		Assert.Equal(m.m_fontT, m.getDJFont());
		Play.function(m, 3);
		Assert.Equal(0, m.m_sba[5]);
		Assert.Equal("Auto save off", Play.text(m.m_iWndMsg, 0));
		// Row 6 puts the canvas in state 2, from which SaveTests loads with SELECT, DOWN, SELECT.
		Play.function(m, 6);
		Assert.Equal(2, m.m_iState);
	}
}
