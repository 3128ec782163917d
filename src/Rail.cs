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
		throw new NotImplementedException();
	}

	public static int add(short fy, short fx, short ty, short tx)
	{
		throw new NotImplementedException();
	}

	public static int getAngle360(int i)
	{
		throw new NotImplementedException();
	}

	public static int getPos(int i, int ry, int rx)
	{
		throw new NotImplementedException();
	}

	public static int[] searchRailEnd(int ry, int rx)
	{
		throw new NotImplementedException();
	}

	public static int[] getRailAll(int ry, int rx)
	{
		throw new NotImplementedException();
	}

	public static int[] searchMP(int my, int mx)
	{
		throw new NotImplementedException();
	}

	public static int[] searchMP(int my, int mx, int w, int v)
	{
		throw new NotImplementedException();
	}

	public static int[] getAllAngle16(int my, int mx)
	{
		throw new NotImplementedException();
	}

	public static int isSetCross(int ry, int rx, int d)
	{
		throw new NotImplementedException();
	}

	public static void division(int ry, int rx)
	{
		throw new NotImplementedException();
	}

	public static int[] remove(int my, int mx)
	{
		throw new NotImplementedException();
	}
}
