/*
 * Builds, joins, branches, crosses, cuts and removes rails, through key presses and through direct
 * calls to Rail, Bunki and Form. It then checks the rail ends, the branch points, and where forms
 * and trains end up. Rail coordinates run 64 to a cell, so 6144 is the low edge of cell 96 and
 * 6176 its middle. Every test starts on Play.open's open land.
 */
using Xunit;

public class RailTests
{
	const int U = Play.UP, D = Play.DOWN, L = Play.LEFT, R = Play.RIGHT, S = Play.SELECT, C = Play.CANCEL;

	/// <summary>
	/// Rail i as from-y, from-x, to-y, to-x.
	/// </summary>
	static int[] rail(int i)
	{
		return new int[] { Rail.m_iFY[i], Rail.m_iFX[i], Rail.m_iTY[i], Rail.m_iTX[i] };
	}

	[Fact]
	public void BuildJoinAndBranch()
	{
		MainCanvas m = Play.open();
		long f = m.m_la[1];
		long c;
		int p = 0;

		// Rail > Build, start at the left edge of (96, 96), five cells right.
		Play.press(m, S, S, S, U, S, R, R, R, R, R, S);
		c = m.m_sqwCost;
		Assert.Equal(1, m.m_bYesNo);
		Assert.Equal("Cost " + c.ToString("N0", System.Globalization.CultureInfo.InvariantCulture), Play.text(m.m_iWndMsg, 0));
		Play.press(m, S);
		// The cells 96 to 100 become type 4. The fund pays the shown cost plus their land value,
		// and the assets then equal that land value exactly.
		for(int x = 96; x < 101; x++) {
			Assert.Equal(4, m.getMapTyp(96, x));
			p += m.getLandValue(96, x);
		}
		Assert.Equal(f - c - p, m.m_la[1]);
		Assert.Equal(p, m.m_la[3]);
		// 6144 to 6464 is 5 × 64 along row 96's middle line, 6176.
		Assert.Equal(new[] { 6176, 6144, 6176, 6464 }, rail(0));

		// Building goes on from the end: three cells more join it.
		Play.press(m, R, R, R, S, S);
		// The join is a rail of its own in slot 1, running three cells from the old end 6464 to
		// 6656.
		Assert.Equal(new[] { 6176, 6464, 6176, 6656 }, rail(1));

		// From the middle of the first rail up-right: the first rail is divided there.
		Play.press(m, C, L, L, L, L, L, L, S, U, U, R, R);
		Play.paint(m);
		Play.press(m, S, S);
		Play.paint(m);
		// The split point 6272 is 98 × 64. The near piece keeps slot 0, the far piece takes slot
		// 2, and the branch takes slot 3, rising 64 over 128, about 27 degrees.
		Assert.Equal(new[] { 6176, 6144, 6176, 6272 }, rail(0));
		Assert.Equal(new[] { 6176, 6272, 6176, 6464 }, rail(2));
		Assert.Equal(new[] { 6176, 6272, 6240, 6400 }, rail(3));
		Assert.Equal(6176, Bunki.m_y[0]);
		Assert.Equal(6272, Bunki.m_x[0]);
		Assert.Equal(new[] { 96, 98 }, new int[] { Bunki.m_my[0], Bunki.m_mx[0] });
	}

	[Fact]
	public void CrossAtRightAngles()
	{
		MainCanvas m = Play.open();

		// A diagonal from the corner (96, 96) two cells up-right, then the other diagonal across it.
		Play.press(m, S, S, S, S, U, U, U, U, R, R, R, R, S, S);
		Play.press(m, C, L, L, L, L, S, D, D, D, D, R, R, R, R, S, S);
		// The diagonals meet mid-cell at (6208, 6208), yet neither rail is divided and no branch
		// point is made.
		Assert.Equal(new[] { 6144, 6144, 6272, 6272 }, rail(0));
		Assert.Equal(new[] { 6272, 6144, 6144, 6272 }, rail(1));
		Assert.Equal(2, Rail.size());
		Assert.Equal(-1, Bunki.m_y[0]);
		Assert.Equal(4, m.getMapTyp(97, 96));
	}

	[Fact]
	public void FromACornerAnAxisLeansToTheCursorsSide()
	{
		MainCanvas m = Play.open();

		// From corners nearly along +y, a little to -x and a little to +x, then nearly along +x,
		// a little to -y.
		Play.rail(m, 6144, 6144, 6400, 6120);
		Play.rail(m, 6144, 6400, 6400, 6424);
		Play.rail(m, 6656, 6144, 6632, 6400);
		// Each built end must lie past the starting axis on the cursor's side: x below 6144, x
		// above 6400, y below 6656.
		Assert.True(rail(0)[3] < 6144);
		Assert.True(rail(1)[3] > 6400);
		Assert.True(rail(2)[2] < 6656);
	}

