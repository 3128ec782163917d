using System;

/// <summary>The 3D view's models.</summary>
internal partial class MainCanvas
{
	public GLWindow m_gl = new GLWindow();

	/// <summary>Creates the models of the 3D view for the current map. Rail units, z up.</summary>
	public void init3D()
	{
		int i;
		int n;
		int[] v = null;

		m_trans = new Transform();
		m_tug.m_g3 = new Graphics3D();
		m_prSea = createPrimitive(new int[] { 4, -2048, -2048, -1, 14336, -2048, -1, 14336, 14336, -1, -2048, 14336, -1 }, getTileColor(3), 4);
		// createNormalArray's fixed point overflows on a face this large.
		m_prSea.getNormalArray()[2] = 4096;
		m_praGround = new Primitive[576];
		for(n = 0; n < 576; n++) {
			m_praGround[n] = new Primitive(4, 2560, 64);
			v = m_praGround[n].getVertexArray();
			// Vertex i: cell i/4 of the chunk (8 a row), corner i%4 counter-clockwise from (0, 0).
			for(i = 0; i < 256; i++) {
				v[i*3] = (n%24*8 + i/4%8 + (i+1)%4/2) * 64;
				v[i*3+1] = (n/24*8 + i/32 + i%4/2) * 64;
			}
			createNormalArray(m_praGround[n]);
		}
		for(i = 0; i < 192*192; i++)	setMapTyp3D(i/192, i%192);
		m_praBuilding = new Primitive[48];
		m_graBuilding = new Group[24];
		for(i = 0; i < 24; i++)	m_graBuilding[i] = createGroup_main(i, createBox(-20, -20, 20, 20, 8 + i%12*8), getTileColor(i+7));
		m_prPlatform = createPrimitive(createBox(-28, -28, 28, 28, 6), 0xC0C0C0, 4);
		m_prTrain = createPrimitive(createBox(-16, -8, 16, 8, 12), 0x808080, 4);
		m_prRail = createPrimitive(createBox(-32, -3, 32, 3, 2), 0xFFFFFF, 4);
		m_prSelectRegion = createPrimitive(createBox(0, 0, 64, 64, 2), 0xFFFF00, 4);
		m_prArrow = createPrimitive(new int[] { 3, 40, 0, 16, -16, 20, 16, -16, -20, 16 }, 0xFFFF00, 3);
		m_prCursorP = new Primitive(3, 2560, 1);
		m_prCursorP.getColorArray()[0] = 0xFFFF00;
		m_prCursorW = new Primitive(2, 2560, 12);
		for(i = 0; i < 12; i++)	m_prCursorW.getColorArray()[i] = 0xFFFFFF;
	}

	/// <summary>Shape records of a box standing on z = 0 over (x0, y0)-(x1, y1), h high: the top
	/// and the four sides, each counter-clockwise seen from outside.</summary>
	public int[] createBox(int x0, int y0, int x1, int y1, int h)
	{
		int[] c = { x0, y0, x1, y0, x1, y1, x0, y1, x0, y0 };
		int[] r = new int[65];
		int i;
		int j;

		for(i = 0; i < 5; i++)	r[i*13] = 4;
		for(i = 0; i < 4; i++) {
			for(j = 0; j < 2; j++) {
				r[i*3+1+j] = c[i*2+j];
				r[i*13+14+j] = c[i*2+j];
				r[i*13+17+j] = c[i*2+2+j];
				r[i*13+20+j] = c[i*2+2+j];
				r[i*13+23+j] = c[i*2+j];
			}
			r[i*3+3] = h;
			r[i*13+22] = h;
			r[i*13+25] = h;
		}
		return r;
	}

	/// <summary>Recolours the cell's ground quad when the models exist.</summary>
	public void setMapTyp3D(int y, int x)
	{
		if(m_praGround == null)	return;
		m_praGround[y/8*24 + x/8].getColorArray()[y%8*8 + x%8] = getTileColor(getMapTyp(y, x));
	}
}
