using System;
using System.Collections.Generic;

/// <summary>The drawing surfaces and the few primitives the windows and the map need.</summary>
internal class TUGrph
{
	public Graphics m_g;
	public Graphics3D m_g3;

	public void setColor(int c)
	{
		m_g.setColor(c);
	}

	public void setFont(DJFont f)
	{
		m_g.setFont(f);
	}

	/// <summary>A line w pixels wide.</summary>
	public void drawLineD(int x1, int y1, int x2, int y2, int w)
	{
		using(System.Drawing.Pen p = new System.Drawing.Pen(m_g.m_clr, w))	m_g.m_g.DrawLine(p, x1, y1, x2, y2);
	}
}

/// <summary>The table of texts: string, fore colour, back colour.</summary>
internal static class TUW_Text
{
	public static TUGrph m_tug;
	public static List<J_String> m_sa = new List<J_String>();
	public static List<int> m_iaFC = new List<int>();
	public static List<int> m_iaBC = new List<int>();

	public static int add(J_String s, int fc, int bc)
	{
		m_sa.Add(s);
		m_iaFC.Add(fc);
		m_iaBC.Add(bc);
		return m_sa.Count - 1;
	}

	/// <summary>Swaps fore and back colour: the highlight of a cursor row.</summary>
	public static void swapColor(int id)
	{
		int c;

		if(id < 0)	return;
		c = m_iaFC[id];
		m_iaFC[id] = m_iaBC[id];
		m_iaBC[id] = c;
	}
}

/// <summary>The table of windows: place, minimum size, back colour and the text ids of the rows.</summary>
internal static class TUWnd
{
	public const int MAX = 64;
	public static TUGrph m_tug;
	public static int m_iCount;
	public static int[] m_iaX = new int[MAX];
	public static int[] m_iaY = new int[MAX];
	public static int[] m_iaW = new int[MAX];
	public static int[] m_iaH = new int[MAX];
	public static int[] m_iaBC = new int[MAX];
	public static List<int>[] m_laRow = new List<int>[MAX];

	/// <summary>A window at (x, y) with white rows on the back colour bc; returns its index.</summary>
	public static int create(int x, int y, int w, int h, int bc, params string[] rows)
	{
		int n = m_iCount++;

		m_iaX[n] = x;
		m_iaY[n] = y;
		m_iaW[n] = w;
		m_iaH[n] = h;
		m_iaBC[n] = bc;
		m_laRow[n] = new List<int>();
		foreach(string s in rows)	m_laRow[n].Add(TUW_Text.add(new J_String(s), 0xFFFFFF, bc));
		return n;
	}

	/// <summary>The text id of the row, or -1 past the last row.</summary>
	public static int getText(int iWnd, int row)
	{
		if(row < 0 || row >= m_laRow[iWnd].Count)	return -1;
		return m_laRow[iWnd][row];
	}

	public static void swapTextColor(int iWnd, int row)
	{
		TUW_Text.swapColor(getText(iWnd, row));
	}

	public static void setTextFC(int iWnd, int row, int rgb)
	{
		if(getText(iWnd, row) != -1)	TUW_Text.m_iaFC[getText(iWnd, row)] = rgb;
	}

	/// <summary>Sets the row's text; rows up to it are added when missing.</summary>
	public static void setString(int iWnd, int row, J_String s)
	{
		while(m_laRow[iWnd].Count <= row)	m_laRow[iWnd].Add(TUW_Text.add(new J_String(), 0xFFFFFF, m_iaBC[iWnd]));
		TUW_Text.m_sa[getText(iWnd, row)] = s;
	}

	public static void setY(int iWnd, int y)
	{
		m_iaY[iWnd] = y;
	}
}

/// <summary>The cursor rows of the windows, their keys and their drawing.</summary>
internal static class TUWnd2
{
	public static int[] m_ia2Pos = new int[TUWnd.MAX];
	/// <summary>Width and row height of each window as last drawn, for the mouse.</summary>
	public static int[] m_iaPutW = new int[TUWnd.MAX];
	public static int[] m_iaPutRowH = new int[TUWnd.MAX];

	public static void init()
	{
		TUWnd.m_iCount = 0;
		TUW_Text.m_sa.Clear();
		TUW_Text.m_iaFC.Clear();
		TUW_Text.m_iaBC.Clear();
		Array.Clear(m_ia2Pos, 0, m_ia2Pos.Length);
		Array.Clear(m_iaPutW, 0, m_iaPutW.Length);
	}

	/// <summary>Opens a menu: the cursor on row 0, highlighted.</summary>
	public static void open(int iWnd)
	{
		m_ia2Pos[iWnd] = 0;
		TUWnd.swapTextColor(iWnd, 0);
	}

	/// <summary>Closes a menu: the highlight of its cursor row is taken off.</summary>
	public static void close(int iWnd)
	{
		TUWnd.swapTextColor(iWnd, m_ia2Pos[iWnd]);
	}

