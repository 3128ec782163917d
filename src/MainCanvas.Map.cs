/*
 * Draws the 2D map and keeps the status windows current. putMap fills the visible cells and then
 * paints rails, stations, branch points and placed trains over them, or hands off to putMap3D when
 * m_sba[6] is set; the cursor drawers also draw nothing in 3D. putDT writes the clock windows and
 * compares the date with the one setBeforeDate stored, zeroing the day, month and year counters
 * that putBalance later reads.
 */
using System;

/// <summary>The game screen: the 2D map, the cursors, the clock and fund windows, the function
/// keys and the timetable data.</summary>
internal partial class MainCanvas
{
	/// <summary>The colour of a tile: owned, vacant, open land, water, rail, road, station, and
	/// the two town families darker by level.</summary>
	public int getTileColor(int t)
	{
		switch(t) {
			case -1:	return 0x000000;
			case 0:		return 0x906840;
			case 1:		return 0xB0B070;
			case 2:		return 0x50A050;
			case 3:		return 0x3050C0;
			case 4:		return 0x707070;
			case 5:		return 0xB8B8B8;
			case 6:		return 0xE04040;
		}
		// Town tiles darken by 12 per level: 7 is 0xF0D060 and 18 is 0x6C4C60, while the other
		// family starts at 0xD080E0 for 19.
		if(t <= 18)	return (0xF0 - (t - 7) * 12) << 16 | (0xD0 - (t - 7) * 12) << 8 | 0x60;
		return (0xD0 - (t - 19) * 12) << 16 | 0x80 << 8 | (0xE0 - (t - 19) * 12);
	}

	public void putMap(Graphics g)
	{
		int b = m_iBlockSize;
		int y;
		int x;
		int i;
		// One extra cell on each side catches cells that are only partly on screen; the loops
		// below clamp to the 192 by 192 map.
		int yl = getMYfromSY(0) - 1;
		int yh = getMYfromSY(getHeight()) + 1;
		int xl = getMXfromSX(0) - 1;
		int xh = getMXfromSX(getWidth()) + 1;

		if(m_sba[6] != 0) {
			putMap3D();
			return;
		}
		m_tug.setColor(0);
		g.fillRect(0, 0, getWidth(), getHeight());
		for(y = System.Math.Max(yl, 0); y <= System.Math.Min(yh, 191); y++) {
			for(x = System.Math.Max(xl, 0); x <= System.Math.Min(xh, 191); x++) {
				m_tug.setColor(getTileColor(getMapTyp(y, x)));
				// The cell's rectangle ends at getPYfromMY, so it starts one block above.
				g.fillRect(getSXfromMX(x), getPYfromMY(y) - b, b, b);
			}
		}
		// Rails, stations, branch points and trains follow in that order, each layer painted over
		// the one before.
		for(i = 0; i < Rail.size(); i++) {
			if(Rail.isValid(i) != 0)	putRail2D(Rail.m_iFY[i], Rail.m_iFX[i], Rail.m_iTY[i], Rail.m_iTX[i], 0xFFFFFF);
		}
		m_tug.setColor(0xFFFFFF);
		for(i = 0; i < Station.size(); i++) {
			if(Station.m_Y[i] != -1)	g.drawRect(getSXfromMX(Station.m_X[i]), getPYfromMY(Station.m_Y[i]) - b, b - 1, b - 1);
		}
		m_tug.setColor(0xFFFF00);
		for(i = 0; i < Bunki.m_y.Length; i++) {
			if(Bunki.m_y[i] != -1)	g.fillRect(getSXfromRX(Bunki.m_x[i]) - 2, getPYfromRY(Bunki.m_y[i]) - 2, 5, 5);
		}
		for(i = 0; i < Train.size(); i++) {
			if(Train.isArrange(i) == 0)	continue;
			m_tug.setColor(Train.m_Clr[i]);
			// A placed train is a line between its two stored points, from 2i+1 to 2i, at least 3
			// pixels wide.
			m_tug.drawLineD(getSXfromRX(Train.m_aRX[i*2+1]), getPYfromRY(Train.m_aRY[i*2+1]), getSXfromRX(Train.m_aRX[i*2]), getPYfromRY(Train.m_aRY[i*2]), System.Math.Max(3, b / 2));
		}
	}

