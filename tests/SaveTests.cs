using System.IO;
using Xunit;

public class SaveTests
{
	[Fact]
	public void LoadWithNoSaveStaysOnTheMenu()
	{
		MainCanvas m = Play.start();

		File.Delete("save0.dat");
		Play.press(m, Play.SELECT, Play.DOWN, Play.SELECT);
		Assert.Equal(3, m.m_iState);
		Assert.Equal("No save data", Play.text(m.m_iWndMsg, 0));
	}
}
