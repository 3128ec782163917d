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

	/// <summary>A free slot, or -1.</summary>
	public static int addIndex()
	{
		return Array.IndexOf(m_y, (short)-1);
	}

	/// <summary>A branch at the point whose diverging rail leaves at d degrees; its timetable
	/// all straight.</summary>
	public static int add(int ry, int rx, int d)
	{
		int n = addIndex();
		double a = d * System.Math.PI / 180;

		m_y[n] = (short)ry;
		m_x[n] = (short)rx;
		m_my[n] = (short)((ry + System.Math.Sign(System.Math.Round(System.Math.Sin(a) * 8))) / 64);
		m_mx[n] = (short)((rx + System.Math.Sign(System.Math.Round(System.Math.Cos(a) * 8))) / 64);
		Array.Clear(m_sbaDia, n * 18, 18);
		return n;
	}

	/// <summary>1 when a branch leaving at d towards (ty, tx) may stand at the point.</summary>
	public static int isSet(int ry, int rx, int d, int ty, int tx)
	{
		int[] a = Rail.getRailAll(ry, rx);
		int i;

		for(i = 0; i < m_y.Length; i++) {
			if(m_y[i] == ry && m_x[i] == rx)	return 0;
		}
		if(addIndex() == -1 || a == null || a.Length != 1 || Rail.searchRailEnd(ry, rx) != null)	return 0;
		i = TUJLib.diffAngle90(d, Rail.getAngle360(a[0]));
		return i > 0 && i <= 45 && Rail.isOn(a[0], ty, tx) == 0 ? 1 : 0;
	}

	/// <summary>The branch whose timetable cell it is, or -1.</summary>
	public static int searchIndexM(int my, int mx)
	{
		int i;

		for(i = 0; i < m_y.Length; i++) {
			if(m_y[i] != -1 && m_my[i] == my && m_mx[i] == mx)	return i;
		}
		return -1;
	}

	/// <summary>The branch whose point lies in the cell, or -1.</summary>
	public static int searchIndex(int my, int mx)
	{
		int i;

		for(i = 0; i < m_y.Length; i++) {
			if(m_y[i] != -1 && m_y[i] / 64 == my && m_x[i] / 64 == mx)	return i;
		}
		return -1;
	}

	/// <summary>Frees the branches whose point lies in or on the border of the cell (their
	/// timetable cell touches the point, so it is among them).</summary>
	public static void removeM(int my, int mx)
	{
		int i;

		for(i = 0; i < m_y.Length; i++) {
			if(System.Math.Abs(m_y[i] - my * 64 - 32) <= 32 && System.Math.Abs(m_x[i] - mx * 64 - 32) <= 32)	m_y[i] = -1;
		}
	}
}
