// Stand-in for OpenGL: the calls that putMap3D makes do nothing.
using System;

internal static partial class Module1
{
	public static IntPtr g_hRC;

	public static bool wglMakeCurrent(IntPtr hDC, IntPtr hRC)
	{
		return true;
	}

	public static void glClear(uint mask)
	{
	}

	public static void glLoadIdentity()
	{
	}
}

/// <summary>The OpenGL window of the 3D view: its device context.</summary>
internal class GLWindow
{
	public IntPtr m_hDC;
}
