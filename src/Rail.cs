using System;

/// <summary>Rails: straight segments (FY,FX)-(TY,TX) in rail units (64 a cell); a free slot has
/// m_iFY == -1.</summary>
internal static class Rail
{
	public static short[] m_iFY;
	public static short[] m_iFX;
	public static short[] m_iTY;
	public static short[] m_iTX;

	public static void resize(int n)
	{
		m_iFY = TUJLib.arrayresize(m_iFY ?? new short[0], n);
		m_iFX = TUJLib.arrayresize(m_iFX ?? new short[0], n);
		m_iTY = TUJLib.arrayresize(m_iTY ?? new short[0], n);
		m_iTX = TUJLib.arrayresize(m_iTX ?? new short[0], n);
	}

	public static int size()
	{
		return m_iFY.Length;
	}

	public static int isValid(int i)
	{
		return m_iFY[i] != -1 ? 1 : 0;
	}

	/// <summary>Reuses a free slot, else adds one; returns the index.</summary>
	public static int add(short fy, short fx, short ty, short tx)
	{
		int i;

		for(i = 0; i < size() && m_iFY[i] != -1; i++);
		if(i == size())	resize(i + 1);
		m_iFY[i] = fy;
		m_iFX[i] = fx;
		m_iTY[i] = ty;
		m_iTX[i] = tx;
		return i;
	}

	/// <summary>Degrees from F to T.</summary>
	public static int getAngle360(int i)
	{
		return TUJLib.getAngle(m_iFY[i], m_iFX[i], m_iTY[i], m_iTX[i]);
	}

	/// <summary>Rail units from F to the point.</summary>
	public static int getPos(int i, int ry, int rx)
	{
		return TUJLib.getLength(m_iFY[i], m_iFX[i], ry, rx);
	}

	/// <summary>1 when the point is an end of rail i.</summary>
	static int isEnd(int i, int ry, int rx)
	{
		return m_iFY[i] == ry && m_iFX[i] == rx || m_iTY[i] == ry && m_iTX[i] == rx ? 1 : 0;
	}

	/// <summary>1 when the point lies on valid rail i, ends included.</summary>
	public static int isOn(int i, int ry, int rx)
	{
		if(isValid(i) == 0 || (ry - m_iFY[i]) * (m_iTX[i] - m_iFX[i]) != (rx - m_iFX[i]) * (m_iTY[i] - m_iFY[i]))	return 0;
		return (ry - m_iFY[i]) * (ry - m_iTY[i]) <= 0 && (rx - m_iFX[i]) * (rx - m_iTX[i]) <= 0 ? 1 : 0;
	}

	static int[] push(int[] a, int v)
	{
		a = TUJLib.arrayresize(a, a.Length + 1);
		a[a.Length - 1] = v;
		return a;
	}

	/// <summary>Rails on the point (e 0) or ending there (e 1), null if none.</summary>
	static int[] search(int ry, int rx, int e)
	{
		int[] r = new int[0];
		int i;

		for(i = 0; i < size(); i++) {
			if(isOn(i, ry, rx) != 0 && (e == 0 || isEnd(i, ry, rx) != 0))	r = push(r, i);
		}
		return r.Length == 0 ? null : r;
	}

	public static int[] searchRailEnd(int ry, int rx)
	{
		return search(ry, rx, 1);
	}

	public static int[] getRailAll(int ry, int rx)
	{
		return search(ry, rx, 0);
	}

	/// <summary>Rails through the cell's centre.</summary>
	public static int[] searchMP(int my, int mx)
	{
		return search(my * 64 + 32, mx * 64 + 32, 0) ?? new int[0];
	}

	/// <summary>The rails through the cell's centre parallel to (dy w, dx v), null if none.</summary>
	public static int[] searchMP(int my, int mx, int w, int v)
	{
		int[] a = searchMP(my, mx);
		int[] r = new int[0];
		int i;

		for(i = 0; i < a.Length; i++) {
			if((m_iTY[a[i]] - m_iFY[a[i]]) * v == (m_iTX[a[i]] - m_iFX[a[i]]) * w)	r = push(r, a[i]);
		}
		return r.Length == 0 ? null : r;
	}

