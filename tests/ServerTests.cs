/*
 * Starts a Python stub server once per test class in a fresh temp folder, then runs the game's
 * login and score-entry flows against it and against a port where no server is started.
 * ServerFixture picks a free loopback port and launches the script with the temp folder as its
 * working directory. It waits until the port accepts connections, and on Dispose it kills the
 * process and deletes the folder. Each test drives MainCanvas with Play key presses, points
 * m_sServer at the live or dead URL, and checks the message windows, login state and the files
 * under entries/ in that folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

/// <summary>stubs/server.py on a free port in a temp working folder.</summary>
public class ServerFixture : IDisposable
{
	/// <summary>
	/// A random name under the temp path; the constructor creates it and Dispose removes it with
	/// everything in it.
	/// </summary>
	public string m_sDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	public string m_sUrl;
	/// <summary>
	/// A URL on a second free port where no process is started, which the tests use for the failure
	/// paths.
	/// </summary>
	public string m_sDead;
	Process m_p;

	static int freePort()
	{
		// Binding port 0 makes the OS pick an unused port; the listener is stopped at once so the
		// server can bind it.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);

		l.Start();
		int p = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return p;
	}

	public ServerFixture()
	{
		// r starts at the test binaries' folder, and the loop below climbs through its parents
		// until one holds stubs/server.py.
		string r = AppDomain.CurrentDomain.BaseDirectory;
		int p = freePort();

		while(!File.Exists(Path.Combine(r, "stubs/server.py")))	r = Path.GetDirectoryName(r);
		Directory.CreateDirectory(m_sDir);
		// The port is the script's only argument, and the working directory is m_sDir, so the
		// tests look for its output files there.
		m_p = Process.Start(new ProcessStartInfo("python3", "\"" + r + "/stubs/server.py\" " + p) { WorkingDirectory = m_sDir, UseShellExecute = false, RedirectStandardError = true });
		m_sUrl = "http://127.0.0.1:" + p + "/";
		m_sDead = "http://127.0.0.1:" + freePort() + "/";
		// Polls up to 100 times, 50 ms apart (about 5 s), until a TCP connect succeeds; if none
		// does, the constructor still returns.
		for(int i = 0; i < 100; i++) {
			try { new TcpClient("127.0.0.1", p).Close(); return; } catch(SocketException) { System.Threading.Thread.Sleep(50); }
		}
	}

	public void Dispose()
	{
		// The process is killed and awaited before the folder is deleted.
		m_p.Kill();
		m_p.WaitForExit();
		Directory.Delete(m_sDir, true);
	}
}

public class ServerTests : IClassFixture<ServerFixture>
{
	ServerFixture m_f;

	public ServerTests(ServerFixture f)
	{
		m_f = f;
	}

	/// <summary>Other, Login, types the ID and the password, Yes.</summary>
	static MainCanvas login(string url, string id, string pass)
	{
		MainCanvas m = Play.start();
		string[] t = { id, pass };
		int k = 0;

		m.m_sServer = url;
		// Text input is answered from t in call order: the first prompt gets the ID, the second
		// the password.
		m.m_fnIME = s => new J_String(t[k++]);
		Play.press(m, Play.DOWN, Play.SELECT, Play.SELECT, Play.UP, Play.UP, Play.SELECT, 0, Play.DOWN, Play.SELECT, 0, Play.DOWN, Play.SELECT);
		// After the login exchange the game is back in state 2, the title menu.
		Assert.Equal(2, m.m_iState);
		return m;
	}

	[Fact]
	public void LoginIsAcceptedOrRefused()
	{
		MainCanvas m = login(m_f.m_sUrl, "ann", "pw");

		Assert.Equal("Logged in", Play.text(m.m_iWndMsg, 0));
		Assert.Equal("ann", m.toString(m.LoginID).ToString());
		Assert.Equal(1, m.m_bLogin);
		// An empty password is refused by the stub with the same message as an unreachable server.
		m = login(m_f.m_sUrl, "ann", "");
		Assert.Equal("Login failed", Play.text(m.m_iWndMsg, 0));
		Assert.Equal(0, m.m_bLogin);
		m = login(m_f.m_sDead, "ann", "pw");
		Assert.Equal("Login failed", Play.text(m.m_iWndMsg, 0));
	}

	/// <summary>A new game driven to its end, Yes, Send.</summary>
	static MainCanvas send(string url)
	{
		MainCanvas m = Play.newGame();

		m.m_sServer = url;
		m.setSByteA(m.LoginID, new J_String("bob"));
		m.setSByteA(m.LoginPass, new J_String("pw"));
		// The counter starts one below 165542400000, so the run loop stops once the state leaves
		// 11 or the counter reaches that value.
		m.m_la[0] = 165542400000L - 1;
		while(m.m_iState == 11 && m.m_la[0] < 165542400000L)	m.run();
		Assert.Equal(12, m.m_iState);
		Assert.Equal("Fund + assets 1,000,000", Play.text(m.m_iWndRank, 0));
		Play.press(m, Play.SELECT);
		Assert.Equal(13, m.m_iState);
		Play.press(m, Play.SELECT);
		Assert.Equal(15, m.m_iState);
		return m;
	}

	[Fact]
	public void EntrySendsTheScoreAndTheSave()
	{
		MainCanvas m = send(m_f.m_sUrl);

		Assert.Equal("Entry sent", Play.text(m.m_iWndRankResultMain, 0));
		Assert.Equal(1000000, m.m_la[4]);
		Assert.Equal("bob 1000000\n", File.ReadAllText(Path.Combine(m_f.m_sDir, "entries/scores.txt")));
		// m_la[4] is zeroed before the local save to slot 3, so save3.dat can match the uploaded
		// bob.dat byte for byte.
		m.m_la[4] = 0;
		m.saveGame(3, 0);
		Assert.Equal(File.ReadAllBytes("save3.dat"), File.ReadAllBytes(Path.Combine(m_f.m_sDir, "entries/bob.dat")));
		// save3.dat is written to the test process's current folder, so it is deleted here.
		File.Delete("save3.dat");
		m = send(m_f.m_sDead);
		Assert.Equal("Sending failed", Play.text(m.m_iWndRankResultMain, 0));
		// A failed send leaves m_la[4] at 0.
		Assert.Equal(0, m.m_la[4]);
	}
}
