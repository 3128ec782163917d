using System;

/// <summary>Stations: cell (-1 removed), passengers delivered (m_PDH, m_PDO), this month's and last
/// month's passengers, and the boarding station of each passenger group of the trains.</summary>
internal static class Station
{
	public static short[] m_Y;
	public static short[] m_X;
	public static int[] m_PDH;
	public static int[] m_PDO;
	public static int[] m_PTM;
	public static int[] m_PLM;
	public static sbyte[] m_aSS = new sbyte[0];

	public static void resize(int n)
	{
		m_Y = TUJLib.arrayresize(m_Y ?? new short[0], n);
		m_X = TUJLib.arrayresize(m_X ?? new short[0], n);
		m_PDH = TUJLib.arrayresize(m_PDH ?? new int[0], n);
		m_PDO = TUJLib.arrayresize(m_PDO ?? new int[0], n);
		m_PTM = TUJLib.arrayresize(m_PTM ?? new int[0], n);
		m_PLM = TUJLib.arrayresize(m_PLM ?? new int[0], n);
	}

	public static int size()
	{
		return m_Y.Length;
	}

	/// <summary>The new station's index; -1 when one stands there or 127 exist.</summary>
	public static int add(int y, int x)
	{
		int n;

		if(searchIndex(y, x) != -1)	return -1;
		for(n = 0; n < size() && m_Y[n] != -1; n++);
		if(n == 127)	return -1;
		if(n == size())	resize(n + 1);
		m_Y[n] = (short)y;
		m_X[n] = (short)x;
		m_PDH[n] = 0;
		m_PDO[n] = 0;
		m_PTM[n] = 0;
		m_PLM[n] = 0;
		return n;
	}

	/// <summary>The removed station's index, or -1.</summary>
	public static int remove(int y, int x)
	{
		int n = searchIndex(y, x);

		if(n == -1)	return -1;
		m_Y[n] = -1;
		m_X[n] = -1;
		return n;
	}

	public static int searchIndex(int y, int x)
	{
		int i;

		if(y < 0)	return -1;
		for(i = 0; i < size(); i++) {
			if(m_Y[i] == y && m_X[i] == x)	return i;
		}
		return -1;
	}

	/// <summary>A station in the four neighbours of the cell, else -1.</summary>
	public static int searchIndexNeighbor(int y, int x)
	{
		int n = searchIndex(y - 1, x);

		if(n == -1)	n = searchIndex(y + 1, x);
		if(n == -1)	n = searchIndex(y, x - 1);
		if(n == -1)	n = searchIndex(y, x + 1);
		return n;
	}
}
