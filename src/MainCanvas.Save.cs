/*
 * Saves the game state to a numbered slot file or sends it to the server as a score entry, and
 * loads a slot back. getSaveAry pairs each state array with its name, and saveGame writes every
 * pair with SPWrite in that order, either to a file or after the header line that openPost puts in
 * an HTTP body. loadGame reads the pairs back in the same order with SPRead, then passes them to
 * setSaveAry and startPlay. login and entry both go through openPost and saveGameNet_read_close,
 * and they turn any exception into a result of 0.
 */
using System;
using System.Configuration;
using System.IO;

/// <summary>Saves, loads, the login and the score entry.</summary>
internal partial class MainCanvas
{
	/// <summary>The game server's URL, the `server` setting of App.config.</summary>
	public string m_sServer = ConfigurationManager.AppSettings["server"];

	/// <summary>The 49 entries of a save in the order of setSaveAry.</summary>
	public MTP[] getSaveAry()
	{
		// saveGame writes and loadGame reads the entries in exactly this order, so both must use
		// this same list. Adding, removing or moving an entry changes the layout of the save
		// files.
		return new MTP[] {
			new MTP(new J_String("m_sba"), m_sba),
			new MTP(new J_String("m_swa"), m_swa),
			new MTP(new J_String("m_sdwa"), m_sdwa),
			new MTP(new J_String("m_la"), m_la),
			new MTP(new J_String("m_sbaMapTyp"), m_sbaMapTyp),
			new MTP(new J_String("m_sbaMapPrm"), m_sbaMapPrm),
			new MTP(new J_String("m_sbaMapPr2"), m_sbaMapPr2),
			new MTP(new J_String("m_sbaMapVal"), m_sbaMapVal),
			new MTP(new J_String("Bunki.m_sbaDia"), Bunki.m_sbaDia),
			new MTP(new J_String("Bunki.m_y"), Bunki.m_y),
			new MTP(new J_String("Bunki.m_x"), Bunki.m_x),
			new MTP(new J_String("Bunki.m_my"), Bunki.m_my),
			new MTP(new J_String("Bunki.m_mx"), Bunki.m_mx),
			new MTP(new J_String("RndMap"), RndMap),
			new MTP(new J_String("Station.m_Y"), Station.m_Y),
			new MTP(new J_String("Station.m_X"), Station.m_X),
			new MTP(new J_String("Station.m_PDH"), Station.m_PDH),
			new MTP(new J_String("Station.m_PDO"), Station.m_PDO),
			new MTP(new J_String("Station.m_PLM"), Station.m_PLM),
			new MTP(new J_String("Station.m_PTM"), Station.m_PTM),
			new MTP(new J_String("Station.m_aSS"), Station.m_aSS),
			new MTP(new J_String("Train.m_n"), Train.m_n),
			new MTP(new J_String("Train.m_aRN"), Train.m_aRN),
			new MTP(new J_String("Train.m_aRP"), Train.m_aRP),
			new MTP(new J_String("Train.m_NF"), Train.m_NF),
			new MTP(new J_String("Train.m_NP"), Train.m_NP),
			new MTP(new J_String("Train.m_aPaH"), Train.m_aPaH),
			new MTP(new J_String("Train.m_aPaO"), Train.m_aPaO),
			new MTP(new J_String("Train.m_SP"), Train.m_SP),
			new MTP(new J_String("Train.m_Typ"), Train.m_Typ),
			new MTP(new J_String("Train.m_Clr"), Train.m_Clr),
			new MTP(new J_String("Train.m_IncomeD"), Train.m_IncomeD),
			new MTP(new J_String("Train.m_IncomeM"), Train.m_IncomeM),
			new MTP(new J_String("Train.m_IncomeY"), Train.m_IncomeY),
			new MTP(new J_String("Train.m_aMY"), Train.m_aMY),
			new MTP(new J_String("Train.m_aMX"), Train.m_aMX),
			new MTP(new J_String("Train.m_aRY"), Train.m_aRY),
			new MTP(new J_String("Train.m_aRX"), Train.m_aRX),
			new MTP(new J_String("BuyTrainClr"), BuyTrainClr),
			new MTP(new J_String("Rail.m_iFY"), Rail.m_iFY),
			new MTP(new J_String("Rail.m_iFX"), Rail.m_iFX),
			new MTP(new J_String("Rail.m_iTY"), Rail.m_iTY),
			new MTP(new J_String("Rail.m_iTX"), Rail.m_iTX),
			new MTP(new J_String("Form.m_station"), Form.m_station),
			new MTP(new J_String("Form.m_rail"), Form.m_rail),
			new MTP(new J_String("Form.m_rp"), Form.m_rp),
			new MTP(new J_String("Form.m_DD"), Form.m_DD),
			new MTP(new J_String("Form.m_my"), Form.m_my),
			new MTP(new J_String("Form.m_mx"), Form.m_mx)
		};
	}