	[Fact]
	public void RemoveAMiddleCell()
	{
		MainCanvas m = Play.open();
		long f;

		Play.press(m, S, S, S, U, S, R, R, R, R, R, S, S, C, C);
		f = m.m_la[1];
		// The cursor is at the end, (96, 101): Rail > Remove on (96, 98).
		Play.press(m, L, L, L, S, S, D, S, S);
		// Removing one cell costs 100 here. Rail 0 then ends at 6272 and rail 1 starts at 6336, so
		// the 64 units of cell 98 are gone.
		Assert.Equal("Cost 100", Play.text(m.m_iWndMsg, 0));
		Play.press(m, S);
		Assert.Equal(f - 100, m.m_la[1]);
		Assert.Equal(0, m.getMapTyp(96, 98));
		Assert.Equal(new[] { 6176, 6144, 6176, 6272 }, rail(0));
		Assert.Equal(new[] { 6176, 6336, 6176, 6464 }, rail(1));
		Assert.Equal(0, Rail.isValid(2));
	}

	[Fact]
	public void BranchTimetableFromSixToNine()
	{
		MainCanvas m = Play.open();
		sbyte[] a;

		Bunki.add(6176, 6272, 27);
		// Cursor to (96, 98), Rail > Branch timetable, select the cell.
		Play.press(m, R, R, S, S, D, D, S, S);
		Assert.Equal(1, m.m_bPointDia);
		for(int i = m.m_iDiaPos; i < 36; i++)	Play.press(m, R);
		Play.press(m, D, D, S);
		for(int i = 0; i < 17; i++)	Play.press(m, R);
		Play.press(m, U, U, S, D, D, D, S);
		Assert.Equal(0, m.m_bPointDia);
		a = m.toASBFromABit(Bunki.m_sbaDia, 0, 18);
		// Slots 36 to 53, 18 of the 144 bits held in 18 bytes, must be set, and every other slot
		// clear.
		for(int i = 0; i < 144; i++)	Assert.Equal(i >= 36 && i <= 53 ? 1 : 0, a[i]);
	}

	[Fact]
	public void NoBranchHere()
	{
		MainCanvas m = Play.open();

		Play.press(m, S, S, D, D, S, S);
		Assert.Equal("No branch here", Play.text(m.m_iWndMsg, 0));
		Assert.Equal(0, m.m_bPointDia);
	}

	[Fact]
	public void JoinsAnEndOnlyWithin30Degrees()
	{
		MainCanvas m = Play.open();

		Rail.add(6144, 6144, 6272, 6272);
		m.m_iFY = 6272;
		m.m_iFX = 6272;
		// From the end of a 45 degree rail: 135 degrees is refused, 27 goes on.
		m.m_swa[3] = 6400;
		m.m_swa[4] = 6144;
		// A zero m_sqwCost means refused. The rail runs at 45 degrees, so 135 turns by 90, while
		// (6336, 6400), 64 up over 128 across, turns by about 18.
		m.putPlan();
		Assert.Equal(0, m.m_sqwCost);
		m.m_swa[4] = 6400;
		m.m_swa[3] = 6336;
		m.putPlan();
		Assert.True(m.m_sqwCost > 0);
		// Where two rails meet, no third starts.
		Rail.add(6272, 6272, 6400, 6400);
		m.putPlan();
		Assert.Equal(0, m.m_sqwCost);
	}

