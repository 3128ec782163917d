using System;

/// <summary>Platforms: station (-1 free), rail, position on it (U from its F end), the stop minutes
/// of each of the 144 timetable slots, and the cell.</summary>
internal static class Form
{
	public static short[] m_station;
	public static short[] m_rail;
	public static long[] m_rp;
	public static sbyte[] m_DD;
	public static short[] m_my;
	public static short[] m_mx;

	public static void resize(int n)
	{
		m_station = TUJLib.arrayresize(m_station ?? new short[0], n);
		m_rail = TUJLib.arrayresize(m_rail ?? new short[0], n);
		m_rp = TUJLib.arrayresize(m_rp ?? new long[0], n);
		m_DD = TUJLib.arrayresize(m_DD ?? new sbyte[0], n * 144);
		m_my = TUJLib.arrayresize(m_my ?? new short[0], n);
		m_mx = TUJLib.arrayresize(m_mx ?? new short[0], n);
	}

	/// <summary>Replaces the form of the cell, else takes a free or new slot; every slot stops
	/// 1 minute.</summary>
	public static int add(int st, int rail, long rp, int my, int mx)
	{
		int i = searchIndex(my, mx);
		int j;

		if(i == -1) {
			for(i = 0; i < m_station.Length && m_station[i] != -1; i++);
			if(i == m_station.Length)	resize(i + 1);
		}
		m_station[i] = (short)st;
		m_rail[i] = (short)rail;
		m_rp[i] = rp;
		m_my[i] = (short)my;
		m_mx[i] = (short)mx;
		for(j = 0; j < 144; j++)	m_DD[i * 144 + j] = 1;
		return i;
	}

	/// <summary>Frees every form of the station.</summary>
	public static void remove(int st)
	{
		int i;

		for(i = 0; i < m_station.Length; i++) {
			if(m_station[i] == st)	m_station[i] = -1;
		}
	}

	public static int searchIndex(int my, int mx)
	{
		int i;

		for(i = 0; i < m_station.Length; i++) {
			if(m_station[i] != -1 && m_my[i] == my && m_mx[i] == mx)	return i;
		}
		return -1;
	}
}