	/// <summary>A request to the server whose body begins with the getPostHed line of cmd
	/// (0-terminated).</summary>
	public unsafe HttpConnection openPost(string cmd, J_String prm)
	{
		HttpConnection hc = new HttpConnection(new J_String(m_sServer));
		J_String h = null;

		// fixed pins both byte arrays so that getPostHed can take pointers to them. The pointers
		// are valid only inside this statement. Callers pass cmd with a trailing "\0".
		fixed(sbyte* p = new J_String("train\0").getBytes(), q = new J_String(cmd).getBytes())	getPostHed(ref h, p, q, prm);
		// The header line goes into the connection's in-memory body before the connection is
		// returned. Callers then append their own data to it, as saveGame does with a newline and
		// the save entries.
		writeDOS(new DataOutputStream(hc.openOutputStream()), h.getBytes());
		return hc;
	}

	/// <summary>net 0: to save&lt;slot&gt;.dat; net 1: the score entry to the server (throws when it fails).</summary>
	public void saveGame(int slot, int net)
	{
		MTP[] a = getSaveAry();
		HttpConnection hc = null;
		DataOutputStream dos;
		int i;

		if(net == 0)	dos = new DataOutputStream(File.Create("save" + slot + ".dat"));
		else {
			// prm is the sum m_la[1] + m_la[3] as decimal text. entry stores the same sum in
			// m_la[4] once the send succeeds.
			hc = openPost("entry\0", new J_String((m_la[1] + m_la[3]).ToString()));
			dos = new DataOutputStream(hc.openOutputStream());
			// The newline ends the text header line, so the binary entries follow it.
			dos.writeByte('\n');
		}
		// slot is used only for the file name, so the value 2 that entry passes has no effect on
		// the network path.
		for(i = 0; i < a.Length; i++)	SPWrite(dos, a[i]);
		if(net == 0) {
			dos.close();
			// Only a local save records m_la[0] in m_lSaveDT, and only after the file has been
			// closed.
			m_lSaveDT = m_la[0];
		}
		else	saveGameNet_read_close(hc);
	}

	/// <summary>1 loaded, 0 no save or one cut short.</summary>
	public int loadGame(int slot)
	{
		MTP[] a = getSaveAry();
		DataInputStream dis;
		int i;

		// With no file, 0 is returned and the game state is not touched.
		if(!File.Exists("save" + slot + ".dat"))	return 0;
		dis = new DataInputStream(File.OpenRead("save" + slot + ".dat"));
		try {
			for(i = 0; i < a.Length; i++)	SPRead(dis, a[i]);
		} catch(Exception) {
			return 0;
		} finally {
			dis.close();
		}
		setSaveAry(a);
		startPlay();
		return 1;
	}

	/// <summary>1 when the server accepted the ID and password.</summary>
	public int login()
	{
		try {
			// The login body is only the header line with an empty prm. Any exception counts as a
			// rejection, so m_bLogin is set only on success.
			saveGameNet_read_close(openPost("login\0", new J_String()));
		} catch(Exception) {
			return 0;
		}
		m_bLogin = 1;
		return 1;
	}

	/// <summary>1 when the score was entered.</summary>
	public int entry()
	{
		try {
			saveGame(2, 1);
		} catch(Exception) {
			return 0;
		}
		// m_la[4] is set only after saveGame returned without throwing.
		m_la[4] = m_la[1] + m_la[3];
		return 1;
	}
}
