using System;

/// <summary>Branches: the junction point (rail units, -1 free), the cell the diverging rail enters
/// first, and 18 bytes of timetable a branch (bit k is slot k: 1 sends trains onto the branch).</summary>
internal static class Bunki
{
	public static short[] m_y;
	public static short[] m_x;
	public static short[] m_my;
	public static short[] m_mx;
	public static sbyte[] m_sbaDia;

	public static void init(int n)
	{
		int i;

		m_y = new short[n];
		m_x = new short[n];
		m_my = new short[n];
		m_mx = new short[n];
		m_sbaDia = new sbyte[n * 18];
		for(i = 0; i < n; i++)	m_y[i] = -1;
	}

	public static int addIndex()
	{
		throw new NotImplementedException();
	}

	public static int add(int ry, int rx, int d)
	{
		throw new NotImplementedException();
	}

	public static int isSet(int ry, int rx, int d, int ty, int tx)
	{
		throw new NotImplementedException();
	}

	public static int searchIndexM(int my, int mx)
	{
		throw new NotImplementedException();
	}

	public static int searchIndex(int my, int mx)
	{
		throw new NotImplementedException();
	}

	public static void removeM(int my, int mx)
	{
		throw new NotImplementedException();
	}
}
