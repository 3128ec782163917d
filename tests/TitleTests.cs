/*
 * Checks the title screen: the start state, menu navigation between states 2, 3, 4 and 7 by select
 * and cancel, and a mouse click choosing a row.
 */
using Xunit;

public class TitleTests
{
	[Fact]
	public void StartShowsTheTitleMenu()
	{
		MainCanvas m = Play.start();

		Assert.Equal(2, m.m_iState);
		Assert.Equal("Start", Play.text(m.m_iWndTitleMenu, 0));
		Assert.Equal("Other", Play.text(m.m_iWndTitleMenu, 1));
	}

	[Fact]
	public void MenusMoveOpenAndGoBack()
	{
		MainCanvas m = Play.start();

		Play.press(m, Play.DOWN, Play.DOWN);
		Assert.Equal(1, TUWnd2.m_ia2Pos[m.m_iWndTitleMenu]);
		Play.press(m, Play.SELECT);
		Assert.Equal(4, m.m_iState);
		Play.press(m, Play.DOWN, Play.SELECT);
		Assert.Equal(7, m.m_iState);
		Play.paint(m);
		Assert.Equal("Tab: train list", Play.text(m.m_iWndTitleSonotaB, 3));
		Play.press(m, Play.CANCEL);
		Assert.Equal(4, m.m_iState);
		Play.press(m, Play.CANCEL, Play.UP, Play.SELECT);
		Assert.Equal(3, m.m_iState);
		Assert.Equal("Load auto-save", Play.text(m.m_iWndTitleHajime, 2));
		Play.press(m, Play.CANCEL);
		Assert.Equal(2, m.m_iState);
	}

	[Fact]
	public void MouseClickPicksARow()
	{
		MainCanvas m = Play.start();

		// 1.5 font heights below the window top lies inside row 1, "Other", which opens state 4
		// just as the keyboard path does.
		m.m_iMouseY = m.m_iMouseLY = TUWnd.m_iaY[m.m_iWndTitleMenu] + m.m_fontM.getHeight() * 3 / 2;
		m.m_iMouseX = m.m_iMouseLX = TUWnd.m_iaX[m.m_iWndTitleMenu] + 10;
		// With the move flag set, a single run() handles the click.
		m.m_bMouseMove = 1;
		m.m_iMouseL = -1;
		m.run();
		Assert.Equal(4, m.m_iState);
	}
}
