using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives MainCanvas as the host does: a 480x640 screen, keys held for a frame, paint.</summary>
internal static class Play
{
	public const int UP = 0x20000;
	public const int DOWN = 0x80000;
	public const int LEFT = 0x10000;
	public const int RIGHT = 0x40000;
	public const int SELECT = 0x100000;
	public const int CANCEL = 0x200000;

	public static MainCanvas start()
	{
		MainCanvas m = new MainCanvas();

		// The fonts are loaded once a screen size; each test has a canvas of its own.
		DJFont.m_iScr = 0;
		m.m_iWidth = 480;
		m.m_iHeight = 640;
		m.run();
		paint(m);
		return m;
	}

	public static void paint(MainCanvas m)
	{
		m.paint(new Graphics(new System.Drawing.Bitmap(480, 640)));
	}

	public static void press(MainCanvas m, params int[] keys)
	{
		foreach(int k in keys) {
			m.m_iKeypad = k;
			m.run();
			m.m_iKeypad = 0;
			m.run();
		}
	}

	/// <summary>Start, New game, then the frames up to the game screen.</summary>
	public static MainCanvas newGame()
	{
		MainCanvas m = start();

		press(m, SELECT, SELECT);
		m.run();
		m.run();
		paint(m);
		return m;
	}

	/// <summary>A new game with open land around the cursor cell (96, 96), auto-save off.</summary>
	public static MainCanvas open()
	{
		MainCanvas m = newGame();

		for(int y = 80; y < 113; y++)	for(int x = 80; x < 113; x++)	m.setMapTyp(y, x, 2);
		m.m_sba[5] = 0;
		return m;
	}

	/// <summary>Runs the game clock ms on, as the frames do.</summary>
	public static void advance(MainCanvas m, long ms)
	{
		while(ms > 0)	ms -= m.nextFrame((int)System.Math.Min(ms, 3600000));
	}

	/// <summary>As the game builds after YesNo.</summary>
	public static void rail(MainCanvas m, int fy, int fx, int ty, int tx)
	{
		m.m_iFY = fy;
		m.m_iFX = fx;
		m.m_swa[3] = (short)ty;
		m.m_swa[4] = (short)tx;
		m.constructRail();
	}

	public static void station(MainCanvas m, int y, int x)
	{
		m.m_swa[1] = (short)y;
		m.m_swa[2] = (short)x;
		m.constructStation();
	}

	/// <summary>Cmd, Function, the row, then the keys.</summary>
	public static void function(MainCanvas m, int row, params int[] keys)
	{
		press(m, SELECT, DOWN, DOWN, DOWN, DOWN, SELECT);
		for(int i = 0; i < row; i++)	press(m, DOWN);
		press(m, SELECT);
		press(m, keys);
	}

	public static string text(int iWnd, int row)
	{
		return TUW_Text.m_sa[TUWnd.getText(iWnd, row)].ToString();
	}
}
