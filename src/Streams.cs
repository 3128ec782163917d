/*
 * Reads and writes big-endian integers over a Stream, and sends an HTTP POST whose body is
 * buffered in memory. Each writer emits the high half first by calling the next smaller writer
 * twice, and each reader reassembles the value in the same order. HttpConnection collects the body
 * until connect sends it and stores the whole answer. openInputStream then gives a fresh reader
 * over that answer, so it needs connect to have run first.
 */
using System;
using System.IO;
using System.Net;

/// <summary>Big-endian writer.</summary>
internal class DataOutputStream
{
	private Stream m_s;

	public DataOutputStream(Stream s)
	{
		m_s = s;
	}

	public void writeByte(int v)
	{
		m_s.WriteByte((byte)v);
	}

	public void writeShort(int v)
	{
		writeByte(v >> 8);
		// The cast in writeByte keeps only the low 8 bits, so writeShort(0x1234) writes 0x12 then
		// 0x34.
		writeByte(v);
	}

	public void writeInt(int v)
	{
		writeShort(v >> 16);
		writeShort(v);
	}

	public void writeLong(long v)
	{
		writeInt((int)(v >> 32));
		writeInt((int)v);
	}

	public void close()
	{
		m_s.Close();
	}
}

/// <summary>Big-endian reader; throws at the end of the data.</summary>
internal class DataInputStream
{
	private Stream m_s;

	public DataInputStream(Stream s)
	{
		m_s = s;
	}

	public sbyte readByte()
	{
		int b = m_s.ReadByte();

		if(b < 0)	throw new EndOfStreamException();
		return (sbyte)b;
	}

	public short readShort()
	{
		// C# evaluates the left readByte first, so it is the high byte. The masks stop a negative
		// sbyte from sign-extending: bytes 0xFF, 0x01 give 0xFF01, which becomes -255 as a short.
		return (short)((readByte() & 0xFF) << 8 | (readByte() & 0xFF));
	}

	public int readInt()
	{
		return (readShort() & 0xFFFF) << 16 | (readShort() & 0xFFFF);
	}

	public long readLong()
	{
		// Without the mask, a negative low half would fill the upper 32 bits with ones.
		return (long)readInt() << 32 | (readInt() & 0xFFFFFFFFL);
	}

	public void close()
	{
		m_s.Close();
	}
}

internal class InputStream
{
	private Stream m_s;

	public InputStream(Stream s)
	{
		m_s = s;
	}

	/// <summary>The count read, or -1 at the end.</summary>
	public int read(sbyte[] b)
	{
		int n = m_s.Read((byte[])(Array)b, 0, b.Length);

		// Stream.Read returns 0 at the end of the data. An empty buffer also reads 0, so that case
		// returns 0 rather than -1.
		if(n == 0 && b.Length > 0)	return -1;
		return n;
	}

	public void close()
	{
		m_s.Close();
	}
}

/// <summary>A POST: the body is written to openOutputStream, connect sends it and reads the
/// answer, throwing when it fails or its status is not 2xx.</summary>
internal class HttpConnection
{
	private string m_url;
	private MemoryStream m_out = new MemoryStream();
	private byte[] m_in;

	public HttpConnection(J_String url)
	{
		m_url = url.ToString();
	}

	public Stream openOutputStream()
	{
		return m_out;
	}

	public void connect()
	{
		HttpWebRequest r = (HttpWebRequest)WebRequest.Create(m_url);
		// ToArray copies the whole buffer whatever the stream's position.
		byte[] b = m_out.ToArray();
		MemoryStream m = new MemoryStream();

		r.Method = "POST";
		r.ContentType = "application/x-www-form-urlencoded";
		r.ContentLength = b.Length;
		// The 10000 ms timeout covers GetRequestStream and GetResponse. GetResponse throws a
		// WebException for error statuses.
		r.Timeout = 10000;
		using(Stream s = r.GetRequestStream())	s.Write(b, 0, b.Length);
		using(WebResponse a = r.GetResponse())	a.GetResponseStream().CopyTo(m);
		m_in = m.ToArray();
	}

	public InputStream openInputStream()
	{
		// m_in is set only by connect, so connect must come first.
		return new InputStream(new MemoryStream(m_in));
	}

	public void close()
	{
	}
}