	/// <summary>The cell frame; while a land region is chosen, its outline and price.</summary>
	public void putCursorM(Graphics g)
	{
		// The region is drawn before the 3D check, so it shows in both views; -1 is passed for
		// buying (command 31), -2 for selling.
		if(m_iFT == 1 && m_iFY != -1)	selectRegion(m_iFY, m_iFX, m_swa[1], m_swa[2], m_iCmdNow == 31 ? -1 : -2);
		if(m_sba[6] != 0)	return;
		m_tug.setColor(0xFFFFFF);
		g.drawRect(getSXfromMX_AX(), getPYfromMY_AY() - m_iBlockSize, m_iBlockSize, m_iBlockSize);
		g.drawRect(getSXfromMX_AX() + 1, getPYfromMY_AY() - m_iBlockSize + 1, m_iBlockSize - 2, m_iBlockSize - 2);
	}

	/// <summary>A mark at the rail point.</summary>
	public void putCursorR(Graphics g)
	{
		if(m_sba[6] != 0)	return;
		m_tug.setColor(0xFFFF00);
		g.fillRect(getSXfromRX(m_swa[4]) - 3, getPYfromRY(m_swa[3]) - 3, 7, 7);
	}

	public void setBeforeDate()
	{
		Calendar c = Calendar.getInstance();

		c.setTimeInMillis(m_la[0]);
		m_iBeforeDay = c.get(3);
		m_iBeforeMonth = c.get(1);
		m_iBeforeYear = c.get(0);
		m_iBeforeHour = c.get(4);
	}

	/// <summary>Date and time windows; a new day, month or year zeroes its counters.</summary>
	public void putDT()
	{
		Calendar c = Calendar.getInstance();
		J_String s = null;
		int i;

		c.setTimeInMillis(m_la[0]);
		TUWnd.setString(m_iWndDate, 0, new J_String(c.get(0) + "/" + c.get(1).ToString("00") + "/" + c.get(3).ToString("00")));
		getTimeString(ref s, m_la[0]);
		TUWnd.setString(m_iWndTime, 0, s);
		// Counters pair up as putBalance reads them: 0 and 6 hold the day's income and expenses, 1
		// and 7 the month's, 2 and 8 the year's. A change of month or year also counts as a new
		// day.
		if(c.get(3) != m_iBeforeDay || c.get(1) != m_iBeforeMonth || c.get(0) != m_iBeforeYear) {
			m_sdwa[0] = 0;
			m_sdwa[6] = 0;
			for(i = 0; i < Train.size(); i++)	Train.m_IncomeD[i] = 0;
		}
		if(c.get(1) != m_iBeforeMonth || c.get(0) != m_iBeforeYear) {
			m_sdwa[1] = 0;
			m_sdwa[7] = 0;
			for(i = 0; i < Train.size(); i++)	Train.m_IncomeM[i] = 0;
			for(i = 0; i < Station.size(); i++) {
				// m_PTM is moved into m_PLM before it is zeroed, so the month that just ended
				// stays readable.
				Station.m_PLM[i] = Station.m_PTM[i];
				Station.m_PTM[i] = 0;
			}
		}
		if(c.get(0) != m_iBeforeYear) {
			m_sdwa[2] = 0;
			m_sdwa[8] = 0;
			for(i = 0; i < Train.size(); i++)	Train.m_IncomeY[i] = 0;
		}
		// Storing the date after the checks makes the next call compare against this one.
		setBeforeDate();
		setFund();
	}

	/// <summary>The number with thousands separators.</summary>
	public string toNumber(long v)
	{
		// The invariant culture keeps commas as separators on any system: 1234567 gives 1,234,567.
		return v.ToString("N0", System.Globalization.CultureInfo.InvariantCulture);
	}

	public void setFund()
	{
		TUWnd.setString(m_iWndFund, 0, new J_String("Fund " + toNumber(m_la[1])));
	}

