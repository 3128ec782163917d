/*
 * Saves a game holding rails, a branch bit, stations, bought land and two placed trains, then
 * loads it into a fresh canvas and again from the start menu. Also checks auto-save and loading
 * when no file exists. Saves are saveN.dat files in the working directory, and the tests delete
 * them.
 */
using System.IO;
using Xunit;

public class SaveTests
{
	const int S = Play.SELECT, D = Play.DOWN, C = Play.CANCEL;

	[Fact]
	public void SavedGameComesBackAfterANewGame()
	{
		MainCanvas m = Play.newGame();

		m.m_sba[5] = 0;
		for(int y = 90; y < 112; y++)	for(int x = 70; x < 110; x++)	m.setMapTyp(y, x, 2);
		Play.advance(m, 90000000);
		Play.rail(m, 6432, 5120, 6432, 6400);
		Play.rail(m, 6432, 5760, 6560, 6016);
		m.setABit(Bunki.m_sbaDia, 5, 1);
		for(int x = 82; x < 98; x += 15)	Play.station(m, 101, x);
		Form.m_DD[3] = 0;
		m.m_iFY = 110;
		m.m_iFX = 70;
		m.m_swa[1] = 111;
		m.m_swa[2] = 72;
		m.buyTochi();
		m.m_swa[1] = m.m_swa[2] = 96;
		for(int i = 0; i < 2; i++) {
			m.m_iTrainC = i;
			m.buyTrain();
			// In Train, 18,432,000,000 U is 64 rail units of 288,000,000 U, one cell, so the heads
			// stand one and five cells along rail 0.
			Train.arrange(i, 0, 18432000000L * (1 + i * 4), 0);
		}
		Play.advance(m, 60000);
		m.saveGame(0, 0);
		long[] rp = (long[])Train.m_aRP.Clone();
		long[] la = (long[])m.m_la.Clone();
		int[] sd = (int[])m.m_sdwa.Clone();

		MainCanvas n = Play.newGame();
		Play.function(n, 6);
		Play.press(n, S, D, S);
		Assert.Equal(10, n.m_iState);
		Assert.Equal(la, n.m_la);
		Assert.Equal(sd, n.m_sdwa);
		Assert.Equal(m.m_sbaMapTyp, n.m_sbaMapTyp);
		// Train positions are static, so after loading they must equal the saved ones and not
		// those of the new game.
		Assert.Equal(rp, Train.m_aRP);
		Assert.Equal(6016, Rail.m_iTX[Rail.size() - 1]);
		Assert.Equal(1, n.toASBFromABit(Bunki.m_sbaDia, 0, 18)[5]);
		Assert.Equal(2, Form.m_station.Length);
		n.saveGame(1, 0);
		// Saving the loaded game again must give identical bytes.
		Assert.Equal(File.ReadAllBytes("save0.dat"), File.ReadAllBytes("save1.dat"));
		n.run();
		Play.advance(n, 70000);
		// Once the clock runs, both heads must leave their loaded positions.
		Assert.NotEqual(rp[0], Train.m_aRP[0]);
		Assert.NotEqual(rp[2], Train.m_aRP[2]);
		// Loaded at the program's start: the map takes the keys, select opens Cmd.
		MainCanvas f = Play.start();
		Play.press(f, S, D, S, 0);
		Play.paint(f);
		Play.press(f, S);
		Assert.Equal(1, f.m_bCmd);
		File.Delete("save0.dat");
		File.Delete("save1.dat");
	}

	[Fact]
	public void BuildingARailAutoSavesWhenOn()
	{
		MainCanvas m = Play.newGame();

		for(int y = 90; y < 100; y++)	for(int x = 90; x < 110; x++)	m.setMapTyp(y, x, 2);
		File.Delete("save2.dat");
		// Auto-save is on after newGame, so building this rail writes save2.dat.
		Play.press(m, S, S, S, Play.UP, S, Play.RIGHT, Play.RIGHT, S, S);
		Assert.True(File.Exists("save2.dat"));
		File.Delete("save2.dat");
		Play.press(m, C, C);
		Play.function(m, 3);
		Assert.Equal("Auto save off", Play.text(m.m_iWndMsg, 0));
		// With auto-save off, the second rail is built but no file appears.
		Play.press(m, S, S, S, S, Play.RIGHT, Play.RIGHT, S, S);
		Assert.Equal(2, Rail.size());
		Assert.False(File.Exists("save2.dat"));
	}

	[Fact]
	public void LoadWithNoSaveStaysOnTheMenu()
	{
		MainCanvas m = Play.start();

		File.Delete("save0.dat");
		Play.press(m, S, D, S);
		Assert.Equal(3, m.m_iState);
		Assert.Equal("No save data", Play.text(m.m_iWndMsg, 0));
	}
}