	/// <summary>Both 16-way directions of each rail through the cell's centre.</summary>
	public static int[] getAllAngle16(int my, int mx)
	{
		int[] a = searchMP(my, mx);
		int[] r = new int[a.Length * 2];
		int i;

		for(i = 0; i < a.Length; i++) {
			r[i * 2] = TUJLib.getAngle16from360(getAngle360(a[i]));
			r[i * 2 + 1] = (r[i * 2] + 8) % 16;
		}
		return r;
	}

	/// <summary>1 when every rail at the point passes through it and crosses direction d at 45
	/// degrees or more.</summary>
	public static int isSetCross(int ry, int rx, int d)
	{
		int[] a = getRailAll(ry, rx);
		int i;

		for(i = 0; i < a.Length; i++) {
			if(isEnd(a[i], ry, rx) != 0 || TUJLib.diffAngle90(d, getAngle360(a[i])) < 45)	return 0;
		}
		return 1;
	}

	/// <summary>Cuts every rail passing through the point there.</summary>
	public static void division(int ry, int rx)
	{
		int[] a = getRailAll(ry, rx);
		int i;

		for(i = 0; a != null && i < a.Length; i++) {
			if(isEnd(a[i], ry, rx) == 0)	cut(a[i], ry, rx);
		}
	}

	/// <summary>Rail i keeps F..P, a new rail takes P..T with the forms and train ends on it;
	/// returns the new rail.</summary>
	static int cut(int i, int ry, int rx)
	{
		long s = (long)(System.Math.Sqrt((ry - m_iFY[i]) * (ry - m_iFY[i]) + (rx - m_iFX[i]) * (rx - m_iFX[i])) * 288000000);
		int n = add((short)ry, (short)rx, m_iTY[i], m_iTX[i]);
		int j;

		m_iTY[i] = (short)ry;
		m_iTX[i] = (short)rx;
		for(j = 0; j < Form.m_station.Length; j++) {
			if(Form.m_station[j] != -1 && Form.m_rail[j] == i && Form.m_rp[j] > s) {
				Form.m_rail[j] = (short)n;
				Form.m_rp[j] -= s;
			}
		}
		for(j = 0; j < Train.m_aRN.Length; j++) {
			if(Train.m_aRN[j - j % 2] >= 0 && Train.m_aRN[j] == i && Train.m_aRP[j] > s) {
				Train.m_aRN[j] = (short)n;
				Train.m_aRP[j] -= s;
			}
		}
		return n;
	}

	/// <summary>Cuts out of every rail its step inside the cell and drops the cell's forms;
	/// returns the rails of the pieces taken out.</summary>
	public static int[] remove(int my, int mx)
	{
		int[] r = new int[0];
		int i;
		int j;
		int n;
		int y;
		int x;
		int k;

		for(i = 0; i < size(); i++) {
			if(isValid(i) == 0)	continue;
			n = System.Math.Max(System.Math.Max(System.Math.Abs(m_iTY[i] - m_iFY[i]), System.Math.Abs(m_iTX[i] - m_iFX[i])) / 64, 1);
			y = (m_iTY[i] - m_iFY[i]) / n;
			x = (m_iTX[i] - m_iFX[i]) / n;
			for(j = 0; j < n; j++) {
				if((m_iFY[i] + y * j + y / 2) / 64 != my || (m_iFX[i] + x * j + x / 2) / 64 != mx)	continue;
				if(j + 1 < n)	cut(i, m_iFY[i] + y * (j + 1), m_iFX[i] + x * (j + 1));
				k = j > 0 ? cut(i, m_iFY[i] + y * j, m_iFX[i] + x * j) : i;
				m_iFY[k] = -1;
				r = push(r, k);
				break;
			}
		}
		for(i = 0; i < Form.m_station.Length; i++) {
			if(Form.m_my[i] == my && Form.m_mx[i] == mx)	Form.m_station[i] = -1;
		}
		return r;
	}
}