	[Fact]
	public void BranchNeedsOneRailPassingAtMost45Degrees()
	{
		MainCanvas m = Play.open();

		Rail.add(6176, 6144, 6176, 6464);
		// At x 6272 on the horizontal rail, 27 and 315 pass. 0 runs along the rail and 90 turns
		// too far, and the rail's end at 6144 and a point off the rail fail.
		Assert.Equal(1, Bunki.isSet(6176, 6272, 27, 6208, 6336));
		Assert.Equal(1, Bunki.isSet(6176, 6272, 315, 6112, 6336));
		Assert.Equal(0, Bunki.isSet(6176, 6272, 0, 6176, 6336));
		Assert.Equal(0, Bunki.isSet(6176, 6272, 90, 6240, 6272));
		Assert.Equal(0, Bunki.isSet(6176, 6144, 27, 6208, 6208));
		Assert.Equal(0, Bunki.isSet(6240, 6272, 27, 6272, 6336));
		// This rail crosses row 6176 at x 6272, so two rails pass that point and it is refused,
		// while x 6400 still has one.
		Rail.add(6144, 6208, 6208, 6336);
		Assert.Equal(0, Bunki.isSet(6176, 6272, 27, 6208, 6336));
		Assert.Equal(1, Bunki.isSet(6176, 6400, 27, 6208, 6464));
		// An existing branch blocks its own point, and after init a branch at 6400 also blocks
		// 6336, one cell away.
		Bunki.add(6176, 6400, 27);
		Assert.Equal(0, Bunki.isSet(6176, 6400, 27, 6208, 6464));
		Bunki.init(1);
		Bunki.add(6176, 6400, 27);
		Assert.Equal(0, Bunki.isSet(6176, 6336, 27, 6208, 6400));
	}

	[Fact]
	public void DivisionMovesFormsAndTrainsOnTheFarPiece()
	{
		MainCanvas m = Play.open();

		Rail.add(6176, 6144, 6176, 6464);
		Form.add(0, 0, m.getUfR(32), 96, 96);
		Form.add(0, 0, m.getUfR(224), 96, 99);
		// Train 0 has both ends on rail 0, at 200 and 100. Train 1's head rail −1 marks it bought
		// but not placed, and its tail sits at 300.
		Train.resize(2);
		Train.m_aRN[0] = Train.m_aRN[1] = 0;
		Train.m_aRP[0] = m.getUfR(200);
		Train.m_aRP[1] = m.getUfR(100);
		Train.m_aRN[2] = -1;
		Train.m_aRN[3] = 0;
		Train.m_aRP[3] = m.getUfR(300);
		// Dividing at the rail's own start changes nothing. At 6272, 128 from the start, later
		// positions move to the far piece less 128: the form goes from 224 to 96 and train 0's
		// head from 200 to 72. Train 1 stays as it was, tail at 300.
		Rail.division(6176, 6144);
		Rail.division(6176, 6272);
		Assert.Equal(2, Rail.size());
		Assert.Equal(new[] { 6176, 6144, 6176, 6272 }, rail(0));
		Assert.Equal(new[] { 6176, 6272, 6176, 6464 }, rail(1));
		Assert.Equal(new short[] { 0, 1 }, Form.m_rail);
		Assert.Equal(new[] { m.getUfR(32), m.getUfR(96) }, Form.m_rp);
		Assert.Equal(new short[] { 1, 0, -1, 0 }, Train.m_aRN);
		Assert.Equal(new[] { m.getUfR(72), m.getUfR(100), 0, m.getUfR(300) }, Train.m_aRP);
	}

	[Fact]
	public void RemoveCutsEachRailInTheCell()
	{
		MainCanvas m = Play.open();

		Rail.add(6176, 6144, 6176, 6464);
		Rail.add(6144, 6144, 6336, 6336);
		Form.add(0, 0, m.getUfR(32), 96, 96);
		Bunki.add(6176, 6272, 27);
		Bunki.add(6272, 6272, 0);
		// The first cell of each: the far pieces take new (or freed) slots.
		Assert.Equal(new[] { 0, 1 }, Rail.remove(96, 96));
		Assert.Equal(new[] { 6208, 6208, 6336, 6336 }, rail(0));
		Assert.Equal(0, Rail.isValid(1));
		Assert.Equal(new[] { 6176, 6208, 6176, 6464 }, rail(2));
		Assert.Equal(-1, Form.m_station[0]);
		// (96, 100) trims the horizontal back to 6400. (97, 97) takes the diagonal's next cell,
		// and its rest, 6272 to 6336, lands in slot 1.
		Assert.Equal(new[] { 1 }, Rail.remove(96, 100));
		Assert.Equal(new[] { 6176, 6208, 6176, 6400 }, rail(2));
		Assert.Equal(new[] { 0 }, Rail.remove(97, 97));
		Assert.Equal(new[] { 6272, 6272, 6336, 6336 }, rail(1));
		Assert.Equal(3, Rail.size());
		Assert.Equal(new int[0], Rail.remove(90, 90));
		// The branch at x 6272, the upper x edge of cell (96, 97), is dropped, and the one at
		// (6272, 6272) stays.
		Bunki.removeM(96, 97);
		Assert.Equal(new short[] { -1, 6272 }, new[] { Bunki.m_y[0], Bunki.m_y[1] });
	}
}
