/// <summary>One named array of a save: exactly one of sb, sw, sdw, sqw is set.</summary>
internal class MTP
{
	public J_String m_sName;
	public sbyte[] sb;
	public short[] sw;
	public int[] sdw;
	public long[] sqw;

	public MTP(J_String s, sbyte[] a)
	{
		m_sName = s;
		sb = a;
	}

	public MTP(J_String s, short[] a)
	{
		m_sName = s;
		sw = a;
	}

	public MTP(J_String s, int[] a)
	{
		m_sName = s;
		sdw = a;
	}

	public MTP(J_String s, long[] a)
	{
		m_sName = s;
		sqw = a;
	}

	/// <summary>The array's bytes.</summary>
	public int size()
	{
		if(sb != null)	return sb.Length;
		if(sw != null)	return sw.Length * 2;
		if(sdw != null)	return sdw.Length * 4;
		return sqw.Length * 8;
	}
}
