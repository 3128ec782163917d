/*
 * Runs MainCanvas inside a WinForms window. Main builds the form, a bitmap that the form paints
 * unscaled, and a 10 ms timer whose tick runs one frame and then paints into the bitmap if the
 * canvas asked for it. Key events become keypad bits, and mouse events write straight into the
 * canvas's fields. inputLine is the canvas's line input, shown as a modal box.
 */
using System;
using System.Windows.Forms;

/// <summary>
/// The host: a fixed 480x640 window with a back buffer, a 10 ms timer that runs a frame, and the
/// keys and the mouse handed to MainCanvas.
/// </summary>
internal static partial class Module1
{
	private static MainCanvas m_mc;
	/// <summary>The keys held; a key pressed and let go within a frame still counts for one.</summary>
	private static int m_iHeld;

	public static uint timeGetTime()
	{
		// Environment.TickCount is a signed millisecond count that turns negative after about 24.9
		// days; the cast keeps it rising as unsigned until it wraps to 0.
		return (uint)Environment.TickCount;
	}

	/// <summary>Key bits as getKeypadState reports them (see MainCanvas.initKey).</summary>
	public static int getKeyBit(Keys k)
	{
		// The digit keys in each block have consecutive Keys values, so either row gives bits
		// 0..9; for example, Keys.D3 gives 1 << 3 = 8.
		if(k >= Keys.D0 && k <= Keys.D9)			return 1 << (k - Keys.D0);
		if(k >= Keys.NumPad0 && k <= Keys.NumPad9)	return 1 << (k - Keys.NumPad0);
		switch(k) {
			case Keys.Up:		return 0x20000;
			case Keys.Down:		return 0x80000;
			case Keys.Left:		return 0x10000;
			case Keys.Right:	return 0x40000;
			case Keys.Enter:
			case Keys.Space:	return 0x100000;
			case Keys.Escape:
			case Keys.Back:		return 0x200000;
			case Keys.Tab:		return 0x400000;
			case Keys.Multiply:	return 0x400;
		}
		return 0;
	}

	[STAThread]
	public static void Main()
	{
		HostForm f = new HostForm();
		System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(480, 640);
		Graphics g = new Graphics(bmp);
		Timer t = new Timer();

		m_mc = new MainCanvas();
		m_mc.m_iWidth = 480;
		m_mc.m_iHeight = 640;
		m_mc.m_fnIME = inputLine;
		g.m_fnShow = f.Invalidate;

		f.Text = "Train Company";
		f.ClientSize = new System.Drawing.Size(480, 640);
		f.FormBorderStyle = FormBorderStyle.FixedSingle;
		f.MaximizeBox = false;
		f.Paint += (s, e) => e.Graphics.DrawImageUnscaled(bmp, 0, 0);
		// ORing into m_iKeypad as well as m_iHeld lets a key that is let go before the next tick
		// still reach run once.
		f.KeyDown += (s, e) => { m_iHeld |= getKeyBit(e.KeyCode); m_mc.m_iKeypad |= m_iHeld; };
		// KeyPress catches a typed '*' whatever keys produce it, such as Shift with 8, which the
		// KeyDown lookup misses.
		f.KeyPress += (s, e) => { if(e.KeyChar == '*') m_mc.m_iKeypad |= 0x400; };
		f.KeyUp += (s, e) => { m_iHeld &= ~getKeyBit(e.KeyCode); };
		f.MouseMove += (s, e) => { m_mc.m_iMouseY = e.Y; m_mc.m_iMouseX = e.X; m_mc.m_bMouseMove = 1; };
		f.MouseDown += (s, e) => {
			if(e.Button == MouseButtons.Right)	{ m_mc.m_iMouseR = 1; return; }
			m_mc.m_iMouseL = 1;
			m_mc.m_iMouseLY = e.Y;
			m_mc.m_iMouseLX = e.X;
			m_mc.m_iMouseLRCY = m_mc.m_swa[5];
			m_mc.m_iMouseLRCX = m_mc.m_swa[6];
			m_mc.m_bCursorMap = 1;
		};
		f.MouseUp += (s, e) => { if(e.Button == MouseButtons.Right) m_mc.m_iMouseR = 0; else m_mc.m_iMouseL = -1; };
		f.MouseWheel += (s, e) => { m_mc.m_iMouseWheel += System.Math.Sign(e.Delta); };

		t.Interval = 10;
		t.Tick += (s, e) => {
			m_mc.run();
			// This runs after run, so the frame saw the bits ORed in since the last tick; from
			// here on, only keys still held carry over.
			m_mc.m_iKeypad = m_iHeld;
			if(m_mc.m_bRepaintAsk != 0) {
				m_mc.m_bRepaintAsk = 0;
				m_mc.paint(g);
			}
		};
		t.Start();
		Application.Run(f);
	}

	/// <summary>A small modal box for one line of text.</summary>
	private static J_String inputLine(J_String s)
	{
		System.Windows.Forms.Form f = new System.Windows.Forms.Form();
		TextBox b = new TextBox();

		b.Text = s.ToString();
		b.Dock = DockStyle.Fill;
		b.KeyDown += (o, e) => { if(e.KeyCode == Keys.Enter) f.Close(); };
		f.Controls.Add(b);
		f.ClientSize = new System.Drawing.Size(240, b.Height);
		f.StartPosition = FormStartPosition.CenterParent;
		f.ShowDialog();
		// The box opens during a frame, so clearing here drops the keys gathered before it opened
		// for the rest of that frame.
		m_mc.m_iKeypad = 0;
		return new J_String(b.Text);
	}

	private class HostForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Returning true sends arrows and Tab to KeyDown instead of moving focus, and
		/// ProcessDialogKey returning false keeps Enter and Escape from being used as dialog keys.
		/// </summary>
		protected override bool IsInputKey(Keys k)
		{
			return true;
		}

		protected override bool ProcessDialogKey(Keys k)
		{
			return false;
		}
	}
}
