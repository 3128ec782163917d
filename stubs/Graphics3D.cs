// Stand-in for the 3D API and its renderer: it draws nothing. Graphics3D counts the objects handed
// to it since the last flush; Primitive holds real vertex, colour and normal arrays; normalize
// and Vector3D.cross compute for real.
using System;

internal class Graphics3D
{
	public int m_iCount;
	/// <summary>The objects handed over before the last flushBuffer.</summary>
	public int m_iRendered;

	public void setParallelView(int w, int h)
	{
	}

	public void setTransform(Transform t)
	{
	}

	public void addLight(Light l, Transform t)
	{
	}

	public void renderObject3D(object o, Transform t)
	{
		m_iCount++;
	}

	public void flushBuffer()
	{
		m_iRendered = m_iCount;
		m_iCount = 0;
	}
}

/// <summary>type 1 point, 2 line, 3 triangle, 4 quad; n primitives.</summary>
internal class Primitive
{
	private int m_iType;
	private int[] m_iaVertex;
	private int[] m_iaColor;
	private int[] m_iaNormal;

	public Primitive(int type, int attr, int n)
	{
		m_iType = type;
		m_iaVertex = new int[n * type * 3];
		m_iaColor = new int[n];
		m_iaNormal = new int[n * 3];
	}

	public int getPrimitiveType()
	{
		return m_iType;
	}

	public int size()
	{
		return m_iaColor.Length;
	}

	public int[] getVertexArray()
	{
		return m_iaVertex;
	}

	public int[] getColorArray()
	{
		return m_iaColor;
	}

	public int[] getNormalArray()
	{
		return m_iaNormal;
	}

	/// <summary>Scales a[i..i+2] to the length 4096.</summary>
	public static void normalize(int[] a, int i)
	{
		double l = System.Math.Sqrt((double)a[i] * a[i] + (double)a[i+1] * a[i+1] + (double)a[i+2] * a[i+2]);

		if(l == 0)	return;
		a[i]   = (int)System.Math.Round(a[i]   * 4096d / l);
		a[i+1] = (int)System.Math.Round(a[i+1] * 4096d / l);
		a[i+2] = (int)System.Math.Round(a[i+2] * 4096d / l);
	}
}

internal class Group
{
	public System.Collections.Generic.List<object> m_elements = new System.Collections.Generic.List<object>();

	public void addElement(object o)
	{
		m_elements.Add(o);
	}
}

internal class Transform
{
	public void lookAt(Vector3D pos, Vector3D look, Vector3D up)
	{
	}

	public void translate(float x, float y, float z)
	{
	}

	public void rotate(float x, float y, float z, float degrees)
	{
	}

	public void scale(float x, float y, float z)
	{
	}
}

internal class Light
{
	public void setMode(int m)
	{
	}

	public void setColor(int c)
	{
	}

	public void setIntensity(float f)
	{
	}

	public void setVector(Vector3D v)
	{
	}
}

internal class Vector3D
{
	private float m_x, m_y, m_z;

	public Vector3D(float x, float y, float z)
	{
		m_x = x;
		m_y = y;
		m_z = z;
	}

	public float getX()
	{
		return m_x;
	}

	public float getY()
	{
		return m_y;
	}

	public float getZ()
	{
		return m_z;
	}

	/// <summary>this = this x v.</summary>
	public void cross(Vector3D v)
	{
		float x = m_y * v.m_z - m_z * v.m_y;
		float y = m_z * v.m_x - m_x * v.m_z;

		m_z = m_x * v.m_y - m_y * v.m_x;
		m_x = x;
		m_y = y;
	}
}