	public void putBalance()
	{
		string[] a = { "Income: day ", "Income: month ", "Income: year ", "Expenses: day ", "Expenses: month ", "Expenses: year " };
		int i;

		// Row i reads counter i/3*6 + i%3, so rows 0 to 2 take counters 0 to 2 and rows 3 to 5
		// take 6 to 8.
		for(i = 0; i < 6; i++)	TUWnd.setString(m_iWndCFCBalance, i, new J_String(a[i] + toNumber(m_sdwa[i / 3 * 6 + i % 3])));
		TUWnd.setString(m_iWndCFCBalance, 6, new J_String("Fund " + toNumber(m_la[1])));
		TUWnd.setString(m_iWndCFCBalance, 7, new J_String("Assets " + toNumber(m_la[3])));
	}

	public void createTimeString(ref J_String a, int h, int m)
	{
		a = new J_String(h.ToString("00") + ":" + m.ToString("00"));
	}

	public void createTimeString(ref J_String a, int h, int m, int s)
	{
		createTimeString(ref a, h, m);
		a = new J_String(a + ":" + s.ToString("00"));
	}

	public void createTimeString(ref J_String a, int h, int m, int s, int ms)
	{
		createTimeString(ref a, h, m, s);
		a = new J_String(a + "." + ms.ToString("000"));
	}

	/// <summary>One * a byte up to the 0.</summary>
	public void toAsterString(ref J_String f, sbyte[] s)
	{
		f = new J_String(new string('*', m_strlen(s)));
	}

	/// <summary>The map's keys beside the cursor: * 2D/3D, 1 and 3 (and the wheel) zoom, Tab the
	/// train list.</summary>
	public void checkFunctionKey()
	{
		if(m_sbaKey[6] == 1)	change3D();
		if(m_sbaKey[10] == 1)	m_iMouseWheel++;
		if(m_sbaKey[12] == 1)	m_iMouseWheel--;
		// Each positive wheel step calls renewBlockSize(-1). Each negative step calls
		// renewBlockSize(1) only while m_swa[0] is under 7, but the step is used up either way.
		while(m_iMouseWheel > 0) {
			m_iMouseWheel--;
			renewBlockSize(-1);
			repaint();
		}
		while(m_iMouseWheel < 0) {
			m_iMouseWheel++;
			if(m_swa[0] < 7)	renewBlockSize(1);
			repaint();
		}
		if(m_sbaKey[8] == 1) {
			if(m_bTrain != 0)	closeTrainList();
			else				openTrainList();
			repaint();
		}
	}

	/// <summary>The 144 slots in two rows of 72 where putDiaGraduation draws them: filled where
	/// a[o+i] != 0, the range from m_iDiaPF and the cursor slot marked.</summary>
	public void putDiaData(sbyte[] a, int o)
	{
		int x = TUWnd.m_iaX[m_iWndDiaM] + m_iDiaSizeX * 3;
		int y = TUWnd.m_iaY[m_iWndDiaM] + getFontSize() + m_iDiaSizeY + m_iDiaSizeY / 2;
		int p = m_iDiaPos % 144;
		int i;
		J_String s = null;

		m_tug.setColor(0x00C000);
		for(i = 0; i < 144; i++) {
			if(a[o + i] != 0)	putDiaData_plan(y, x, i, i);
		}
		if(m_iDiaPF != -1) {
			m_tug.setColor(0xC0C000);
			// A range that passes slot 143 is drawn in two parts: from 140 with the cursor at 3,
			// slots 140 to 143 and then 0 to 3.
			if(p < m_iDiaPF) {
				putDiaData_plan(y, x, m_iDiaPF, 143);
				putDiaData_plan(y, x, 0, p);
			}
			else	putDiaData_plan(y, x, m_iDiaPF, p);
		}
		m_tug.setColor(0xFF0000);
		putDiaData_plan(y, x, p, p);
		// There are six slots an hour, ten minutes each, so slot 75 reads 12:30.
		createTimeString(ref s, p / 6, p % 6 * 10);
		TUWnd.setString(m_iWndDiaTime, 0, s);
		TUWnd2.put(m_iWndDiaTime);
	}
}
