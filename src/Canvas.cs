using System;

/// <summary>
/// The screen that MainCanvas draws on: its size, the keys held and the requests to the host.
/// It has no WinForms base, so MainCanvas can run without a window.
/// </summary>
internal class Canvas
{
	public int m_iWidth;
	public int m_iHeight;
	public int m_iKeypad;
	public int m_bRepaintAsk;
	/// <summary>The host's line input: takes the current text and returns the typed one.</summary>
	public Func<J_String, J_String> m_fnIME;

	public int getWidth()
	{
		return m_iWidth;
	}

	public int getHeight()
	{
		return m_iHeight;
	}

	public int getKeypadState()
	{
		return m_iKeypad;
	}

	public void repaint()
	{
		m_bRepaintAsk = 1;
	}

	public virtual unsafe void processIMEEvent(sbyte* s)
	{
	}

	public unsafe void imeOn(J_String s)
	{
		sbyte[] b;

		if(m_fnIME == null)	return;
		b = new J_String(m_fnIME(s).ToString() + "\0").getBytes();
		fixed(sbyte* p = b)	processIMEEvent(p);
	}
}