	private static void moveTo(int iWnd, int row)
	{
		TUWnd.swapTextColor(iWnd, m_ia2Pos[iWnd]);
		m_ia2Pos[iWnd] = row;
		TUWnd.swapTextColor(iWnd, row);
	}

	public static void cmdUp(int iWnd)
	{
		if(m_ia2Pos[iWnd] > 0)	moveTo(iWnd, m_ia2Pos[iWnd] - 1);
	}

	public static void cmdDown(int iWnd)
	{
		if(TUWnd.getText(iWnd, m_ia2Pos[iWnd] + 1) != -1)	moveTo(iWnd, m_ia2Pos[iWnd] + 1);
	}

	/// <summary>Moves the cursor to the row under the mouse; 1 when it moved.</summary>
	public static int cmdSet(int iWnd, int y, int x)
	{
		int r;

		if(m_iaPutW[iWnd] == 0 || x < TUWnd.m_iaX[iWnd] || x >= TUWnd.m_iaX[iWnd] + m_iaPutW[iWnd])	return 0;
		y -= TUWnd.m_iaY[iWnd] + m_iaPutRowH[iWnd] / 4;
		if(y < 0)	return 0;
		r = y / m_iaPutRowH[iWnd];
		if(TUWnd.getText(iWnd, r) == -1 || r == m_ia2Pos[iWnd])	return 0;
		moveTo(iWnd, r);
		return 1;
	}

	public static void put(int iWnd)
	{
		Graphics g = TUWnd.m_tug.m_g;
		int h = g.m_font.getHeight();
		int p = h / 4;
		int w = TUWnd.m_iaW[iWnd];
		int n = TUWnd.m_laRow[iWnd].Count;
		int x = TUWnd.m_iaX[iWnd];
		int y = TUWnd.m_iaY[iWnd];
		int i;
		int t;

		for(i = 0; i < n; i++)	w = System.Math.Max(w, g.m_font.stringWidth(TUW_Text.m_sa[TUWnd.getText(iWnd, i)]) + p * 2);
		m_iaPutW[iWnd] = w;
		m_iaPutRowH[iWnd] = h;
		g.setColor(TUWnd.m_iaBC[iWnd]);
		g.fillRect(x, y, w, System.Math.Max(TUWnd.m_iaH[iWnd], n * h + p * 2));
		for(i = 0; i < n; i++) {
			t = TUWnd.getText(iWnd, i);
			if(TUW_Text.m_iaBC[t] != TUWnd.m_iaBC[iWnd]) {
				g.setColor(TUW_Text.m_iaBC[t]);
				g.fillRect(x, y + p + i * h, w, h);
			}
			g.setColor(TUW_Text.m_iaFC[t]);
			g.drawString(TUW_Text.m_sa[t], x + p, y + p + i * h + h * 4 / 5);
		}
	}
}

internal static class TUJLib
{
	public static T[] arrayresize<T>(T[] a, int n)
	{
		Array.Resize(ref a, n);
		return a;
	}

	/// <summary>The index of v in a, or -1.</summary>
	public static int searchIndex(int[] a, int v)
	{
		return Array.IndexOf(a, v);
	}

	/// <summary>Degrees 0..359 of the vector: 0 is +x, 90 is +y.</summary>
	public static int getAngle360(int y, int x)
	{
		int a = (int)System.Math.Round(System.Math.Atan2(y, x) * 180 / System.Math.PI);

		return (a + 360) % 360;
	}

	/// <summary>The degrees of a 16-way direction.</summary>
	public static int getAngle360(int d16)
	{
		return d16 * 360 / 16;
	}

	/// <summary>The nearest of the 16 directions.</summary>
	public static int getAngle16from360(int a)
	{
		return ((a % 360 + 360) % 360 * 16 + 180) / 360 % 16;
	}

	/// <summary>The angle between two lines, 0..90.</summary>
	public static int diffAngle90(int a, int b)
	{
		int d = ((a - b) % 180 + 180) % 180;

		if(d > 90)	d = 180 - d;
		return d;
	}

	public static int getAngle(int fy, int fx, int ty, int tx)
	{
		return getAngle360(ty - fy, tx - fx);
	}

	public static int getLength(int fy, int fx, int ty, int tx)
	{
		return (int)System.Math.Round(System.Math.Sqrt((double)(ty - fy) * (ty - fy) + (double)(tx - fx) * (tx - fx)));
	}
}

internal static class TUFile
{
	/// <summary>a becomes the form line id=..&amp;pass=..&amp;apl=..&amp;cmd=..&amp;prm=..</summary>
	public static void getPostHed(ref J_String a, J_String id, J_String pass, J_String apl, J_String cmd, J_String prm)
	{
		a = new J_String("id=" + Uri.EscapeDataString(id.ToString()) + "&pass=" + Uri.EscapeDataString(pass.ToString())
			+ "&apl=" + Uri.EscapeDataString(apl.ToString()) + "&cmd=" + Uri.EscapeDataString(cmd.ToString())
			+ "&prm=" + Uri.EscapeDataString(prm.ToString()));
	}
}
