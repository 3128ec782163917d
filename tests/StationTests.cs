/*
 * Tests station building and removal through menu key presses on a prepared map, and also calls
 * the Station and Form tables directly. world() opens land, lays a rail along row 96, and puts the
 * cursor on (96, 96). Each platform is a Form record found by searchIndex on its rail cell. The
 * tests check its station, rail and rp fields, its 144-slot m_DD timetable, and the money moved
 * between the fund m_la[1] and the assets m_la[3].
 */
using Xunit;

public class StationTests
{
	const int U = Play.UP, D = Play.DOWN, L = Play.LEFT, R = Play.RIGHT, S = Play.SELECT, C = Play.CANCEL;

	/// <summary>Open land around (96, 96) and a rail along row 96 over cells 96..100.</summary>
	static MainCanvas world()
	{
		MainCanvas m = Play.open();

		// Points are 64 units per cell: 6176 is 96*64+32, the middle of row 96, and x runs from
		// 6144 (cell 96) to 6464 (cell 101).
		Play.rail(m, 6176, 6144, 6176, 6464);
		m.m_swa[1] = 96;
		m.m_swa[2] = 96;
		return m;
	}

	[Fact]
	public void BuildTwoStationsRefuseOneRemoveOne()
	{
		MainCanvas m = world();
		long f = m.m_la[1];
		long a = m.m_la[3];
		int v = m.getLandValue(97, 98);

		// Station > Build above the rail cell (96, 98).
		Play.press(m, S, D, S, S, U, R, R);
		Assert.Equal(11, m.m_iCmdNow);
		Play.press(m, S);
		// The price is 20000 plus the land value; with v = 5000 the text is "Cost 25,000".
		Assert.Equal("Cost " + (20000 + v).ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Play.text(m.m_iWndMsg, 0));
		Play.press(m, S);
		Assert.Equal(new[] { 6, 0 }, new[] { m.getMapTyp(97, 98), m.getMapPrm(97, 98) });
		Assert.Equal(f - 20000 - v, m.m_la[1]);
		// Assets rise by 4000 less than the price paid.
		Assert.Equal(a + 16000 + v, m.m_la[3]);
		int p = Form.searchIndex(96, 98);
		// rp is the distance from the rail's start x 6144 to the middle of cell 98 (6304), which
		// is 160, times 288000000; for cell 100, 6432 - 6144 gives 288.
		Assert.Equal(new long[] { 0, 0, 160L * 288000000 }, new long[] { Form.m_station[p], Form.m_rail[p], Form.m_rp[p] });
		Assert.Equal(p, m.getMapPrm(96, 98));

		Play.press(m, D, D, R, R, S, S);
		Assert.Equal(1, m.getMapPrm(95, 100));
		Assert.Equal(new long[] { 1, 0, 288L * 288000000 }, new long[] { Form.m_station[Form.searchIndex(96, 100)], Form.m_rail[Form.searchIndex(96, 100)], Form.m_rp[Form.searchIndex(96, 100)] });

		f = m.m_la[1];
		// A third station here is refused and nothing is charged.
		Play.press(m, U, U, L, L, S, S);
		Assert.Equal("Cannot build here", Play.text(m.m_iWndMsg, 0));
		Assert.Equal(f, m.m_la[1]);

		// Station > Remove.
		Play.press(m, C, S, D, S, D, S, S, S);
		// Removal clears the map cell and drops the platform form, while station 1 keeps its
		// index; the fund loses 1000.
		Assert.Equal(new[] { 0, -1, 1 }, new[] { m.getMapTyp(97, 98), Form.searchIndex(96, 98), Form.m_station[Form.searchIndex(96, 100)] });
		Assert.Equal(f - 1000, m.m_la[1]);
	}

	[Fact]
	public void PlatformForARailBuiltBesideAStandingStation()
	{
		MainCanvas m = world();

		Play.station(m, 90, 90);
		// A station with no rail beside it has no platform until the rail is laid.
		Assert.Equal(-1, Form.searchIndex(89, 90));
		Play.rail(m, 5728, 5696, 5728, 5888);
		Assert.Equal(0, Form.m_station[Form.searchIndex(89, 90)]);
	}

	[Fact]
	public void PlatformTimetablePassFromMidnightTo0550()
	{
		MainCanvas m = world();

		Play.station(m, 97, 98);
		Play.press(m, S, D, S, D, D, S, D, S);
		Assert.Equal(1, m.m_bFormDia);
		Play.paint(m);
		Play.press(m, D, D, S);
		for(int i = 0; i < 35; i++)	Play.press(m, R);
		Play.press(m, U, S);
		Play.paint(m);
		Assert.Equal("05:50", Play.text(m.m_iWndDiaTime, 0));
		Assert.Equal("Waiting H 0 O 0", Play.text(m.m_iWndStationState, 1));
		int f = Form.searchIndex(96, 98);
		// There are 144 ten-minute slots per day; slots 0 to 35 cover 00:00 up to the slot
		// starting 05:50 and hold 0, and the rest hold 1.
		for(int i = 0; i < 144; i++)	Assert.Equal(i < 36 ? 0 : 1, Form.m_DD[f * 144 + i]);

		Play.press(m, D, D, S, L, S);
		Assert.Equal(0, m.m_bFormDia);
		Assert.Equal("No platform here", Play.text(m.m_iWndMsg, 0));
	}

	[Fact]
	public void StationAndFormRules()
	{
		Play.newGame();

		Assert.Equal(0, Station.add(5, 5));
		Assert.Equal(-1, Station.add(5, 5));
		// Indexes 0 to 126 fill 127 entries, so the next add returns -1 until remove frees index
		// 3, which is then reused.
		for(int i = 1; i < 127; i++)	Assert.Equal(i, Station.add(10, i));
		Assert.Equal(-1, Station.add(11, 0));
		Assert.Equal(3, Station.remove(10, 3));
		Assert.Equal(3, Station.add(11, 0));

		int a = Form.add(1, 0, 64, 4, 5);
		Form.m_DD[a * 144] = 0;
		int b = Form.add(2, 0, 64, 5, 4);
		// Adding on an existing cell returns that form's index and overwrites its fields, setting
		// m_DD's first slot to 1.
		Assert.Equal(a, Form.add(3, 1, 99, 4, 5));
		Assert.Equal(new long[] { 3, 1, 99, 1 }, new long[] { Form.m_station[a], Form.m_rail[a], Form.m_rp[a], Form.m_DD[a * 144] });
		// remove takes a station index and drops that station's form, leaving form b.
		Form.remove(3);
		Assert.Equal(new[] { -1, b }, new[] { Form.searchIndex(4, 5), Form.searchIndex(5, 4) });
	}
}
