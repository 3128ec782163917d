using System;

/// <summary>Trains on the game screen: running them, boarding, and their windows.</summary>
internal partial class MainCanvas
{
	/// <summary>Runs the trains for ms; a train that has just stopped at a platform lets its
	/// passengers off, and whole fund units of the running costs are charged.</summary>
	public int advanceTrain(int ms)
	{
		int[] r;
		int i;
		int st;

		Train.m_iDia = getDiaTime();
		r = advanceTrain_nextCount(ms);
		for(i = 1; i < r.Length; i++) {
			if(Train.m_SP[r[i]] >= 0)	continue;
			st = searchStopStation(r[i]);
			if(st != -1)	trainGetOff(r[i], st);
		}
		if(m_la[2] >= 300000) {
			addFund(-(m_la[2] / 300000));
			m_la[2] %= 300000;
		}
		return r[0];
	}

	/// <summary>Boarding at a town cell, in sixteenths: the mirror of trainGetOff_main_main with
	/// Prm in place of Pr2; family t gives the full amount, the other family a sixteenth.</summary>
	public int takeTrain_main(int y, int x, int l, int t)
	{
		int b = getMapTyp(y, x);
		int pp;
		int d;
		int a;

		if(b >= 7 && b <= 18)		{ pp = 0;	d = b - 7;	}
		else if(b >= 19 && b <= 30)	{ pp = 1;	d = b - 19;	}
		else						return 0;

		a = (100 - getMapPrm(y, x)) * pow_2(d);
		a = (a * (16 - l)) / (RND_get(32) + 128);
		if(pp == t)	a *= 16;
		if(a <= 0)	return 0;
		addMapPrm(y, x, (a * 8) / 16 / pow_2(d) + 1);
		return a;
	}

	public void putTrainList()
	{
		int r;
		int i;

		for(r = 0; TUWnd.getText(m_iWndTrainList, r) != -1; r++) {
			i = Train.toIndex(m_iTrainS + r);
			TUWnd.setString(m_iWndTrainList, r, new J_String("No." + (m_iTrainS + r).ToString("00") + " " + (i == -1 ? "---" : "Model " + Train.m_Typ[i])));
		}
	}

	public void putTrainState()
	{
		int i = Train.toIndex(m_iTrainNo);

		if(i == -1)	return;
		TUWnd.setString(m_iWndTrainState, 0, new J_String("No." + m_iTrainNo + " Model " + Train.m_Typ[i]));
		TUWnd.setString(m_iWndTrainState, 1, new J_String(Train.isArrange(i) == 0 ? "Not placed" : Train.m_SP[i] < 0 ? "Stopped" : Train.m_SP[i] / 16000 + " km/h"));
		TUWnd.setString(m_iWndTrainState, 2, new J_String("Passengers " + Train.getTakeP(i)));
		TUWnd.setString(m_iWndTrainStateB, 0, new J_String("Income: day " + toNumber(Train.m_IncomeD[i] / 300000)));
		TUWnd.setString(m_iWndTrainStateB, 1, new J_String("Income: month " + toNumber(Train.m_IncomeM[i] / 300000)));
		TUWnd.setString(m_iWndTrainStateB, 2, new J_String("Income: year " + toNumber(Train.m_IncomeY[i] / 300000)));
	}

	/// <summary>Row 0 the model with its speed and price, row 1 the colour with the field being
	/// changed in brackets.</summary>
	public void putBuyTrain()
	{
		int c = BuyTrainClr[m_iBuyTrain];
		string s = "Colour";
		int i;

		TUWnd.setString(m_iWndBuyTrain, 0, new J_String("Model " + m_iBuyTrain + " " + (60 + 10 * m_iBuyTrain) + " km/h " + toNumber(getCostTrain(m_iBuyTrain))));
		for(i = 1; i <= 3; i++)	s += (m_iBuyTrainClr == i ? " [" : " ") + "RGB"[i - 1] + " " + getByteFromInt(c, 3 - i) + (m_iBuyTrainClr == i ? "]" : "");
		TUWnd.setString(m_iWndBuyTrain, 1, new J_String(s));
	}

	/// <summary>Places train i on the rail through the cursor cell that runs along m_iArrow.</summary>
	public void placeTrain(int i)
	{
		int[] a = Rail.searchMP(m_swa[1], m_swa[2]);
		int j;

		for(j = 0; j < a.Length; j++) {
			if(TUJLib.getAngle16from360(Rail.getAngle360(a[j])) % 8 != m_iArrow % 8)	continue;
			Train.arrange(i, a[j], getUfR(Rail.getPos(a[j], getRYfromMYC(m_swa[1]), getRXfromMXC(m_swa[2]))), m_iArrow);
			return;
		}
	}
}
