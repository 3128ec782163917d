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

	/// <summary>Puts the head at rp on the rail heading d16 and the tail half a cell behind; it
	/// stands with speed 0.</summary>
	public static void arrange(int i, int rail, long rp, int d16)
	{
		int s = TUJLib.getAngle16from360(Rail.getAngle360(rail)) == d16 ? 1 : -1;

		m_aRN[i * 2] = (short)rail;
		m_aRN[i * 2 + 1] = (short)rail;
		m_aRP[i * 2] = rp;
		m_aRP[i * 2 + 1] = rp;
		m_SP[i] = 0;
		m_NF[i] = -1;
		move(i, i * 2 + 1, 9216000000L, -s, 0);
		renewRYX(i);
	}

	/// <summary>Runs the head dist along the track, the tail after it. A dead end stops the train
	/// and turns it; a form that stops in this slot, past where the head was, stops it there and
	/// gives 1.</summary>
	public static int advance(int i, long dist)
	{
		int h = i * 2;
		int a = way(i, h);
		int b = way(i, h + 1);
		long m = move(i, h, dist, a, 1);
		short r;
		long p;

		move(i, h + 1, m, b, 0);
		if(m < dist && m_SP[i] >= 0) {
			r = m_aRN[h];
			m_aRN[h] = m_aRN[h + 1];
			m_aRN[h + 1] = r;
			p = m_aRP[h];
			m_aRP[h] = m_aRP[h + 1];
			m_aRP[h + 1] = p;
			m_SP[i] = 0;
		}
		renewRYX(i);
		return m_SP[i] < 0 ? 1 : 0;
	}

	/// <summary>The way end e runs on its rail (1 towards T): the head away from the tail, the
	/// tail towards the head.</summary>
	static int way(int i, int e)
	{
		int r = m_aRN[e];
		int o = e ^ 1;
		int s;

		if(r == m_aRN[o])	return m_aRP[i * 2] >= m_aRP[i * 2 + 1] ? 1 : -1;
		s = dist2(Rail.m_iTY[r] - m_aRY[o], Rail.m_iTX[r] - m_aRX[o]) < dist2(Rail.m_iFY[r] - m_aRY[o], Rail.m_iFX[r] - m_aRX[o]) ? 1 : -1;
		return e % 2 == 0 ? -s : s;
	}

	static long dist2(long y, long x)
	{
		return y * y + x * x;
	}

	/// <summary>Rail r's length in U.</summary>
	static long length(int r)
	{
		return (long)(System.Math.Sqrt(dist2(Rail.m_iTY[r] - Rail.m_iFY[r], Rail.m_iTX[r] - Rail.m_iFX[r])) * 288000000);
	}

	/// <summary>Moves end e up to d running s (1 towards T), on over rail ends by the junction
	/// rule; with f the stop at forms. Gives the distance moved.</summary>
	static long move(int i, int e, long d, int s, int f)
	{
		int r = m_aRN[e];
		long p = m_aRP[e];
		long m = 0;
		long q;
		int k;
		int j;
		int y;
		int x;

		while(true) {
			q = s > 0 ? length(r) : 0;
			if((q - p) * s > d - m)	q = p + s * (d - m);
			k = -1;
			for(j = 0; f != 0 && j < Form.m_station.Length; j++) {
				if(Form.m_station[j] == -1 || Form.m_rail[j] != r || Form.m_DD[j * 144 + m_iDia] == 0)	continue;
				if((Form.m_rp[j] - p) * s > 0 && (q - Form.m_rp[j]) * s >= 0)	{ q = Form.m_rp[j]; k = j; }
			}
			m += (q - p) * s;
			p = q;
			if(k != -1) {
				m_SP[i] = -Form.m_DD[k * 144 + m_iDia] * 60000;
				m_NF[i] = (short)k;
				m_NP[i] = q;
				break;
			}
			if(m == d)	break;
			y = s > 0 ? Rail.m_iTY[r] : Rail.m_iFY[r];
			x = s > 0 ? Rail.m_iTX[r] : Rail.m_iFX[r];
			j = next(e, r, y, x);
			if(j == -1)	break;
			r = j;
			s = Rail.m_iFY[r] == y && Rail.m_iFX[r] == x ? 1 : -1;
			p = s > 0 ? 0 : length(r);
		}
		m_aRN[e] = (short)r;
		m_aRP[e] = p;
		return m;
	}

	/// <summary>The rail end e goes on to from r at (y, x), or -1: the straightest turning less
	/// than 90 degrees, or with the branch's bit set the sharpest into its cell; rails of no length
	/// (selecting a rail's start twice builds one) are passed by. The tail keeps to the head's
	/// rail.</summary>
	static int next(int e, int r, int y, int x)
	{
		int[] c = Rail.searchRailEnd(y, x);
		int a = TUJLib.getAngle(other(Rail.m_iFY, Rail.m_iTY, r, y, x), other(Rail.m_iFX, Rail.m_iTX, r, y, x), y, x);
		int g = -1;
		int n = -1;
		int q = -1;
		int t = 90;
		int u = -1;
		int b;
		int k;
		int v;
		int z;
		int d;

		if(c == null)	return -1;
		if(e % 2 == 1 && m_aRN[e - 1] != r && TUJLib.searchIndex(c, m_aRN[e - 1]) != -1)	return m_aRN[e - 1];
		for(b = 0; b < Bunki.m_y.Length; b++) {
			if(Bunki.m_y[b] == y && Bunki.m_x[b] == x && (Bunki.m_sbaDia[b * 18 + m_iDia / 8] >> m_iDia % 8 & 1) == 1)	g = Bunki.m_my[b] * 192 + Bunki.m_mx[b];
		}
		for(b = 0; b < c.Length; b++) {
			k = c[b];
			v = other(Rail.m_iFY, Rail.m_iTY, k, y, x);
			z = other(Rail.m_iFX, Rail.m_iTX, k, y, x);
			d = System.Math.Abs(TUJLib.getAngle(y, x, v, z) - a);
			if(d > 180)	d = 360 - d;
			if(k == r || d >= 90 || v == y && z == x)	continue;
			if(d > u && (y + System.Math.Sign(v - y)) / 64 * 192 + (x + System.Math.Sign(z - x)) / 64 == g)	{ u = d; q = k; }
			if(d < t)	{ t = d; n = k; }
		}
		return q != -1 ? q : n;
	}

	/// <summary>The coordinate (f or t) of rail k's end that is not (y, x).</summary>
	static int other(short[] f, short[] t, int k, int y, int x)
	{
		return Rail.m_iFY[k] == y && Rail.m_iFX[k] == x ? t[k] : f[k];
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

	/// <summary>Passengers aboard.</summary>
	public static int getTakeP(int n)
	{
		int c;
		int p = 0;

		for(c = n * 16; c < n * 16 + 16; c++)	p += m_aPaH[c] + m_aPaO[c];
		return p;
	}

	/// <summary>The first empty passenger group, else -1.</summary>
	public static int searchTakeIndex(int n)
	{
		int c;

		for(c = 0; c < 16; c++) {
			if(m_aPaH[n * 16 + c] + m_aPaO[n * 16 + c] == 0)	return c;
		}
		return -1;
	}

	/// <summary>Sets both ends' rail units and cells from their rail positions.</summary>
	public static void renewRYX(int i)
	{
		int e;
		long y;
		long x;

		for(e = i * 2; e < i * 2 + 2; e++) {
			y = at(Rail.m_iFY, Rail.m_iTY, e);
			x = at(Rail.m_iFX, Rail.m_iTX, e);
			m_aRY[e] = (int)((y + 144000000L) / 288000000L);
			m_aRX[e] = (int)((x + 144000000L) / 288000000L);
			m_aMY[e] = (int)(y / 18432000000L);
			m_aMX[e] = (int)(x / 18432000000L);
		}
	}

	/// <summary>End e's coordinate in U, f and t that of its rail's ends.</summary>
	static long at(short[] f, short[] t, int e)
	{
		int r = m_aRN[e];

		return f[r] * 288000000L + (long)System.Math.Round((double)(t[r] - f[r]) * m_aRP[e] * 288000000 / length(r));
	}

	public static int getRCY(int i)
	{
		return (m_aRY[i * 2] + m_aRY[i * 2 + 1]) / 2;
	}

	public static int getRCX(int i)
	{
		return (m_aRX[i * 2] + m_aRX[i * 2 + 1]) / 2;
	}

	public static int getMY(int i, int e)
	{
		return m_aMY[i * 2 + e];
	}

	public static int getMX(int i, int e)
	{
		return m_aMX[i * 2 + e];
	}

	/// <summary>The 16-way heading, tail to head.</summary>
	public static int getAngle16(int i)
	{
		return TUJLib.getAngle16from360(TUJLib.getAngle(m_aRY[i * 2 + 1], m_aRX[i * 2 + 1], m_aRY[i * 2], m_aRX[i * 2]));
	}

	/// <summary>Trains on the given rails go back to bought but not placed.</summary>
	public static void setNonPlacement_Rail(int[] a)
	{
		int i;

		for(i = 0; i < size(); i++) {
			if(isArrange(i) != 0 && (TUJLib.searchIndex(a, m_aRN[i * 2]) != -1 || TUJLib.searchIndex(a, m_aRN[i * 2 + 1]) != -1))	m_aRN[i * 2] = -1;
		}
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
