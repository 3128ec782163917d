using System;

/// <summary>Trains: two ends a train (e = 2i head, 2i+1 tail), the passenger groups (16 a train),
/// speed (negative: ms left standing), model, colour and income.</summary>
internal static class Train
{
	public static int m_iDia;
	public static short[] m_n = new short[0];
	public static short[] m_aRN = new short[0];
	public static long[] m_aRP = new long[0];
	public static short[] m_NF = new short[0];
	public static long[] m_NP = new long[0];
	public static short[] m_aPaH = new short[0];
	public static short[] m_aPaO = new short[0];
	public static int[] m_SP = new int[0];
	public static sbyte[] m_Typ = new sbyte[0];
	public static int[] m_Clr = new int[0];
	public static long[] m_IncomeD = new long[0];
	public static long[] m_IncomeM = new long[0];
	public static long[] m_IncomeY = new long[0];
	public static int[] m_aMY = new int[0];
	public static int[] m_aMX = new int[0];
	public static int[] m_aRY = new int[0];
	public static int[] m_aRX = new int[0];

	/// <summary>Sets the number of slots; new slots are free.</summary>
	public static void resize(int n)
	{
		int i;
		int o = size();

		m_n = TUJLib.arrayresize(m_n, n);
		m_aRN = TUJLib.arrayresize(m_aRN, n * 2);
		m_aRP = TUJLib.arrayresize(m_aRP, n * 2);
		m_NF = TUJLib.arrayresize(m_NF, n);
		m_NP = TUJLib.arrayresize(m_NP, n);
		m_aPaH = TUJLib.arrayresize(m_aPaH, n * 16);
		m_aPaO = TUJLib.arrayresize(m_aPaO, n * 16);
		m_SP = TUJLib.arrayresize(m_SP, n);
		m_Typ = TUJLib.arrayresize(m_Typ, n);
		m_Clr = TUJLib.arrayresize(m_Clr, n);
		m_IncomeD = TUJLib.arrayresize(m_IncomeD, n);
		m_IncomeM = TUJLib.arrayresize(m_IncomeM, n);
		m_IncomeY = TUJLib.arrayresize(m_IncomeY, n);
		m_aMY = TUJLib.arrayresize(m_aMY, n * 2);
		m_aMX = TUJLib.arrayresize(m_aMX, n * 2);
		m_aRY = TUJLib.arrayresize(m_aRY, n * 2);
		m_aRX = TUJLib.arrayresize(m_aRX, n * 2);
		Station.m_aSS = TUJLib.arrayresize(Station.m_aSS, n * 16);
		for(i = o; i < n; i++) {
			m_aRN[i * 2] = -2;
			m_NF[i] = -1;
		}
	}

	public static int size()
	{
		return m_SP.Length;
	}

	public static int isArrange(int i)
	{
		return m_aRN[i * 2] >= 0 ? 1 : 0;
	}

	/// <summary>The slot of the bought train numbered no, or -1.</summary>
	public static int toIndex(int no)
	{
		int i;

		for(i = 0; i < size(); i++) {
			if(m_aRN[i * 2] != -2 && m_n[i] == no)	return i;
		}
		return -1;
	}

	public static void arrange(int i, int rail, long rp, int d16)
	{
		throw new NotImplementedException();
	}

	public static int advance(int i, long dist)
	{
		throw new NotImplementedException();
	}

	/// <summary>n, or less so that no standing train's countdown passes 0.</summary>
	public static int researchNextCount(int n)
	{
		int i;

		for(i = 0; i < size(); i++) {
			if(isArrange(i) != 0 && m_SP[i] < 0 && -m_SP[i] < n)	n = -m_SP[i];
		}
		return n;
	}

	public static int getTakeP(int n)
	{
		throw new NotImplementedException();
	}

	public static int searchTakeIndex(int n)
	{
		throw new NotImplementedException();
	}

	public static void renewRYX(int i)
	{
		throw new NotImplementedException();
	}

	public static int getRCY(int i)
	{
		throw new NotImplementedException();
	}

	public static int getRCX(int i)
	{
		throw new NotImplementedException();
	}

	public static int getMY(int i, int e)
	{
		throw new NotImplementedException();
	}

	public static int getMX(int i, int e)
	{
		throw new NotImplementedException();
	}

	public static int getVector(int i)
	{
		throw new NotImplementedException();
	}

	public static int getAngle16(int i)
	{
		throw new NotImplementedException();
	}

	public static void setNonPlacement_Rail(int[] a)
	{
		throw new NotImplementedException();
	}

	public static int getMaxSP_km(int i)
	{
		return 60 + 10 * m_Typ[i];
	}

	public static int getMaxSP_um(int i)
	{
		return getMaxSP_km(i) * 16000;
	}

	public static int getAcceleration(int i)
	{
		return 16 + m_Typ[i];
	}
}
