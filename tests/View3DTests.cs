/*
 * Builds a small scene with ground, two map objects, a rail, a station and one placed train. Key
 * 0x400 switches to the 3D view, and the menu switches back. The tests check the renderer's object
 * count and colours, that leaving 3D restores the 2D frame, and how the cursor moves in 3D. A
 * second test checks the normals createPrimitive produces in fixed point with 4096 as one.
 */
using System.Drawing;
using Xunit;

public class View3DTests
{
	static Bitmap paint(MainCanvas m)
	{
		// 480 pixels wide and 640 high.
		Bitmap b = new Bitmap(480, 640);

		m.paint(new Graphics(b));
		return b;
	}

	[Fact]
	public void StarAndFunctionSwitchTheViewAndTheFrameRendersTheMap()
	{
		MainCanvas m = Play.newGame();
		Bitmap a;
		Bitmap b;
		int y;
		int x;

		for(y = 80; y < 112; y++) {
			for(x = 80; x < 112; x++)	m.setMapTyp(y, x, 2);
		}
		m.m_sba[5] = 0;
		m.setMapTyp(90, 100, 30);
		m.setMapTyp(100, 90, 7);
		// Lays the rail along the middle of row 97, from the left edge of column 94 to that of
		// column 98.
		m.m_iFY = m.m_swa[3] = 97*64 + 32;
		m.m_iFX = 94*64;
		m.m_swa[4] = 98*64;
		m.constructRail();
		m.m_iFY = -1;
		Train.resize(2);
		Train.m_Clr[0] = 0xFF0000;
		Train.arrange(0, 0, 36864000000L, 0);
		// Station > Build at the cursor cell (96, 96), Yes.
		Play.press(m, Play.SELECT, Play.DOWN, Play.SELECT, Play.SELECT, Play.SELECT, Play.SELECT);
		Assert.Equal(6, m.getMapTyp(96, 96));
		a = paint(m);
		Play.press(m, 0x400);
		Assert.Equal(1, m.m_sba[6]);
		Play.paint(m);
		// The sea, 4x4 ground chunks around the cursor, 2 buildings, the station, the train, the
		// rail, the cursor's 2 parts.
		Assert.Equal(24, m.m_tug.m_g3.m_iRendered);
		// m_praGround holds 24 entries per row; 12*24 + 12 is row 12, column 12.
		Assert.Equal(0xE04040, m.m_praGround[12*24 + 12].getColorArray()[0]);
		Assert.Equal(new int[] { 0xFF0000, 0xFF0000, 0xFF0000, 0xFF0000, 0xFF0000 }, m.m_prTrain.getColorArray());

		Play.press(m, Play.CANCEL, Play.SELECT, Play.DOWN, Play.DOWN, Play.DOWN, Play.DOWN, Play.SELECT, Play.DOWN, Play.DOWN, Play.DOWN, Play.DOWN, Play.SELECT);
		Assert.Equal(0, m.m_sba[6]);
		b = paint(m);
		// After leaving 3D, row 320 of the frame matches the frame painted before entering it.
		for(x = 0; x < 480; x++)	Assert.Equal(a.GetPixel(x, 320), b.GetPixel(x, 320));

		Play.press(m, 0x400);
		MainCanvas.m_sbaKey[0] = 1;
		m.checkCursorKeyM(100);
		// Key 0 moves both coordinates by 8 per ms: 800 in 100 ms takes 154400, the middle of cell
		// 96, to 155200, the start of cell 97.
		Assert.Equal(96*1600 + 800 + 4*100*2, m.m_sdwa[12]);
		Assert.Equal(96*1600 + 800 + 4*100*2, m.m_sdwa[13]);
		Assert.Equal(97, m.m_swa[1]);
		// A very long step stops at 192*1600 - 1, the last unit of cell 191.
		m.checkCursorKeyM(100000);
		Assert.Equal(192*1600 - 1, m.m_sdwa[12]);
		Assert.Equal(191, m.m_swa[2]);
	}

	[Fact]
	public void FaceNormalsPointOutOfTheModels()
	{
		MainCanvas m = Play.newGame();
		// The face (0,0,0), (3,0,0), (0,3,4) has cross product (0,-12,9), of length 15, so its
		// normal is (0,-0.8,0.6); times 4096 that rounds to (0,-3277,2458).
		Primitive p = m.createPrimitive(new int[] { 4, 0, 0, 0, 64, 0, 0, 64, 64, 0, 0, 64, 0, 3, 0, 0, 0, 3, 0, 0, 0, 3, 4 }, 5, 3);

		Assert.Equal(1, p.size());
		Assert.Equal(new int[] { 0, 0, 0, 3, 0, 0, 0, 3, 4 }, p.getVertexArray());
		Assert.Equal(new int[] { 0, -3277, 2458 }, p.getNormalArray());
		// Each train face normal is a unit axis scaled to 4096.
		Assert.Equal(new int[] { 0, 0, 4096, 0, -4096, 0, 4096, 0, 0, 0, 4096, 0, -4096, 0, 0 }, m.m_prTrain.getNormalArray());
		Assert.Equal(new int[] { 0, 0, 4096 }, m.m_prSea.getNormalArray());
	}
}
