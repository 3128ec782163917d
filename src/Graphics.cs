/*
 * Gives the game a small drawing and text toolkit over System.Drawing. Graphics paints into the
 * host's bitmap with the colour and font last set, and unlock hands the finished frame to the
 * host. DJFont sizes its fonts from m_iScr, which must be set before getFont, and measures text on
 * one shared surface. J_String carries text to and from UTF-8 byte buffers; Calendar and Math
 * supply date fields and an integer square root.
 */
using System;
using System.Text;

/// <summary>Drawing over a bitmap, the back buffer of the host.</summary>
internal class Graphics
{
	public System.Drawing.Bitmap m_bmp;
	public System.Drawing.Graphics m_g;
	public System.Drawing.Color m_clr;
	public DJFont m_font;
	/// <summary>Set by the host: shows the back buffer.</summary>
	public Action m_fnShow;

	public Graphics(System.Drawing.Bitmap bmp)
	{
		m_bmp = bmp;
		m_g = System.Drawing.Graphics.FromImage(bmp);
	}

	public void @lock()
	{
	}

	public void unlock(int b)
	{
		if(m_fnShow != null)	m_fnShow();
	}

	public void setColor(int rgb)
	{
		// The top byte of rgb is dropped and alpha is forced opaque, so 0xFFFF00 becomes red 255,
		// green 255, blue 0.
		m_clr = System.Drawing.Color.FromArgb(255, (rgb >> 16) & 0xFF, (rgb >> 8) & 0xFF, rgb & 0xFF);
	}

	public void setFont(DJFont f)
	{
		m_font = f;
	}

	public void fillRect(int x, int y, int w, int h)
	{
		using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(m_clr))	m_g.FillRectangle(b, x, y, w, h);
	}

	public void drawRect(int x, int y, int w, int h)
	{
		// GDI+ outlines from x to x + w, so the frame covers w + 1 by h + 1 pixels; station frames
		// pass b - 1 to stay inside their cell.
		using(System.Drawing.Pen p = new System.Drawing.Pen(m_clr))	m_g.DrawRectangle(p, x, y, w, h);
	}

	public void drawLine(int x1, int y1, int x2, int y2)
	{
		using(System.Drawing.Pen p = new System.Drawing.Pen(m_clr))	m_g.DrawLine(p, x1, y1, x2, y2);
	}

	public void fillPolygon(int[] x, int[] y, int n)
	{
		int i;
		System.Drawing.Point[] a = new System.Drawing.Point[n];

		for(i = 0; i < n; i++)	a[i] = new System.Drawing.Point(x[i], y[i]);
		using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(m_clr))	m_g.FillPolygon(b, a);
	}

	/// <summary>y is the baseline.</summary>
	public void drawString(J_String s, int x, int y)
	{
		// DrawString places the top of its layout box at the given y, so lifting by four fifths of
		// the line height puts the text's base near y: with height 30 the box starts at y - 24.
		using(System.Drawing.SolidBrush b = new System.Drawing.SolidBrush(m_clr))
			m_g.DrawString(s.ToString(), m_font.m_font, b, x, y - m_font.getHeight() * 4 / 5);
	}
}

/// <summary>A font sized for the screen: 3 large, 2 small, 1 tiny.</summary>
internal class DJFont
{
	/// <summary>The shorter side of the screen.</summary>
	public static int m_iScr;
	private static readonly System.Drawing.Graphics m_gMeasure = System.Drawing.Graphics.FromImage(new System.Drawing.Bitmap(1, 1));
	public System.Drawing.Font m_font;
	public int m_iHeight;

	public static DJFont getFont(int k)
	{
		DJFont f = new DJFont();

		// With m_iScr 480 the heights are 30, 24 and 18; any height under 8 is raised to 8.
		if(k == 3)		f.m_iHeight = m_iScr / 16;
		else if(k == 2)	f.m_iHeight = m_iScr / 20;
		else			f.m_iHeight = m_iScr / 26;
		if(f.m_iHeight < 8)	f.m_iHeight = 8;
		// The pixel size is three quarters of the line height, 22 for a height of 30, which leaves
		// room above and below the glyphs.
		f.m_font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, f.m_iHeight * 3 / 4, System.Drawing.GraphicsUnit.Pixel);
		return f;
	}

	public int getHeight()
	{
		return m_iHeight;
	}

	public int stringWidth(J_String s)
	{
		return (int)m_gMeasure.MeasureString(s.ToString(), m_font).Width;
	}
}

/// <summary>A string whose bytes are UTF-8.</summary>
internal class J_String
{
	public string m_s;

	public J_String()
	{
		m_s = "";
	}

	public J_String(string s)
	{
		m_s = s;
	}

	public J_String(J_String s)
	{
		m_s = s.m_s;
	}

	/// <summary>Up to the first 0.</summary>
	public J_String(sbyte[] b) : this(b, 0, Array.IndexOf(b, (sbyte)0) < 0 ? b.Length : Array.IndexOf(b, (sbyte)0))
	{
	}

	public J_String(sbyte[] b, int off, int len)
	{
		m_s = Encoding.UTF8.GetString((byte[])(Array)b, off, len);
	}

	public unsafe J_String(sbyte* s)
	{
		op_Assign(s);
	}

	public sbyte[] getBytes()
	{
		return (sbyte[])(Array)Encoding.UTF8.GetBytes(m_s);
	}

	public unsafe void op_Assign(sbyte* s)
	{
		int n = 0;

		while(s[n] != 0)	n++;
		m_s = new string(s, 0, n, Encoding.UTF8);
	}

	public override string ToString()
	{
		return m_s;
	}
}

/// <summary>Fields are numbered like Windows' SYSTEMTIME: 0 year, 1 month, 2 day of week, 3 day,
/// 4 hour, 5 minute, 6 second, 7 millisecond. Time is ms since 1970-01-01 00:00.</summary>
internal class Calendar
{
	private DateTime m_dt;

	public static Calendar getInstance()
	{
		return new Calendar();
	}

	public void setTimeInMillis(long ms)
	{
		// No time zone is applied: the fields come straight from the millisecond count.
		m_dt = new DateTime(1970, 1, 1).AddMilliseconds(ms);
	}

	public int get(int n)
	{
		switch(n) {
			case 0:		return m_dt.Year;
			case 1:		return m_dt.Month;
			case 2:		return (int)m_dt.DayOfWeek;
			case 3:		return m_dt.Day;
			case 4:		return m_dt.Hour;
			case 5:		return m_dt.Minute;
			case 6:		return m_dt.Second;
			default:	return m_dt.Millisecond;
		}
	}
}

internal static class Math
{
	/// <summary>The integer square root.</summary>
	public static int sqrt(int n)
	{
		int r;

		if(n <= 0)	return 0;
		r = (int)System.Math.Sqrt(n);
		while((long)r * r > n)			r--;
		while((long)(r + 1) * (r + 1) <= n)	r++;
		return r;
	}
}
