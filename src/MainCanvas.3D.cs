using System;

/// <summary>The 3D view's models.</summary>
internal partial class MainCanvas
{
	public GLWindow m_gl = new GLWindow();

	/// <summary>Creates the models of the 3D view for the current map.</summary>
	public void init3D()
	{
	}

	/// <summary>Recolours the cell's ground quad when the models exist.</summary>
	public void setMapTyp3D(int y, int x)
	{
	}
}
