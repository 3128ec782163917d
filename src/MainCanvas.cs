/*
 * Holds the state and per-frame logic of a rail-network simulation on a 192 by 192 cell map whose
 * layers are flat sbyte arrays indexed y*192+x, with scalar settings packed into m_sba, m_swa,
 * m_sdwa and m_la. Each frame m_scanKey turns keypad bits into per-key press states, which the
 * checkCursorKey, checkWndKey and checkYesNoKey methods turn into cursor moves and menu results.
 * nextFrame advances the clock m_la[0] in chunks that never cross an hour, so renewPassenger and
 * develop run once per game hour. Construction and trading methods change the shared Station,
 * Train, Rail, Form and Bunki tables and route all money through addFund. paint draws by m_iState,
 * putMap3D renders the map in 3D from the same state, and the save helpers write and read
 * length-prefixed arrays that setSaveAry binds back to fields in a fixed order.
 */
using System;

internal partial class MainCanvas : Canvas
{
	public DJFont m_fontM;
	public DJFont m_fontS;
	public DJFont m_fontT;
	/// <summary>
	/// State of RND_get: each call uses and then increments RND_count, and once it leaves 1..2047
	/// it restarts at 1 and RND_type moves on by one.
	/// </summary>
	public int RND_type, RND_count;
	public int m_iState;
	public int m_iWndBG;
	public int m_iWndTitleBG;
	public int m_iWndTitleMenu;
	public int m_iWndTitleHajime;
	public int m_iWndTitleSonotaA;
	public int m_iWndTitleSonotaB;
	public int m_iWndTitleLogin;
	public int m_iWndCmd;
	public int m_iWndCRail;
	public int m_iWndCTrain;
	public int m_iWndCStation;
	public int m_iWndCTochi;
	public int m_iWndCFunc;
	public int m_iWndCFCBalance;
	public int m_iWndCFCRRate;
	public int m_iWndCFCFont;
	public int m_iWndDate;
	public int m_iWndFund;
	public int m_iWndTime;
	public int m_iWndMsg;
	public int m_iWndCoordinate;
	public int m_iWndPointCmd;
	public int m_iWndFormCmd;
	public int m_iWndStationState;
	public int m_iWndTrainCmd;
	public int m_iWndTrainState;
	public int m_iWndTrainStateB;
	public int m_iWndDiaM;
	public int m_iWndDiaTime;
	public int m_iWndTrainList;
	public int m_iWndRank;
	public int m_iWndYesNo;
	public int m_iWndBuyTrain;
	public int m_iWndEntryMain;
	public int m_iWndEntryCmd;
	public int m_iWndRankResultMain;
	public int m_iWndRankResultCmd;
	public int m_iMsgWait;
	public int m_bRepaint;
	public int m_bPaint;
	public int m_bSend;
	public int m_bLogin;
	/// <summary>
	/// Set to 3 by processIMEEvent; paint draws nothing while it is nonzero.
	/// </summary>
	public static int m_b2IME;
	public static readonly J_String m_sIME = new J_String();
	public J_String m_sNickName;
	public int m_iArrow;
	public int m_bCmd;
	public int m_bCRail;
	public int m_bCStation;
	public int m_bCTrain;
	public int m_bCTochi;
	public int m_bCFunc;
	public int m_bCFCBalance;
	public int m_bCFCRRate;
	public int m_bCFCFont;
	public int m_iCmdNow;
	public int m_bCursorM;
	public int m_bCursorR;
	public int m_iYesNoY;
	public int m_iSubCmdPos;
	public long m_sqwCost;
	public int m_iFY;
	public int m_iFX;
	public int m_iFT;
	public int m_iSY;
	public int m_iDia;
	public int m_bPointDia;
	public int m_bPointCmd;
	public int m_bFormDia;
	public int m_bFormCmd;
	public int m_bTrainCmd;
	public int m_bBuyTrain;
	public int m_bYesNo;
	public int m_bDblClk;
	public int m_iDiaPos;
	public int m_iDiaPF;
	public int m_iDiaPS;
	public int m_iTrainNo;
	public int m_bTrainLock;
	public int m_iTrainC;
	public int m_iTrainS;
	public int m_bTrain;
	public uint m_dwCount;
	public int m_iBeforeHour;
	public int m_iBeforeDay;
	public int m_iBeforeMonth;
	public int m_iBeforeYear;
	public int m_iBuyTrain;
	public int m_iBuyTrainClr;
	/// <summary>
	/// Time base for paint: each paint advances it by at most one getRRate() interval, and it jumps
	/// to the current time when more than ten intervals behind.
	/// </summary>
	public uint m_dwLastRefresh;
	public long m_lSaveDT;
	public int m_iNextCount;
	public int m_iScanKeyCount;
	/// <summary>
	/// When nonzero, paint in state 11 redraws the map even with a command or diagram window open,
	/// then clears it.
	/// </summary>
	public byte m_bPutMap;
	/// <summary>
	/// Filled by putRail in 3D mode; putMap3D draws the planned rail from m_iPutRailFY..TX when
	/// m_iFT is 0.
	/// </summary>
	public byte m_bPutRail3D;
	public int m_iPutRailFY;
	public int m_iPutRailFX;
	public int m_iPutRailTY;
	public int m_iPutRailTX;
	/// <summary>
	/// One flag per map cell, set by selectRegion in 3D mode and rendered by putMap3D.
	/// </summary>
	public sbyte[] m_sbaSelectRegion;
	public Transform m_trans;
	public Primitive m_prCursorW;
	public Primitive m_prCursorP;
	public Primitive m_prArrow;
	public Primitive m_prSelectRegion;
	public Primitive m_prSea;
	public Primitive m_prPlatform;
	public Primitive m_prTrain;
	public Primitive m_prRail;
	public Primitive[] m_praGround;
	public Primitive[] m_praBuilding;
	public Group[] m_graBuilding;

	public int m_iMouseY;
	public int m_iMouseX;
	public int m_iMouseL;
	/// <summary>
	/// Pointer position when the left button went down; isMouseClickL counts a click only if the
	/// pointer is still there.
	/// </summary>
	public int m_iMouseLY;
	public int m_iMouseLX;
	/// <summary>
	/// View centre at the start of a left-button drag; the cursor methods pan relative to it.
	/// </summary>
	public int m_iMouseLRCY;
	public int m_iMouseLRCX;
	public int m_iMouseR;
	public int m_iMouseWheel;
	public int m_bMouseMove;
	public int m_bMouseClick;
	public int m_bCursorMap;
	/// <summary>
	/// Pixels per map cell on screen, computed by renewBlockSize.
	/// </summary>
	public int m_iBlockSize;
	public int m_iDiaSizeY;
	public int m_iDiaSizeX;
	/// <summary>
	/// m_iaKA holds the keypad bit mask of each of the 19 logical keys, m_sbaKey their state (0 up,
	/// 1 just pressed, 2 held, 3 auto-repeat) and m_swaKey their held time in ms, or a non-positive
	/// count of time since release.
	/// </summary>
	public static int[] m_iaKA = new int[19];
	public static sbyte[] m_sbaKey = new sbyte[19];
	public static short[] m_swaKey = new short[19];
	public sbyte[] m_sba;
	/// <summary>
	/// m_swa: [0] zoom step, [1],[2] cursor cell y and x, [3],[4] cursor in rail units (64 per
	/// cell), [5],[6] view centre in rail units. m_sdwa: [0..2] income totals and [6..8] spending
	/// totals kept by addFund, [12],[13] 3D cursor (1600 per cell), [14] develop's position in
	/// RndMap.
	/// </summary>
	public short[] m_swa;
	public int[] m_sdwa;
	/// <summary>
	/// m_la: [0] game clock in ms, [1] fund, [2] running cost summed by advanceTrain_nextCount, [3]
	/// asset value changed by purchases, sales and land values, [4] compared with fund plus assets
	/// in paint state 12.
	/// </summary>
	public long[] m_la;
	/// <summary>
	/// Map layers, each 192*192 cells at index y*192+x: cell type, a per-type parameter, a second
	/// parameter and a land value level.
	/// </summary>
	public sbyte[] m_sbaMapTyp;
	public sbyte[] m_sbaMapPrm;
	public sbyte[] m_sbaMapPr2;
	public sbyte[] m_sbaMapVal;
	/// <summary>
	/// Shuffled permutation of all cell indexes built by createMap; develop walks it 16 cells per
	/// call.
	/// </summary>
	public int[] RndMap;
	/// <summary>
	/// One 0xRRGGBB colour per train type, edited channel by channel in checkYesNoKey and copied to
	/// new trains by buyTrain.
	/// </summary>
	public int[] BuyTrainClr;
	
	/// <summary>
	/// paint stores the current Graphics in m_tug.m_g and hands the same object to TUW_Text and
	/// TUWnd, so all drawing goes through it.
	/// </summary>
	public readonly TUGrph m_tug = new TUGrph();
	
	/// <summary>
	/// Zero-terminated byte buffers; toString reads them up to the first zero byte.
	/// </summary>
	public sbyte[] LoginID;
	public sbyte[] LoginPass;
	public sbyte[] Plugin;
	public sbyte m_sbVer;
	
	public override unsafe void processIMEEvent(sbyte* s)
	{
		// Keeps the text in the static m_sIME; the flag blocks paint until something else clears
		// it.
		m_sIME.op_Assign(s);
		m_b2IME = 3;
	}
	
	public MainCanvas()
	{
		// Window tables are set up before any state is allocated.
		TUWnd2.init();

		// These sizes fix the index ranges used throughout: m_sba 12, m_swa 7, m_sdwa 15, m_la 5.
		m_sba = new sbyte[12];
		m_swa = new short[7];
		m_sdwa = new int[15];
		m_la = new long[5];

		m_sbaMapTyp = new sbyte[192*192];
		m_sbaMapPrm = new sbyte[192*192];
		m_sbaMapPr2 = new sbyte[192*192];
		m_sbaMapVal = new sbyte[192*192];
		RndMap = new int[192*192];
		m_sbaSelectRegion = new sbyte[192*192];

		// Static tables start empty; Bunki gets room for 128 entries.
		Station.resize(0);
		Form.resize(0);
		Train.resize(0);
		Rail.resize(0);
		Bunki.init(128);
		BuyTrainClr = new int[28];

		LoginID = new sbyte[15];
		LoginPass = new sbyte[15];
		Plugin = new sbyte[2];
	}
	
	/*	m_sba
	
		[0] : BottomState
		[1] : SubCursor
		[2] : MapMoveState
		[3] : MapPreMoveState
		[4] : IsWideBottom
		[5] : IsAutoSave
		[6] : m_bTo3D
		[9] : 駅表示
		[10] : RRate_n
		[11] : FE_n
	*/
	
	public void initKey()
	{
		// Indexes 0 to 3 are the direction keys (0 and 1 raise and lower the cursor row, 2 and 3
		// lower and raise the column) and 4 and 5 return 1 and -1 in the key checks. A key counts
		// as down when any bit of its mask is set, so index 5 reacts to either of its two bits,
		// one of which index 9 also uses.
		m_iaKA[0] = 0x20000;
		m_iaKA[1] = 0x80000;
		m_iaKA[2] = 0x10000;
		m_iaKA[3] = 0x40000;
		m_iaKA[4] = 0x100000;
		
		m_iaKA[5] = 0x200001;
		m_iaKA[6] = 0x400;
		m_iaKA[7] = 0x200000;
		
		m_iaKA[8] = 0x400000;
		
		m_iaKA[9]  = 0x001;
		m_iaKA[10] = 0x002;
		m_iaKA[11] = 0x004;
		m_iaKA[12] = 0x008;
		m_iaKA[13] = 0x010;
		m_iaKA[14] = 0x020;
		m_iaKA[15] = 0x040;
		m_iaKA[16] = 0x080;
		m_iaKA[17] = 0x100;
		m_iaKA[18] = 0x200;
	}
	
	public byte initFont()
	{
		int a;
		byte c;
		
		// Fonts are sized from the shorter screen side; DJFont.m_iScr is static, so fonts load
		// once per side length, 0 means no size yet and 1 means fonts are ready.
		if(getHeight() < getWidth())	a = getHeight();
		else							a = getWidth();
		
		if(a == 0)	c = 0;
		else if(DJFont.m_iScr == a)	c = 1;
		else {
			DJFont.m_iScr = a;
			m_fontM = DJFont.getFont(0x03);
			m_fontS = DJFont.getFont(0x02);
			m_fontT = DJFont.getFont(0x01);
			
			c = 1;
		}
		return c;
	}
	
	public int m_scanKey(int ms)
	{
		int a;
		int b;
		int c;
		
		// Per key: released clears the state and either resets the timer or counts it down; first
		// press sets state 1 with timer 0; while held the timer adds ms and state is 2, and at 192
		// ms it drops to 160 with state 3. So (state & 1) is true on the press, after 192 ms and
		// then every 32 ms. Returns the raw keypad bits.
		c = getKeypadState();
		
		for(a = 0; a < 19; a++) {
			if((c & m_iaKA[a]) == 0) {
				if(m_swaKey[a] > 0)	m_swaKey[a] = 0;
				else {
					// Takes the smaller of ms and the room left above -32768, so the short never
					// wraps; e.g. timer -32760 and ms 50 subtract only 8, giving -32768.
					if(ms < m_swaKey[a] + 0x8000)
						b = ms;
					else
						b = m_swaKey[a] + 0x8000;
					m_swaKey[a] = (short)(m_swaKey[a] - b);
				}
				m_sbaKey[a] = 0;
			}
			else if(m_sbaKey[a] == 0) {
				m_sbaKey[a] = 1;
				m_swaKey[a] = 0;
			}
			else {
				m_swaKey[a] = (short)(m_swaKey[a] + ms);
				m_sbaKey[a] = 2;
				if(m_swaKey[a] >= 192) {
					m_swaKey[a] = 160;
					m_sbaKey[a] = 3;
				}
			}
		}
		
		return c;
	}
	
	/// <summary>
	/// Returns the index of the first zero byte, or the array length when there is none.
	/// </summary>
	public int m_strlen(sbyte[] a)
	{
		int b;
		
		b = 0;
		while(true) {
			if(b >= a.Length) break;
			if(a[b] == 0) break;
			b++;
		}
		
		return b;
	}
	
	public int RND_get(int n)
	{
		int c;

		// Keeping RND_type in 1..1048575 keeps the numerator positive, so results lie in 0..n-1; n
		// must be positive. Calls are deterministic from the two counters.
		if(RND_count < 1 || RND_count > 2047) {
			RND_count = 1;
			RND_type++;
		}
		if(RND_type < 1 || RND_type > 1048575)	RND_type = 1;

		c = (1561650090 - RND_type) / RND_count++;
		c = c % n;
		
		return c;
	}
	
	public int abs(int n)
	{
		if(n > 0)	return n;
		return -n;
	}
	
	/// <summary>
	/// Decimal digit count of |n|, capped at 12; 0 gives 1 and 12345 gives 5.
	/// </summary>
	public int getKeta(long n)
	{
		if(n < 0)	n = -n;

		if(n < 10)					return 1;
		if(n < 100)					return 2;
		if(n < 1000)				return 3;
		if(n < 10000)				return 4;
		if(n < 100000)				return 5;
		if(n < 1000000)				return 6;
		if(n < 10000000)			return 7;
		if(n < 100000000)			return 8;
		if(n < 1000000000)			return 9;
		if(n < 10000000000L)		return 10;
		if(n < 100000000000L)		return 11;
		
		return 12;
	}
	
	public int getKeta(int n)
	{
		return getKeta((long)n);
	}
	
	public int getSign(int n)
	{
		if(n > 0)	return 1;
		if(n < 0)	return -1;
		return 0;
	}
	
	/// <summary>
	/// Counts the set bits among the low eight bits only.
	/// </summary>
	public int countBitByte(int a)
	{
		int b = 0;
		
		if((a & 0x01) == 0x01) b++;
		if((a & 0x02) == 0x02) b++;
		if((a & 0x04) == 0x04) b++;
		if((a & 0x08) == 0x08) b++;
		if((a & 0x10) == 0x10) b++;
		if((a & 0x20) == 0x20) b++;
		if((a & 0x40) == 0x40) b++;
		if((a & 0x80) == 0x80) b++;
		
		return b;
	}
	
	/// <summary>
	/// Hexadecimal digit count of |n|, capped at 8; 255 gives 2 and 256 gives 3.
	/// </summary>
	public int getKetaHex(long n)
	{
		if(n < 0)	n = -n;
		if(n < 16)			return 1;
		if(n < 256)			return 2;
		if(n < 4096)		return 3;
		if(n < 65536)		return 4;
		if(n < 1048576)		return 5;
		if(n < 16777216)	return 6;
		if(n < 268435456)	return 7;
		return 8;
	}
	
	/// <summary>
	/// Returns 2 to the n by repeated doubling; n of zero or less gives 1, and n of 31 or more
	/// wraps in int arithmetic.
	/// </summary>
	public int pow_2(int n)
	{
		int a;

		for(a = 1; n > 0; n--)	a *= 2;
		
		return a;
	}
	
	public int pow_2_8(int n)
	{
		int a;
		int b;
		int c;
		
		// Fixed point 256 * 2^(n/8): the whole part comes from pow_2(n/8) and each eighth step
		// scales by about 2^(1/8). E.g. n=12: b=512, c=4, a=512*239/169=724, close to 512*1.414.
		b = pow_2(n >> 3) << 8;
		c = n % 8;
			 if(c == 1)	a = b * 253 / 232;
		else if(c == 2)	a = b * 44 / 37;
		else if(c == 3)	a = b * 83 / 64;
		else if(c == 4)	a = b * 239 / 169;
		else if(c == 5)	a = b * 128 / 83;
		else if(c == 6)	a = b * 37 / 22;
		else if(c == 7)	a = b * 255 / 139;
		else 			a = b;
		
		return a;
	}
	
	public void setABit(sbyte[] asb, int ib, int d)
	{
		int i;
		int a;
		
		// Bit ib sits in byte ib/8 at position ib%8; e.g. ib=10 is mask 0x04 of byte 1. The bit is
		// cleared, then set again only when d is 1.
		i = ib / 8;
		a = 0x01 << (ib % 8);
		
		asb[i] = (sbyte)(asb[i] & (0xff - a));
		asb[i] = (sbyte)(asb[i] | a * d);
	}
	
	public void setSByteA(sbyte[] a, J_String s)
	{
		int i;
		sbyte[] b = null;
		
		// Copies the string bytes and zero-pads the rest; a string as long as the buffer or longer
		// fills it with no terminator.
		b = s.getBytes();

		for(i = 0; i < a.Length; i++) {
			if(i < b.Length)	a[i] = b[i];
			else				a[i] = 0;
		}
	}
	
	public sbyte[] toASBFromABit(sbyte[] asb, int i, int n)
	{
		int j;
		sbyte[] sba = null;
		
		// Expands n bytes starting at asb[i] into n*8 values of 0 or 1, low bit first.
		sba = new sbyte[n*8];
		
		for(j = 0; j < n; j++)	toASBFromBit(sba, j*8, asb[j + i]);
		
		return sba;
	}
	
	public void toASBFromBit(sbyte[] asb, int i, int bt)
	{
		int j;
		
		for(j = 0; j < 8; j++) asb[i + j] = (sbyte)toBitFromByte(bt, j);
	}
	
	public int toBitFromByte(int bt, int i)
	{
		int a;
		
		// Dividing the masked value by the mask yields exactly 0 or 1.
		a = 0x01 << i;
		
		return (bt & a) / a;
	}
	
	public J_String toString(sbyte[] a)
	{
		return new J_String(a, 0, m_strlen(a));
	}
	
	public unsafe void getPostHed(ref J_String a, sbyte* apl, sbyte* cmd, J_String prm)
	{
		// The login ID and password buffers are converted to strings and passed along with the
		// given fields.
		TUFile.getPostHed(ref a, toString(LoginID), toString(LoginPass), new J_String(apl), new J_String(cmd), prm);
	}
	
	public int addPoint(int y, int x, int d, int s)
	{
		int n;
		
		// A Bunki index is reserved first; -1 means none is free. With s 0 only the index is
		// returned and no rail is split.
		n = Bunki.addIndex();
		if(n == -1)		return -1;
		if(s == 0)		return n;
		
		Rail.division(y, x);
		
		return Bunki.add(y, x, d);
	}
	
	public void trainGetOff(int n, int st)
	{
		int i;
		int c;
		int s;
		int k;
		int m;
		int h;
		int d;
		int f;

		// Train n owns slots n*16..n*16+15, each with a boarding station in Station.m_aSS and two
		// passenger counts; the first slot with both counts zero ends the list.
		for(c = 0; c < 16; c++) {
			i = n*16 + c;
			d = Train.m_aPaH[i];
			h = Train.m_aPaO[i];
			if(d + h == 0)	break;

			s = Station.m_aSS[i];
			k = distance(s, st);
			
			// Passengers still aboard at their boarding station go back to that station's counts,
			// clamped at zero, and the slot is then removed.
			if(st == s) {
				Station.m_PDH[s] -= d;
				if(0 > Station.m_PDH[s])	Station.m_PDH[s] = 0;
				Station.m_PDO[s] -= h;
				if(0 > Station.m_PDO[s])	Station.m_PDO[s] = 0;
			}
			else {
				// Trips shorter than 6 (as measured by distance) keep the passengers aboard.
				if(k < 6)	continue;
				
				// f and m are how many of each count trainGetOff_main can place on cells around
				// st; counts cross over, so alighting m_aPaH raises the origin's PDH and the
				// destination's PDO, and m_aPaO the reverse.
				f = trainGetOff_main(st, 0, d);
				m = trainGetOff_main(st, 1, h);
				
				Train.m_aPaH[i] = (short)(Train.m_aPaH[i] - f);
				Train.m_aPaO[i] = (short)(Train.m_aPaO[i] - m);
				Station.m_PTM[s]  += f + m;
				Station.m_PTM[st] += f + m;
				Station.m_PDH[s]  += f;
				Station.m_PDH[st] += m;
				Station.m_PDO[s]  += m;
				Station.m_PDO[st] += f;
				
				// Fare is distance times alighting passengers over 5; e.g. k=10 with 30 and 20
				// alighting gives 100 to the fund and 30,000,000 to each of the train's income
				// totals.
				m = k * (f + m) / 5;
				
				addFund(m);
				m *= 300000;
				Train.m_IncomeD[n] += m;
				Train.m_IncomeM[n] += m;
				Train.m_IncomeY[n] += m;
				
				if(Train.m_aPaH[i] + Train.m_aPaO[i] > 0)	continue;
			}
			
			// Removing a slot shifts the later slots down and clears the last one; c-- makes the
			// loop examine the same index again.
			for(m = c; m < 15; m++) {
				h = n*16 + m;
				Station.m_aSS[h] = Station.m_aSS[h + 1];
				Train.m_aPaO[h] = Train.m_aPaO[h + 1];
				Train.m_aPaH[h] = Train.m_aPaH[h + 1];
			}
			
			Train.m_aPaO[n*16 + 15] = 0;
			Train.m_aPaH[n*16 + 15] = 0;
			c--;
		}
	}
	
	public int trainGetOff_main(int s, int t, int p)
	{
		int c;
		int l;
		int e;
		int yy, xx;
		
		int a;
		
		a = p;
		yy = Station.m_Y[s];
		xx = Station.m_X[s];
		
		// Walks rings of Manhattan radius l=1..15 around station s: for each row offset c the
		// column offset e=|c|-l, and the mirrored cell is taken too unless e is 0. For l=1 this
		// visits the four neighbours. Returns how many of p were placed.
		for(l = 1; l < 16; l++) {
			for(c = -l; c <= l; c++) {
				
				if(a == 0)	return p - a;
				
				e = abs(c) - l;
				
				a -= trainGetOff_main_main(yy + c, xx + e, l, t, a);
				
				if(e == 0 || a <= 0)	continue;
				
				a -= trainGetOff_main_main(yy + c, xx - e, l, t, a);
				
			}
		}
		return p - a;
	}
	
	public int trainGetOff_main_main(int y, int x, int l, int pt, int pe)
	{
		int a;
		
		int b;
		
		int d;
		
		int pp;
		
		// Types 7..18 are kind 0 and 19..30 kind 1, each with level d; other cells take none,
		// except type 5 which takes exactly 1 when pt is 1.
		b = getMapTyp(y, x);
		
		pp = -1;
		d = 0;
		if(b >= 7 && b <= 18) {	pp = 0;				d = b - 7;	}
		if(b >= 19 && b <= 30) {	pp = 1;				d = b - 19;	}
		if(pp == -1) {
			if(b == 5 && pt == 1)	b = 1;
			else					b = 0;
		}
		else {
			// Room is (100 - Pr2) * 2^d, cut by distance and a random divisor of 128..159, capped
			// at the remaining pe, and divided by 16 when the cell kind matches pt. E.g. type 9,
			// Pr2 20, l 1, random 0: 80*4*15/128 = 37.
			a = (100 - getMapPr2(y, x)) * pow_2(d);
			
			a = (a * (16 - l)) / (RND_get(32) + 128);
			if(a > pe)	a = pe;
			
			if(pp == pt)	a /= 16;
			
			if(a <= 0) {
				b = 0;
			}
			else {
				// Pr2 fills with each placement, so the same cell takes fewer later; in the
				// example it rises by 37*8/4+1 = 75.
				addMapPr2(y, x, (a * 8) / pow_2(d) + 1);
				b = a;
			}
		}
		return b;
	}
	
	public int[] advanceTrain_nextCount(int ms)
	{
		int n;
		int i;
		int c;
		int v;
		int[] r = null;
		
		// Result: r[0] is the ms consumed and r[1..c] the indexes of trains that reported an
		// event; it is trimmed to c+1 entries.
		c = 0;
		r = new int[Train.size() + 1];
		
		while(ms > 0)
		{
		
		// A chunk ends at the next multiple of 10000 ms of the clock, or earlier by ms or by
		// Train.researchNextCount; e.g. clock 23500 and ms 20000 gives at most 6500.
		n = 10000 - (int)(m_la[0] % 10000);
		if(n > ms)	n = ms;
		
		n = Train.researchNextCount(n);
		ms -= n;
		m_la[0] += n;
		
		//タイムアウトが存在。
		//外部から再度呼出し
		r[0] += n;
		for(i = 0; i < Train.size(); i++) {
			if(Train.isArrange(i) == 0)	continue;
			v = Train.m_SP[i];
			// A negative speed counts up as a wait; reaching exactly 0 boards passengers through
			// takeTrain and records the train.
			if(v < 0) {
				Train.m_SP[i] += n;
				if(Train.m_SP[i] == 0) {
					takeTrain(i);
					c++;
					r[c] = i;
				}
				continue;
			}
			// Below top speed the train accelerates, capped at the maximum, and moves by v*n +
			// a*n*n/2; running cost is a tenth of the km/h top speed per ms, tripled while
			// accelerating.
			int a = 0;
			int b = Train.getMaxSP_um(i) - v;
			int f = Train.getMaxSP_km(i) / 10;
			if(b > 0) {
				a = Train.getAcceleration(i);
				f *= 3;
				if(Train.getMaxSP_um(i) < v + a * n)	Train.m_SP[i] = Train.getMaxSP_um(i);
				else									Train.m_SP[i] = v + a * n;
			}
			if(Train.advance(i, (long)v*n + (long)a*n*n/2) != 0) {
				c++;
				r[c] = i;
			}

			m_la[2] += f * n;
			
			// The running cost also comes off each of the train's income totals.
			Train.m_IncomeD[i] -= f * n;
			Train.m_IncomeM[i] -= f * n;
			Train.m_IncomeY[i] -= f * n;
		}
		
		// Stops as soon as any train reported or the clock reached a 10-second boundary, so
		// callers get events in time order.
		if(c > 0 || m_la[0] % 10000 == 0)	break;
		} // while(ms > 0)
		
		return TUJLib.arrayresize(r, c + 1);
	}
	
	public int advanceTrain_timeRequired(int v, int s)
	{
		// Odd v takes about 1.414 times as long as even v for the same s; s must be nonzero.
		if((v & 1) == 1)	return 814587 / s;
		return 576000 / s;
	}
	
	public void buyTochi()
	{
		// selectRegion with s=0 turns each buyable cell from (m_iFY, m_iFX) to the cursor into
		// type 0 and sums the price into m_sqwCost.
		selectRegion(m_iFY, m_iFX, m_swa[1], m_swa[2], 0);
		m_la[3] += m_sqwCost;
		addFund(-m_sqwCost);
	}
	
	public void sellTochi()
	{
		// With s=-3 only type 0 cells count, at land value, and they become type 1; the sale
		// returns 95%, e.g. cost 10000 gives 9500 to the fund and 10000 off the assets.
		selectRegion(m_iFY, m_iFX, m_swa[1], m_swa[2], -3);
		m_la[3] -= m_sqwCost;
		addFund(m_sqwCost * 95L / 100L);
	}
	
	public byte buyTrain()
	{
		int i;
		
		int q = getCostTrain(m_iBuyTrain);
		
		// Fund plus assets must cover the price; assets rise by 80% of it.
		if(m_la[1] + m_la[3] < q)	return 0;
		m_la[3] += q * 8 / 10;
		addFund(-q);
		
		int c = m_iTrainC + m_iTrainS;
		
		int p;
		// isPlugin returns 1 for any argument, so the limit here is 1000 trains.
		if(isPlugin(2)!=0)	p = 1000;
		else				p = 40;
		// Takes the first index past the table end or marked -2 by sellTrain; the table grows by
		// one when the index is past the end.
		for(i = 0; i < p; i++) {
			if(Train.size() <= i)			break;
			if(Train.m_aRN[i*2] == -2)		break;
		}
		if(i == p)	return 0;
		if(Train.size() <= i)	Train.resize(i + 1);
		
		Train.m_n[i] = (short)c;
		Train.m_aRN[i*2] = -1;
		Train.m_Typ[i] = (sbyte)m_iBuyTrain;
		Train.m_Clr[i] = BuyTrainClr[m_iBuyTrain];
		Train.m_IncomeD[i] = 0;
		Train.m_IncomeM[i] = 0;
		Train.m_IncomeY[i] = 0;
		
		return 1;
	}
	
	public int getCostTrain(int n)
	{
		// 20000 doubled every two types, rounded down to a multiple of 1000 by the division before
		// *1000; type 0 costs 20000 and type 2 costs 40000.
		return (int)(pow_2_8(n*4) * 20000L / 256000L * 1000L);
	}
	
	public void sellTrain(int n)
	{
		int c;
		
		// Selling removes 80% of the price from assets and pays 70%, e.g. 32000 and 28000 for a
		// 40000 train; -2 frees the slot for buyTrain.
		c = getCostTrain(Train.m_Typ[n]);
		
		m_la[3] -= c * 8 / 10;
		addFund(c * 7 / 10);
		
		Train.m_aRN[n*2] = -2;
	}
	
	public int checkArrowKey()
	{
		int[] a = null;
		int r;
		int b;

		// A fresh press of any direction key moves m_iArrow to the next direction
		// Rail.getAllAngle16 gives for the cursor cell, wrapping to the first.
		if(m_sbaKey[0]==1 || m_sbaKey[1]==1 || m_sbaKey[2]==1 || m_sbaKey[3]==1) {
			a = Rail.getAllAngle16(m_swa[1], m_swa[2]);
			b = TUJLib.searchIndex(a, m_iArrow) + 1;
			if(b == a.Length)							b = 0;
			m_iArrow = a[b];
			
			repaint();
		}
		
		if(m_sbaKey[4]==1)			r = 1;
		else if(m_sbaKey[5]==1)		r = -1;
		else						r = 0;
		
		return r;
	}
	
	//MAIN

	public int checkCursorKeyM(int ms)
	{
		// In 2D each fresh press or repeat moves the cursor cell by one within 0..191 and scrolls
		// the view by one cell (64 rail units) near the screen edges; the lower margin leaves room
		// for (m_sba[4] & 3) bottom rows of two font heights each. Returns 1 on confirm or left
		// click, -1 on cancel or right click, else 0.
		int r;
		int n;
		int x;
		int y;

		if(m_sba[6]==0) {
		// 2D {
			if((m_sbaKey[0] & 1) == 1) {
				if(m_swa[1] + 1 < 192) {
					m_swa[1]++;
					
					if(getCursorY(m_swa[1]) >= (getHeight() - getFontSize() - m_iBlockSize)) {
						m_swa[5] += 64;
					}
				}
				
				m_iMsgWait = 0;
				repaint();
			} //if(m_sbaKey[0...
			
			if((m_sbaKey[1] & 1) == 1) {
				if(m_swa[1] > 0) {
					m_swa[1]--;
					
					n = m_sba[4] & 3;
					n *= getFontSize() * 2;
					if(getCursorY(m_swa[1]) < n+getFontSize()) {
						m_swa[5] -= 64;
					}
				}
				
				m_iMsgWait = 0;
				repaint();
			} //if(m_sbaKey[1]...
			
			if((m_sbaKey[2] & 1) == 1) {
				if(m_swa[2] > 0) {
					m_swa[2]--;
					
					if(getCursorX(m_swa[2]) < m_iBlockSize)		m_swa[6] -= 64;
				}
				
				m_iMsgWait = 0;
				repaint();
			} //if(m_sbaKey[2]...
			
			if((m_sbaKey[3] & 1) == 1) {
				if(m_swa[2] + 1 < 192) {
					m_swa[2]++;

					if(getCursorX(m_swa[2]) > getWidth() - m_iBlockSize * 2) {
						m_swa[6] += 64;
					}
				}
				
				m_iMsgWait = 0;
				repaint();
			} //if(m_sbaKey[3]...
			
			if(m_bMouseMove != 0) {
				m_bMouseMove = 0;
				// Screen y grows downwards while map rows grow upwards, so the mouse y is flipped
				// before conversion.
				m_swa[1] = (short)(getMYfromSY(getHeight() - m_iMouseY - 1));
				m_swa[2] = (short)(getMXfromSX(m_iMouseX))	;
				repaint();
			}
		// } 2D
		} //if(m_sba[6]==0)
		else {
		// 3D {
			if(m_sbaKey[0] > 0) {
				// In 3D a held key moves the point m_sdwa[12], [13] diagonally by zoom * ms * 2
				// units, 1600 per cell; e.g. zoom 3 at 16 ms moves 96 units.
				m_sdwa[12] += m_swa[0] * ms * 2;
				m_sdwa[13] += m_swa[0] * ms * 2;
				m_iMsgWait = 0;
				repaint();
			}
			if(m_sbaKey[1] > 0) {
				m_sdwa[12] -= m_swa[0] * ms * 2;
				m_sdwa[13] -= m_swa[0] * ms * 2;
				m_iMsgWait = 0;
				repaint();
			}
			if(m_sbaKey[2] > 0) {
				m_sdwa[12] += m_swa[0] * ms * 2;
				m_sdwa[13] -= m_swa[0] * ms * 2;
				m_iMsgWait = 0;
				repaint();
			}
			if(m_sbaKey[3] > 0) {
				m_sdwa[12] -= m_swa[0] * ms * 2;
				m_sdwa[13] += m_swa[0] * ms * 2;
				m_iMsgWait = 0;
				repaint();
			}
			// Clamped to the map, so the derived cell stays in 0..191.
			if(0 > m_sdwa[12])	m_sdwa[12] = 0;
			if(0 > m_sdwa[13])	m_sdwa[13] = 0;
			if(192*1600-1 < m_sdwa[12])	m_sdwa[12] = 192*1600-1;
			if(192*1600-1 < m_sdwa[13])	m_sdwa[13] = 192*1600-1;
			m_swa[1] = (short)(m_sdwa[12] / 1600);
			m_swa[2] = (short)(m_sdwa[13] / 1600);
		// } 3D
		} //if(m_sba[6]==1)else

		// Dragging with the left button pans the view from the anchor by the drag distance scaled
		// to rail units.
		if(m_iMouseL > 1 && m_bCursorMap != 0) {
			y = m_iMouseLRCY + (m_iMouseY - m_iMouseLY) * 64 / m_iBlockSize;
			x = m_iMouseLRCX + (m_iMouseLX - m_iMouseX) * 64 / m_iBlockSize;
			if(m_swa[5] != y || m_swa[6] != x) {
				m_swa[5] = (short)y;
				m_swa[6] = (short)x;
				repaint();
			}
		}
		
		if(m_sbaKey[4] == 1 || isMouseClickL()!=0)	{ m_iMsgWait = 0; r =  1; }
		else if(m_sbaKey[5] == 1 || m_iMouseR == 1)	{ m_iMsgWait = 0; r = -1; }
		else { checkFunctionKey(); r =  0; }
		
		return r;
	}
	
	//RAIL

	public int checkCursorKeyR(int ms)
	{
		// Moves the cursor in rail units by half cells (32), but keeps at least one coordinate a
		// multiple of 64 so it sits on a cell corner or edge midpoint: from (64,32) one step up
		// gives 96, which is off both lines, so it moves on to (128,32).
		int h;
		int x;
		int y;
		
		int r;
		int d;

		if(m_sba[6]==0) {
			//1
			if((m_sbaKey[0] & 1) == 1) {
				if(m_swa[3] + 32 < 192*64) {
					m_swa[3] += 32;
					if(m_swa[3] % 64 != 0 && m_swa[4] % 64 != 0)	m_swa[3] += 32;
					if(getSYfromRY(m_swa[3]) >= getHeight() - getFontSize() - m_iBlockSize) {
						m_swa[5] += 64;
					}
				}
				m_iMsgWait = 0;
				repaint();
			} //if(m_sbaKey[0...
			
			//2
			if((m_sbaKey[1] & 1) == 1) {
				if(m_swa[3] > 0) {
					m_swa[3] -= 32;
					if(m_swa[3] % 64 != 0 && m_swa[4] % 64 != 0)	m_swa[3] -= 32;
					h = m_sba[4] & 3;
					h *= getFontSize() * 2;
					if(getSYfromRY(m_swa[3]) < h+getFontSize()) {
						m_swa[5] -= 64;
					}
				}
				m_iMsgWait = 0;
				repaint();
			} //if(m_sbaKey[1]...
		
			if((m_sbaKey[2] & 1) == 1) {
				if(m_swa[4] > 0) {
					m_swa[4] -= 32;
					if(m_swa[3] % 64 != 0 && m_swa[4] % 64 != 0)	m_swa[4] -= 32;
					if(getSXfromRX(m_swa[4]) < m_iBlockSize)		m_swa[6] -= 64;
				}
				m_iMsgWait = 0;
				repaint();
			} //if(m_sbaKey[2]...
		
			if((m_sbaKey[3] & 1) == 1) {
				if(m_swa[4] + 32 < 192*64) {
					m_swa[4] += 32;
					if(m_swa[3] % 64 != 0 && m_swa[4] % 64 != 0)	m_swa[4] += 32;
					if(getSXfromRX(m_swa[4]) > getWidth() - m_iBlockSize * 2) {
						m_swa[6] += 64;
					}
				}
				m_iMsgWait = 0;
				repaint();
			} //if(m_sbaKey[3]...
		
			if(m_bMouseMove != 0) {
				m_bMouseMove = 0;
				
				// Mouse positions snap to multiples of 32 and are accepted only on a grid line.
				y = getRYfromSY(getHeight() - m_iMouseY - 1);
				x = getRXfromSX(m_iMouseX);
				
				d = 32;
				y /= d;
				x /= d;
				y *= d;
				x *= d;
				
				if(y % 64 == 0 || x % 64 == 0) {
					m_swa[3] = (short)(y);
					m_swa[4] = (short)(x);
					repaint();
				}
			}
			
			// The cursor cell follows the rail position.
			m_swa[1] = (short)(m_swa[3] / 64);
			m_swa[2] = (short)(m_swa[4] / 64);
		}
		else {
			if(m_sbaKey[0] > 0) {
				m_sdwa[12] += m_swa[0] * ms * 2;
				m_sdwa[13] += m_swa[0] * ms * 2;
				m_iMsgWait = 0;
				repaint();
			}
			if(m_sbaKey[1] > 0) {
				m_sdwa[12] -= m_swa[0] * ms * 2;
				m_sdwa[13] -= m_swa[0] * ms * 2;
				m_iMsgWait = 0;
				repaint();
			}
			if(m_sbaKey[2] > 0) {
				m_sdwa[12] += m_swa[0] * ms * 2;
				m_sdwa[13] -= m_swa[0] * ms * 2;
				m_iMsgWait = 0;
				repaint();
			}
			if(m_sbaKey[3] > 0) {
				m_sdwa[12] -= m_swa[0] * ms * 2;
				m_sdwa[13] += m_swa[0] * ms * 2;
				m_iMsgWait = 0;
				repaint();
			}
			if(0 > m_sdwa[12])	m_sdwa[12] = 0;
			if(0 > m_sdwa[13])	m_sdwa[13] = 0;
			if(192*1600-1 < m_sdwa[12])	m_sdwa[12] = 192*1600-1;
			if(192*1600-1 < m_sdwa[13])	m_sdwa[13] = 192*1600-1;
			// In 3D the rail position is the 3D point snapped to half cells: 800 3D units per 32
			// rail units.
			m_swa[3] = (short)(m_sdwa[12] / 800 * 32);
			m_swa[4] = (short)(m_sdwa[13] / 800 * 32);
		}
		
		if(m_iMouseL > 1 && m_bCursorMap != 0) {
			h = m_iMouseLRCY + (m_iMouseY - m_iMouseLY) * 64 / m_iBlockSize;
			x = m_iMouseLRCX + (m_iMouseLX - m_iMouseX) * 64 / m_iBlockSize;
			if(m_swa[5] != h || m_swa[6] != x) {
				m_swa[5] = (short)h;
				m_swa[6] = (short)x;
				repaint();
			}
		}
		
		if(m_sbaKey[4] == 1 || isMouseClickL()!=0)	{ m_iMsgWait = 0; r =  1; }
		else if(m_sbaKey[5] == 1 || m_iMouseR == 1)	{ m_iMsgWait = 0; r = -1; }
		else { checkFunctionKey(); r =  0; }
		
		return r;
	}
	
 	public int checkTrainListKey()
	{
		int r;
		int h;
		
		// m_iTrainC is the highlighted row and m_iTrainS the scroll offset; h bounds the list at
		// 40 entries.
		r = 0;
		h = 40;
		
		if((m_sbaKey[0] & 1) == 1) {
			// The highlight is removed before the move and put back after it.
			TUW_Text.swapColor(TUWnd.getText(m_iWndTrainList, m_iTrainC));
			
			// Moving up from row 0 keeps row 0 and scrolls up instead.
			if(m_iTrainC-- == 0) {
				m_iTrainC = 0;
				if(m_iTrainS > 0) {
					m_iTrainS--;
					putTrainList();
				}
			}
			
			TUWnd.swapTextColor(m_iWndTrainList, m_iTrainC);
			
			repaint();
		}
		if((m_sbaKey[1] & 1) == 1) {
			TUW_Text.swapColor(TUWnd.getText(m_iWndTrainList, m_iTrainC));
			
			m_iTrainC++;
			// No text at the new row means the bottom was passed, so the row goes back and the
			// list scrolls while entries remain.
			if(TUWnd.getText(m_iWndTrainList, m_iTrainC) == -1) {
				m_iTrainC--;
				if((m_iTrainS + m_iTrainC) < h-1) {
					m_iTrainS++;
					putTrainList();
				}
			}
			
			TUWnd.swapTextColor(m_iWndTrainList, m_iTrainC);
			
			repaint();
		}
		if((m_sbaKey[2] & 1) == 1) {
			repaint();
		}
		if((m_sbaKey[3] & 1) == 1) {
			repaint();
		}
		if(m_sbaKey[4] == 1)		r =  1;
		else if(m_sbaKey[5] == 1)	r = -1;
		
		return r;
	}
	
	public int checkDiaKey(int iWnd)
	{
		// m_iDiaPos is a 10-minute slot (0..143 from getDiaTime). With step 1 it wraps at both
		// ends; with larger steps a move past m_iDiaPF or m_iDiaPF+144 is undone.
		if((m_sbaKey[2] & 1) == 1) {
			m_iDiaPos -= m_iDiaPS;
			if(m_iDiaPS > 1 && m_iDiaPos < m_iDiaPF)	m_iDiaPos += m_iDiaPS;
			if(m_iDiaPS == 1 && m_iDiaPos < 0)			m_iDiaPos = 143;
			
			repaint();
		}
		if((m_sbaKey[3] & 1) == 1) {
			m_iDiaPos += m_iDiaPS;
			if(m_iDiaPF == -1 && m_iDiaPos == 144)			m_iDiaPos = 0;
			if(m_iDiaPS > 1 && m_iDiaPF != -1 && (m_iDiaPos - 144) >= m_iDiaPF)	m_iDiaPos -= m_iDiaPS;
			if(m_iDiaPF+144 < m_iDiaPos)	m_iDiaPos -= m_iDiaPS;
			
			repaint();
		}
		
		return checkWndKey(iWnd);
	}
	
	public byte isMouseClickL()
	{
		byte r;
		// A click is a left state of -1, no click yet taken by checkWndKey, and the pointer still
		// where the button went down.
		if(m_iMouseL == -1 && m_bMouseClick == 0 && m_iMouseLY == m_iMouseY && m_iMouseLX == m_iMouseX)
			r = 1;
		else
			r = 0;
		return r;
	}

	public int checkWndKey(int iWnd)
	{
		int r;
		
		// Returns the selected position + 1 on confirm and -(position + 1) on cancel, so 0 always
		// means no action; e.g. position 2 gives 3 or -3. Each wheel notch moves one entry.
		if(m_sbaKey[1]==1)	{ TUWnd2.cmdDown(iWnd);  repaint(); }
		if(m_sbaKey[0]==1)	{ TUWnd2.cmdUp(iWnd);	repaint(); }
		if(m_bMouseMove!=0) {
			m_bMouseMove = 0;
			if(TUWnd2.cmdSet(iWnd, m_iMouseY, m_iMouseX) != 0)
				repaint();
		}

		while(m_iMouseWheel > 0)	{ m_iMouseWheel--;	TUWnd2.cmdUp(iWnd);		repaint(); }
		while(m_iMouseWheel < 0)	{ m_iMouseWheel++;	TUWnd2.cmdDown(iWnd);	repaint(); }
		
		// Setting m_bMouseClick keeps isMouseClickL from reporting the same release again.
		if(m_sbaKey[4] == 1 || isMouseClickL()!=0)	{ m_bMouseClick = 1; r =  TUWnd2.m_ia2Pos[iWnd] + 1; }
		else if(m_sbaKey[5] == 1 || m_iMouseR==1)	{ r = -TUWnd2.m_ia2Pos[iWnd] - 1; }
		else										{ r =  0; }
		return r;
	}
	
	public int checkYesNoKey(int iWnd, int bSub)
	{
		int r;
		
		// m_iYesNoY picks the row: 0 is the yes/no buttons and -1 and -2 are rows of iWnd at
		// m_iYesNoY+2. Because && binds tighter than ||, the up key needs a nonzero iWnd and the
		// down key does not.
		if(iWnd != 0 && (m_sbaKey[0] & 1) == 1 || (m_sbaKey[1] & 1) == 1) {
			
			if(m_bBuyTrain != 0 && m_iBuyTrainClr != 0) {
				// m_iBuyTrainClr 1, 2, 3 select byte 2, 1, 0 of the colour; e.g. 1 steps the top
				// channel by 1<<16, kept in 0..255 so no carry reaches the next channel.
				int i = 3 - m_iBuyTrainClr;
				int c = getByteFromInt(BuyTrainClr[m_iBuyTrain], i);
				
				if((m_sbaKey[0] & 1) == 1) {
					if(c < 255)	BuyTrainClr[m_iBuyTrain] += (1 << (i*8));
				}
				else {
					if(c > 0)	BuyTrainClr[m_iBuyTrain] -= (1 << (i*8));
				}
			}
			else {
				// Leaving the button row greys the unselected button; coming back restores it to
				// white.
				if(m_iYesNoY == 0) {
					TUWnd.swapTextColor (m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
					TUWnd.setTextFC     (m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[m_iWndYesNo], 0x666666);
				}
				else				TUWnd.swapTextColor (iWnd,        m_iYesNoY + 2);
				
				if((m_sbaKey[0] & 1) == 1) {
					if(m_iYesNoY > -2)	m_iYesNoY--;
				}
				else {
					if(m_iYesNoY < 0)	m_iYesNoY++;
				}
				
				if(m_iYesNoY == 0) {
					TUWnd.setTextFC     (m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[m_iWndYesNo], 0xFFFFFF);
					TUWnd.swapTextColor (m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
				}
				else {
					TUWnd.swapTextColor (iWnd,        m_iYesNoY + 2);
				}
			}
			
			repaint();
		}
		
		// Left and right toggle yes/no on row 0, pick the colour channel 0..3 on row -1, and pick
		// the train type 0..24 on row -2.
		if((m_sbaKey[2] & 1) == 1 || (m_sbaKey[3] & 1) == 1) {

			if(m_iYesNoY == 0) {
				TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
				TUWnd2.m_ia2Pos[m_iWndYesNo] = 1 - TUWnd2.m_ia2Pos[m_iWndYesNo];
				TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
			}
			else if(m_iYesNoY == -1) {

				if(m_bBuyTrain != 0) {
					if((m_sbaKey[2] & 1) == 1) {
						if(m_iBuyTrainClr > 0)	m_iBuyTrainClr--;
					}
					else {
						if(m_iBuyTrainClr < 3)	m_iBuyTrainClr++;
					}
				}
			}
			else {
				
				if(m_bBuyTrain != 0) {
					if((m_sbaKey[2] & 1) == 1) {
						if(m_iBuyTrain > 0)	m_iBuyTrain--;
					}
					else {
						if(m_iBuyTrain < 24)	m_iBuyTrain++;
					}
				}
			}
			
			repaint();
		}
		
		if(m_bMouseMove != 0) {
			m_bMouseMove = 0;
			if(iWnd != 0 && TUWnd2.cmdSet(iWnd, m_iMouseY, m_iMouseX) != 0)
				repaint();
			if(TUWnd2.cmdSet(m_iWndYesNo, m_iMouseY, m_iMouseX) != 0)
				repaint();
		}
		
		if(m_sbaKey[4] == 1 || isMouseClickL()!=0) {

			// Confirm drops any colour channel selection. From row 0 it returns the choice + 1;
			// from another row it returns at once when bSub is 0, returns 0 when No is selected,
			// and otherwise returns to row 0 and reports Yes.
			m_iBuyTrainClr = 0;
			
			//Key Down
			if(m_iYesNoY == 0)	TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
			else {
				if(bSub == 0) {
					return TUWnd2.m_ia2Pos[m_iWndYesNo] + 1;
				}
				TUWnd.swapTextColor(iWnd, m_iYesNoY + 2);
				if(TUWnd2.m_ia2Pos[m_iWndYesNo]!=0) {
					return 0;
				}
				TUWnd.setTextFC(m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[m_iWndYesNo], 0xFFFFFF);
				m_iYesNoY = 0;
			}
			m_bYesNo = 0;
			r =  TUWnd2.m_ia2Pos[m_iWndYesNo] + 1;
		}
		else if(m_sbaKey[5] == 1 || m_iMouseR==1) {
			//Key Up
			if(m_iYesNoY == 0)	TUWnd.swapTextColor(m_iWndYesNo, TUWnd2.m_ia2Pos[m_iWndYesNo]);
			else {
				// Cancel closes the window and the buy screen and returns -(choice + 1).
				TUWnd.swapTextColor (iWnd,     m_iYesNoY + 2);
				TUWnd.setTextFC (m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[m_iWndYesNo], 0xFFFFFF);
				if(bSub != 0)	m_iYesNoY = 0;
			}
			
			m_bBuyTrain = 0;
			m_bYesNo = 0;
			r = -TUWnd2.m_ia2Pos[m_iWndYesNo] - 1;
		}
		else			r = 0;
		return r;
	}
	
	//CONSTRUCT

	public void constructRail()
	{
		// extendRail with s=1 builds toward the cursor and leaves its total in m_sqwCost, which is
		// then charged before an autosave.
		extendRail(TUJLib.getAngle360(m_swa[3] - m_iFY, m_swa[4] - m_iFX), 1);
		
		addFund(-m_sqwCost);
		
		saveAuto();
	}
	
	public int constructStation()
	{
		int x;
		int y;
		int a;
		int st;
		int n;
		
		y = m_swa[1];
		x = m_swa[2];
		
		// -1 when Station.add fails. Otherwise nearby straight rails are hooked to the station,
		// the cell is bought at land value unless it is type 0 already, and the station costs
		// 20000 with 16000 added to assets.
		st = Station.add(y, x);
		if(st == -1)	n = -1;
		else {
			setRailForm(st);
			
			if(getMapTyp(y, x)!=0) {
				a = getLandValue(y, x);
				m_la[3] += a;
				addFund(-a);
			}
			
			setMapTyp(y, x, 6, st);
			m_la[3] += 16000;
			addFund(-20000);
			
			// Adjacent rail cells get their parameter set to the Form index at their position.
			changeRailPrm(y-1, x);
			changeRailPrm(y+1, x);
			changeRailPrm(y, x-1);
			changeRailPrm(y, x+1);
			
			n = st;
		}
		
		return n;
	}
	
	public void changeRailPrm(int y, int x)
	{
		if(getMapTyp(y, x) == 4)	setMapPrm(y, x, Form.searchIndex(y, x));
	}
	
	public void createMap()
	{
		int i;
		int a;
		int b;
		int c;
		int d;
		int y;
		int x;
		int n;
		
		int r;
		int o;
		int t;
		int e;
		int s;
		
		// Every cell starts as type 2 with value 0.
		for(d = 0; d < 192; d++) {
			for(c = 0; c < 192; c++) {
				setMapTyp(d, c, 2);
				m_sbaMapVal[d*192 + c] = 0;
			}
		}
		//海
		m_sbaMapTyp[RND_get(64)*192 + RND_get(64)] = 3;
		m_sbaMapTyp[RND_get(64)*192 + RND_get(64)] = 3;
		
		// Each pass turns type 2 cells next to type 3 into type 3 at 1 in 8 per neighbour check;
		// the count is tested only between full passes, so it can pass 500.
		for(t = 0; t < 500; ) {
			for(b = 0; b < 192; b++) {
				for(a = 0; a < 192; a++) {
					if(getMapTyp(b, a) != 2)	continue;
					if((getMapTyp(b-1, a) == 3 && RND_get(8) == 0)
					|| (getMapTyp(b+1, a) == 3 && RND_get(8) == 0)
					|| (getMapTyp(b, a-1) == 3 && RND_get(8) == 0)
					|| (getMapTyp(b, a+1) == 3 && RND_get(8) == 0))
					{
						setMapTyp(b, a, 3);
						t++;
					}
				}
			}
		}
		//島
		for(e = 0; e < 400; ) {
			d = RND_get(192); c = RND_get(192);
			if(getMapTyp(d, c) == 2) {
				setMapTyp(d, c, 3);
				e++;
			}
		}
		//肥え
		for(s = 0; s < 1000; ) {
			for(b = 0; b < 192; b++) {
				for(a = 0; a < 192; a++) {
					if(getMapTyp(b, a) != 2)	continue;
					if((getMapTyp(b-1, a) == 3 && RND_get(8) == 0)
					|| (getMapTyp(b+1, a) == 3 && RND_get(8) == 0)
					|| (getMapTyp(b, a-1) == 3 && RND_get(8) == 0)
					|| (getMapTyp(b, a+1) == 3 && RND_get(8) == 0))
					{
						setMapTyp(b, a, 3);
						s++;
					}
				}
			}
		}
		//BigCity
		for(r = 0; r < 128; ) {
			// Centres lie in 6..147; each of four tries hits a cell within one step, and only
			// RND_get(5)==4 gives type 8 instead of 7.
			y = RND_get(142) + 6; x = RND_get(142) + 6;
			for(o = 0; o < 4; o++) {
				d = y + RND_get(3)-1; c = x + RND_get(3)-1;
				if(getMapTyp(d, c) == 2) {
					setMapTyp(d, c, RND_get(5)/4 + 7);
					r++;
				}
			}
		}
		//Village
		for(n = 0; n < 48; ) {
			// Only type 2 cells next to a cell of type 7 or more qualify; values 3 and 4 of
			// RND_get(5) give type 20, others 19.
			y = RND_get(138) + 8; x = RND_get(138) + 8;
			if(getMapTyp(y, x) != 2)	continue;
			
			if(getMapTyp(y-1, x) < 7 && getMapTyp(y+1, x) < 7 &&
			   getMapTyp(y, x-1) < 7 && getMapTyp(y, x+1) < 7)	continue;
			
			setMapTyp(y, x, RND_get(5)/3 + 19);
			n++;
		}
		// RandomMap 
		Rail.resize(0);
		for(i = 0; i < 192*192; i++)	RndMap[i] = i;
		for(i = 0; i < 192*192; i++) {
			int k;
			int v = RND_get(192*192);
			k = RndMap[i];
			RndMap[i] = RndMap[v];
			RndMap[v] = k;
		}
	}

	public Group createGroup_main(int no, int[] ia, int clr)
	{
		Group g = null;
		
		// Three-vertex faces go to slot no*2 and four-vertex faces to no*2+1; the group gets only
		// those that exist.
		m_praBuilding[no*2] = createPrimitive(ia, clr, 3);

		m_praBuilding[no * 2 + 1] = createPrimitive(ia, clr, 4);

		g = new Group();
		if(m_praBuilding[no*2] != null)		g.addElement(m_praBuilding[no*2]);
		if(m_praBuilding[no*2+1] != null)	g.addElement(m_praBuilding[no*2+1]);

		return g;
	}

	public Primitive createPrimitive(int[] ia, int clr, int type)
	{
		int i;
		int j;
		int icount;
		int num;
		Primitive pr = null;
		int[] vertex = null;
		int[] color = null;
		
		icount = 0;
		
		if(type == 3)	num = 3;
		else			num = 4;
		
		// ia holds records [count, count*3 coordinates]; this counts records with the wanted
		// vertex count, and none means null.
		for(i = 0; i < ia.Length; i += ia[i]*3 + 1)	if(ia[i] == num)	icount++;
		if(icount == 0)	return null;
		
		pr = new Primitive(type, 2560, icount);
		vertex = pr.getVertexArray();
		color = pr.getColorArray();
		
		// Other records are skipped by their length; e.g. for type 3 with {3, 9 ints, 4, 12 ints}
		// only the first is copied. Each face gets colour clr.
		for(i = 0, j = 0; i < ia.Length; i++) {
			if (ia[i] != num) {
				i += ia[i] * 3;
				continue;
			}

			int mx = j * num * 3;
			int my = (j + 1) * num * 3;

			for (int t = mx; t < my; t++) {
				vertex[t] = ia[++i];
			}
			color[j] = clr;
			j++;
		}
		
		createNormalArray(pr);
		
		return pr;
	}
	
	public Vector3D createNormalArray(int[] ia, int idx)
	{
		Vector3D r = null;
		Vector3D v = null;
		
		// Edges from the first vertex to the next two; the result is r after r.cross(v), so its
		// direction follows the vertex order.
		r = new Vector3D(ia[idx+3] - ia[idx], ia[idx+4] - ia[idx+1], ia[idx+5] - ia[idx+2]);
		v = new Vector3D(ia[idx+6] - ia[idx], ia[idx+7] - ia[idx+1], ia[idx+8] - ia[idx+2]);

		r.cross(v);
		
		return r;
	}
	
	public void createNormalArray(Primitive pr)
	{
		int i;
		int idx;

		int[] na = null;
		Vector3D v = null;
		
		// Each quad takes 12 ints and each triangle 9, and a face normal comes from its first
		// three vertices, scaled by 4096 before Primitive.normalize.
		idx = 12;
		if(pr.getPrimitiveType() == 3)	idx = 9;
		
		na = pr.getNormalArray();
		
		for(i = 0; i < pr.size(); i++) {
			v = createNormalArray(pr.getVertexArray(), i*idx);
			
			na[i*3+0] = (int)(v.getX() * 4096);
			na[i*3+1] = (int)(v.getY() * 4096);
			na[i*3+2] = (int)(v.getZ() * 4096);
			
			Primitive.normalize(na, i*3);
		}
	}
	
	public void develop()
	{
		int k;
		int j;
		int a;
		int b;

		int c;
		int d;
		int e;
		int h;
		int x;
		int w;
		int m;
		int n;
		int i;
		int l;
		int p;

		for(k = 0; k < Station.size(); k++) {
			if(Station.m_Y[k] == -1)	continue;
			//乗客判断
			n = 0;
			// The station's larger count picks the kind: PDH builds kind 0 (types 7..18) with
			// offsets up to 15 cells; PDO builds kind 1 with half the count and offsets up to 3
			// cells.
			j = 256;
			m = 0;
			b = Station.m_PDH[k];
			if(Station.m_PDH[k] < Station.m_PDO[k]) {
				n = 1;
				b = Station.m_PDO[k] / 2;
				m = -1;
				j = 128;
			}
			// Counts below 5 build nothing.
			if(b < 5)	continue;
			a = RND_get(j) * RND_get(j) / (64 * 64) * (RND_get(2) * 2 - 1);
			h = RND_get(j) * RND_get(j) / (64 * 64) * (RND_get(2) * 2 - 1);
			c = Station.m_Y[k] + a;
			d = Station.m_X[k] + h;
			//隣が
			e = eviction(c, d);
			if(n == 1) {
				//道か
				if(getMapTyp(c-1, d) >= 19)	m = 0;
				if(getMapTyp(c+1, d) >= 19)	m = 0;
				if(getMapTyp(c, d-1) >= 19)	m = 0;
				if(getMapTyp(c, d+1) >= 19)	m = 0;
				//儲かるか
				if(getMapTyp(c-1, d) >= 20)	b *= 2;
				if(getMapTyp(c+1, d) >= 20)	b *= 2;
				if(getMapTyp(c, d-1) >= 20)	b *= 2;
				if(getMapTyp(c, d+1) >= 20)	b *= 2;
			}
			// x shrinks with each road running past the cell, so distance from the station matters
			// less there.
			x = 5 / (getRoadNeighbor(c, d) + 1);
			// The cap keeps b*500 + b*250 inside int: 2863311*750 is 2,147,483,250.
			if(b > 2863311) b = 2863311;
			
			// Level is the fourth root of a random amount over the distance cost, minus e plus m;
			// e.g. b=100, offsets 0, no roads, random 0, roots truncated: 12/5 = 2, so type 8 on a
			// type 2 cell.
			i = Math.sqrt(Math.sqrt(RND_get(b *  500) + b *250)) / (abs(a)*x+5+abs(h)*x) - e + m;
			// A cell that costs more to clear than the level reached is left, except type 3.
			if(i < 1 || (e > i && getMapTyp(c, d) != 3))	continue;
			if(i >= 12)		i = 12;
			if(n == 0)	Station.m_PDH[k] = 0;
			else		Station.m_PDO[k] = 0;
			
			setMapTyp(c, d, i - 1 + n * 12 + 7);
			setMapPrm(c, d, 0);
		}
		//平均化
		for(p = 0; p < 16; p++) {
			j = RndMap[m_sdwa[14]];
			int my = j / 192;
			int mx = j % 192;
			// A station cell's value moves by one toward the square root of its PLM, at most 127.
			if(m_sbaMapTyp[j] == 6) {
				l = m_sbaMapPrm[j];
				if(m_sbaMapVal[j] < Math.sqrt(Station.m_PLM[l]) && m_sbaMapVal[j] < 127)	addMapVal(j, 1);
				else																		addMapVal(j, -1);
			}
			else {
				// Other cells rise to the best neighbour value less one, or less two if not type
				// 5; cells with value above 1 that a road should reach become type 5.
				w = searchNeiLandVal(j) - 1;
				if(m_sbaMapTyp[j] != 5)	w--;
				if(m_sbaMapVal[j] < w)	setMapVal(j, w);
				
				a = getRoadExtends(j);
				if(a != 0 && m_sbaMapVal[j] > 1)	setMapTyp(my, mx, 5, a);
			}
			
			m_sdwa[14]++;
			if(m_sdwa[14] == 192*192)	m_sdwa[14] = 0;
		}
	}
	
	public int searchNeiLandVal(int yx)
	{
		int y;
		int x;
		int r;
		int a;
		
		y = yx / 192;
		x = yx % 192;
		
		r = -1;
		
		// Best value of the four neighbours; off-map ones count as -1.
		a = getMapVal(y-1, x);
		if(r < a)	r = a;
		a = getMapVal(y+1, x);
		if(r < a)	r = a;
		a = getMapVal(y, x  -1);
		if(r < a)	r = a;
		a = getMapVal(y, x  +1);
		if(r < a)	r = a;
		
		return r;
	}
	
	public int diffVector(int a, int b)
	{
		int c;
		int d;
		
		// Shortest difference between two of eight directions; e.g. 1 and 7 give 2.
		c = abs(a - b);
		if(c < 4)	d = c;
		else		d = 8 - c;
		return d;
	}
	
	public int distance(int a, int b)
	{
		int x;
		int y;
		
		y = Station.m_Y[a] - Station.m_Y[b];
		x = Station.m_X[a] - Station.m_X[b];
		return Math.sqrt(y*y + x*x);
	}
	
	public void drawArrow()
	{
		int d;
		int n;
		
		int a;
		int b;
		
		int canvX;
		int[] xlist;
		int[] ylist;

		// In 3D the arrow is drawn by putMap3D.
		if(m_sba[6]==1)	return;
		
		// Tip is twice the direction vector from the cell centre and the base is perpendicular to
		// it; screen y is flipped.
		d = (m_iBlockSize + 1) / 2;
		n = getVY(m_iArrow)*d;
		a = getVX(m_iArrow)*d;
		b = getPYfromMY_AY()-d;
		canvX = getSXfromMX_AX()+d;
		ylist = new int[3];
		xlist = new int[3];
		ylist[0] = b - n*2;	xlist[0] = canvX + a*2;
		b += n/4;			canvX -= a/4;
		xlist[1] = canvX + n/2;	ylist[1] = b + a/2;
		xlist[2] = canvX - n/2;	ylist[2] = b - a/2;
		m_tug.setColor(0xFF0000);
		m_tug.m_g.fillPolygon(xlist, ylist, 3);
	}
	
	public int eviction(int y, int x)
	{
		int r;
		int a;
		a = getMapTyp(y, x);
		
		// Off-map and types 0, 4, 5, 6 cannot be replaced; types 1 and 2 are free, 3 costs 2, and
		// developed levels cost 2^(level+1), e.g. type 10 costs 16.
		if(a == -1)									r = int.MaxValue;
		else if(a == 4 || a == 5 || a == 6 || a==0)	r = int.MaxValue;
		else if(a == 2 || a == 1)					r = 0;
		else if(a == 3)								r = 2;
		else if(a < 19)								r = pow_2(a - 7) * 2;
		else										r = pow_2(a - 19) * 2;
		
		return r;
	}
	
	public void extendRail(int d, int s)
	{
		int y;
		int x;
		
		int dist;
		int pointDir;

		int[] stations;
		int[] rails;
		int limit;
		
		int ty;
		int tx;
		int prevDist;
		int step;
		
		int cy;
		int cx;
		
		int[] ends;
		int dy, dx;
		
		int ny;
		int nx;
		int st;
		int price;
		int angle;
		
		// The 360° angle is quantized to 16 directions, then limited by the start point. From a
		// cell corner any of the 16 may be used, but an axis direction leans half a step to the
		// side of the angle. From an edge midpoint only directions crossing that edge are allowed.
		angle = d;
		d = TUJLib.getAngle16from360(d);
				
		y = getVY(d);
		x = getVX(d);

		if(m_iFY % 64 == 0 && m_iFX % 64 == 0) {
			if(abs(y) + abs(x) == 2) {
				if(x == 0) {
					if(angle > 90 && angle < 270)	x = -1;
					else					x = 1;
				}
				else {
					if(angle < 180)	y = 1;
					else			y = -1;
				}
			}
		}
		else if(m_iFY % 64 == 0) {
			if(abs(y) < 2)	return;
			if(abs(x) == 2)	x /= 2;
		}
		else {
			if(abs(x) < 2)	return;
			if(abs(y) == 2)	y /= 2;
		}

		// From here y, x are a half-cell step (32 per unit of the vector).
		d = TUJLib.getAngle360(y, x);
		y *= 64/2;
		x *= 64/2;
		
		m_sqwCost = 0;
		
		cy = 0;
		cx = 0;
		// Starting one step behind makes the first pass examine the start point itself; dist -1
		// marks that first pass.
		ny = m_iFY - y;
		nx = m_iFX - x;
		
		stations = new int[1001];
		stations[0] = 0;
		
		pointDir = -1;
		dist = -1;
		limit = int.MaxValue;
		prevDist = int.MaxValue;
		
		for(step = 0; dist < prevDist && step < limit; step++)
		{
		
		cy = ny;
		cx = nx;
		ny = cy + y;
		nx = cx + x;
		// A branch found on the previous pass is placed now, for 500.
		if(pointDir != -1) {
			m_sqwCost += 500;
			addPoint(cy, cx, pointDir, s);
			pointDir = -1;
		}
		ends = Rail.searchRailEnd(ny, nx);
		rails = Rail.getRailAll(ny, nx);
		// A single rail end with one rail: a bend over 30 degrees stops, and later passes run at
		// most two more steps to join it.
		if(ends != null && ends.Length == 1 && rails.Length == 1) {
			if(TUJLib.diffAngle90(d, Rail.getAngle360(ends[0])) > 30)	break;
			if(dist != -1)	limit = step + 2;
		}
		else if(rails != null) {
			// On an existing rail a branch is tested toward the next point at the start and back
			// toward the last point later; a later branch also adds that cell's price and ends
			// after two more steps.
			if(dist == -1) {
				ty = ny + y;
				tx = nx + x;
			}
			else {
				ty = ny - y;
				tx = nx - x;
			}
			if(Bunki.isSet(ny, nx, d, ty, tx) != 0) {
				if(dist != -1) {
					pointDir = (d + 180) % 360;
					m_sqwCost += getPrice(getMYfromRY(ny), getMXfromRX(nx));
					limit = step + 2;
				}
				else	pointDir = d;
			}
			else {
				if(dist == -1)	break;
				if(Rail.isSetCross(ny, nx, d)==0)	break;
			}
		}
		// Stops when the next point is no closer to the cursor than the current one.
		dy = m_swa[3] - cy;
		dx = m_swa[4] - cx;
		
		prevDist = dy*dy + dx*dx;
		dy = m_swa[3] - ny;
		dx = m_swa[4] - nx;
		dist = dy*dy + dx*dx;
		
		if(dist >= prevDist)	break;
		
		// The cell under the half-step costs its price plus 36; when building, cells after the
		// first pass are paid, become rail (type 4) tied to the nearest station, and are listed
		// for setRailForm.
		ty = (cy + y/2) / 64;
		tx = (cx + x/2) / 64;
		price = getPrice(ty, tx);
		m_sqwCost = m_sqwCost + (price + 36);
		
		if(s != 0 && step > 0) {
			m_la[3] += price;
			addFund(-price);
			st = searchStationNeighbor(ty, tx);
			setMapTyp(ty, tx, 4, st);
			stations[0]++;
			stations[stations[0]] = st;
		}
		
		}//for(step...
		
		// With no step made the cost is 0; planning draws the preview in yellow; building adds the
		// rail and moves the start to its end so the next extension continues from there.
		if(dist == -1)		m_sqwCost = 0;
		else if(s == 0)		putRail(m_iFY, m_iFX, cy, cx, 0xFFFF00);
		else {
			Rail.add((short)m_iFY, (short)m_iFX, (short)cy, (short)cx);
			for(ty = 1; ty <= stations[0]; ty++)
				setRailForm(stations[ty]);
			
			m_iFY = cy;
			m_iFX = cx;
		}
	}

	public int getAngle(int pa, int pb)
	{
		int a, b, c, d;
		
		// Difference between two four-way directions, 0..2.
		d = getDirection(pa);
		c = getDirection(pb);
		a = abs(d - c);
		if(a < 2)	b = a;
		else		b = 4 - a;
		
		return b;
	}
	
	public int getClrR(int c)
	{
		return getByteFromInt(c, 2);
	}
	
	public int getClrG(int c)
	{
		return getByteFromInt(c, 1);
	}
	
	public int getClrB(int c)
	{
		return getByteFromInt(c, 0);
	}

	public int getByteFromInt(int v, int n)
	{
		int r;
		
		// For n 2 the value is shifted without a mask, so only colours with a zero top byte give
		// 0..255.
		if(n == 0)		r = v & 0xFF;
		else if(n == 1)	r = (v >> 8) & 0xFF;
		else			r = (v >> 16);
		
		return r;
	}
	
	public int getMfU(long a)
	{
		// One cell is 64 rail units and one rail unit 288,000,000 units; getUfM adds half a cell
		// to reach the centre. E.g. getUfM(2) = 46,080,000,000, which getMfU turns back to 2.
		return (int)((a + 626065408L) / 18432000000L);
	}
	
	public int getRfU(long a)
	{
		// Adding half a rail unit rounds to the nearest one.
		return (int)((a + 144000000L) / 288000000L);
	}
	
	public long getUfM(int a)
	{
		return a * 1152L * 1000 * 1000 * 16 + 9216000000L;
	}
	
	public long getUfR(int a)
	{
		return a * 1152L * 1000 * 250;
	}

	public int getMYfromSY(int y)
	{
		// Screen y to rail: offset from mid screen, scaled by 64/m_iBlockSize, plus the view
		// centre; e.g. block 16, height 480, y 260, centre 6400 gives 6480, cell 101.
		return getMYfromRY(getRYfromSY(y));
	}
	
	public int getMYfromRY(int y)
	{
		return y / 64;
	}
	
	public int getRYfromSY(int y)
	{
		y -= getHeight() / 2;
		y = y * 64 / m_iBlockSize;
		return y + m_swa[5];
	}
	
	public short getRYfromMY(int y)
	{
		return (short)(y * 64);
	}
	
	/// <summary>
	/// Centre of the cell in rail units.
	/// </summary>
	public short getRYfromMYC(int y)
	{
		return (short)(getRYfromMY(y)  + 32);
	}
	
	public int getSYfromMY(int y)
	{
		return getSYfromRY(y * 64);
	}
	
	public int getPYfromMY(int y)
	{
		// P coordinates are screen rows flipped: height - y - 1.
		return getHeight() - getSYfromMY(y) - 1;
	}
	
	public int getPYfromMY_AY()
	{
		return getPYfromMY(m_swa[1]);
	}
	
	public int getSYfromRY(int y)
	{
		y = y - m_swa[5];
		y = y * m_iBlockSize / 64;
		return y + getHeight() / 2;
	}
	
	public int getPYfromRY(int y)
	{
		return getHeight() - getSYfromRY(y) - 1;
	}
	
	public int getMXfromSX(int x)
	{
		return getMXfromRX(getRXfromSX(x));
	}
	
	public int getMXfromRX(int x)
	{
		return x / 64;
	}
	
	public int getRXfromSX(int x)
	{
		x -= getWidth() / 2;
		x = x * 64 / m_iBlockSize;
		return x + m_swa[6];
	}
	
	public short getRXfromMX(int x)
	{
		return (short)(x * 64);
	}
	
	public short getRXfromMXC(int x)
	{
		return (short)(getRXfromMX(x) + 32);
	}
	
	public int getSXfromMX(int x)
	{
		return getSXfromRX(x * 64);
	}
	
	public int getSXfromMX_AX()
	{
		return getSXfromMX(m_swa[2]);
	}
	
	public int getSXfromRX(int x)
	{
		x = x - m_swa[6];
		x = x * m_iBlockSize / 64;
		return x + getWidth() / 2;
	}

	public int getDiaTime()
	{
		// 10-minute slot of the day, 0..143; clock 5,100,000 ms (1 h 25 min) gives 8.
		return (int)(m_la[0] / 1000 / 60 / 10 % 144);
	}
	
	public int getDirection(int p)
	{
		int r;
		
		r = 0;
		
		// Either bit of each pair gives the same direction 0..3; the lowest pair wins and no bit
		// gives 0.
		if     (0 != (p & (1 | 0x10)))		r = 0;
		else if(0 != (p & (2 | 0x20)))		r = 1;
		else if(0 != (p & (4 | 0x40)))		r = 2;
		else if(0 != (p & (8 | 0x80)))		r = 3;

		return r;
	}

	public DJFont getDJFont()
	{
		// Before state 11 the medium font is always used; after it m_sba[11] chooses 0 medium, 1
		// small, else tiny.
		if(m_sba[11] == 0 || m_iState < 11)	return m_fontM;
		else if(m_sba[11]==1)				return m_fontS;
		else								return m_fontT;
	}

	public int getFontSize()
	{
		return getDJFont().getHeight();
	}
	
	public int getHour(int ams)
	{
		return (int)((m_la[0] + ams) / 1000 / 60 / 60);
	}
	
	public int getHour()
	{
		return getHour(0);
	}
	
	public int getLandValue(int y, int x)
	{
		return getLandValue(getMapVal(y, x));
	}
	
	public int getLandValue(int v)
	{
		// 64 at value 0, doubling every 8 steps.
		return pow_2_8(v) / 4;
	}
	
	public int getTextWidth()
	{
		// Screen width in half font heights.
		return getWidth() * 2 / getFontSize();
	}
	
	public int getVector(int d)
	{
		int v;
		
		v = -1;
		
		// Index 0..7 of the lowest set direction bit, -1 when none.
		if     ((d & 1) != 0)	v = 0;
		else if((d & 2) != 0)	v = 1;
		else if((d & 4) != 0)	v = 2;
		else if((d & 8) != 0)	v = 3;

		else if((d & 0x10) != 0)	v = 4;
		else if((d & 0x20) != 0)	v = 5;
		else if((d & 0x40) != 0)	v = 6;
		else if((d & 0x80) != 0)	v = 7;

		return v;
	}
	
	public int getVectorDiff(int v, int w)
	{
		int r;
		r = abs(v - w);
		// Wrapped difference on eight directions; 4 stays 4.
		if(r>4)	r = 8-r;
		return r;
	}
	
	public int getVectorDiffFromD(int a, int b)
	{
		return getVectorDiff(getVector(a), getVector(b));
	}

	//DIA

	public int getMapPrm(int y, int x)
	{
		// Off-map coordinates read as -1, like the other getMap getters.
		int r;
		
		if(y < 0 || y >= 192 || x < 0 || x >= 192)
			r = -1;
		else
			r = m_sbaMapPrm[y * 192 + x];
		
		return r;
	}


	public int getMapPr2(int y, int x)
	{
		int r;
		
		if(y < 0 || y >= 192 || x < 0 || x >= 192)
			r = -1;
		else
			r = m_sbaMapPr2[y * 192 + x];
		
		return r;
	}


	public int getMapVal(int y, int x)
	{
		int r;
		
		if(y < 0 || y >= 192 || x < 0 || x >= 192)
			r = -1;
		else
			r = m_sbaMapVal[y * 192 + x];
		
		return r;
	}
	
	public int getMapTrain(int y, int x)
	{
		int i;
		
		// First train whose first position lies in the cell, -1 if none.
		for(i = 0; i < Train.size(); i++) {
			if(getMfU(Train.m_aMY[i * 2]) != y)	continue;
			if(getMfU(Train.m_aMX[i * 2]) != x)	continue;
			break;
		}
		
		if(i == Train.size())	i = -1;
		
		return i;
	}
	
	public int getMapTyp(int y, int x)
	{
		int r;
		
		if(y < 0 || y >= 192 || x < 0 || x >= 192)
			r = -1;
		else
			r = m_sbaMapTyp[y * 192 + x];
		
		return r;
	}
	
	public int getRoadExtends(int a)
	{
		int b, c, d;
		
		b = m_sbaMapTyp[a];
		d = m_sbaMapPrm[a];
		
		// Rail, station and a full crossroad (85 is 1|4|16|64) never extend; other cells collect
		// the road bits each neighbour offers.
		if(b==4 || b==6 || (b==5 && d==85)) {
			c = 0;
		}
		else {
			c = getRoadExtends_main(a, -1,  0) |
				getRoadExtends_main(a,  1,  0) |
				getRoadExtends_main(a,  0, -1) |
				getRoadExtends_main(a,  0,  1);
		}

		return c;
	}
	
	public int getRoadExtends_main(int a, int w, int v)
	{
		int b, c, d, i, j;
		
		d = a / 192 + w;
		c = a % 192 + v;
		
		i = getMapTyp(d, c);
		j = getMapPrm(d, c);
		
		// A road neighbour extends only along its own axis: 1|16 for rows above and below, 4|64
		// for columns either side.
		if(i==5) {
			if((j&(1|16))!=0 && v==0)	return (1|16);
			if((j&(4|64))!=0 && w==0)	return (4|64);
		}

		// A rail neighbour with a valid parameter gives a crossing on the same axis.
		if(i == 4 && getMapPrm(d, c) != -1) {
			if(v == 0)		b = (1|16);
			else 			b = (4|64);
		}
		//6
		else if(i != 6) {
			b = 0;
		}
		else {
			// A station neighbour counts only if the cell beyond it is rail with Pr2 not -1.
			d+=w;
			c+=v;
			if(getMapTyp(d, c) != 4)		b = 0;
			else if(getMapPr2(d, c) == -1)	b = 0;
			else if(v == 0)	b = (1|16);
			else			b = (4|64);
		}
		return b;
	}
	
	public int getRoadNeighbor(int y, int x)
	{
		int r;
		
		r = 0;
		
		// Counts roads that run past the cell rather than toward it.
		if(getMapTyp(y-1, x) == 5 && getMapPrm(y-1, x) == (4|64))	r++;
		if(getMapTyp(y+1, x) == 5 && getMapPrm(y+1, x) == (4|64))	r++;
		if(getMapTyp(y, x-1) == 5 && getMapPrm(y, x-1) == (1|16))	r++;
		if(getMapTyp(y, x+1) == 5 && getMapPrm(y, x+1) == (1|16))	r++;
		
		return r;
	}
	
	public int getRRate()
	{
		int r;
		
		// Refresh interval in ms for paint, chosen by m_sba[10].
		switch(m_sba[10]) {
			case 0:		r = 16;		break;
			case 1:		r = 20;		break;
			case 2:		r = 40;		break;
			case 3:		r = 50;		break;
			case 4:		r = 100;	break;
			case 5:		r = 200;	break;
			default:	r = 1000;	break;
		}
		
		return r;
	}
	
	public int getVX(int d)
	{
		int r;
		
		// Maps 16 directions to steps of size 2: 0 is (y 0, x 2), 4 is (2, 0), 8 is (0, -2), 12 is
		// (-2, 0), diagonals (±2, ±2) and odd ones in between, e.g. 1 is (1, 2).
		if     (d >=  6 && d <= 10)	r = -2;
		else if(d ==  5 || d ==  11)	r = -1;
		else if(d ==  4 || d ==  12)	r =  0;
		else if(d ==  3 || d ==  13)	r =  1;
		else					r =  2;
		
		return r;
	}
	
	public int getVY(int d)
	{
		int r;
		
		if     (d >=  2 && d <= 6)	r =  2;
		else if(d ==  1 || d ==  7)	r =  1;
		else if(d ==  0 || d ==  8)	r =  0;
		else if(d ==  9 || d ==  15)	r = -1;
		else					r = -2;
		
		return r;
	}
	
	public byte renewBlockSize(int a)
	{
		int x, y;
		byte r;
		int h;
		
		// Diagram cells are 1/80 of the screen each way.
		m_iDiaSizeY = getHeight() / 80;
		m_iDiaSizeX = getWidth() / 80;
		
		h = m_iBlockSize;

		// a changes the zoom step; below 1 it wraps to 7.
		m_swa[0] = (short)(m_swa[0] + a);
		if (m_swa[0] < 1)	m_swa[0] = 7;

		if(getHeight() < getWidth())	y = getHeight();
		else						y = getWidth();
		// Block size is min(side)*8/zoom/20 but at least max(2, side/192); e.g. side 480 at zoom 2
		// gives 96.
		if(2 > y/192)	x = 2; else	x = y / 192;
		if(y*8/m_swa[0] / 20 > x)	m_iBlockSize = y*8/m_swa[0] / 20; else					m_iBlockSize = x;
		while(getPYfromMY_AY() < getFontSize() + m_iBlockSize)	m_swa[1]--;
		while(getPYfromMY_AY() > getHeight() - getFontSize())	m_swa[1]++;
		while(getSXfromMX_AX() > getWidth() - m_iBlockSize * 2)	m_swa[2]--;
		while(getSXfromMX_AX() < m_iBlockSize)					m_swa[2]++;
		// Returns 1 when the size changed, or when already at the minimum and a asked to grow.
		if(h == m_iBlockSize && (m_iBlockSize != x || a <= 0))	r = 0;
		else													r = 1;
		
		return r;
	}
	
	public void renewDiaPos()
	{
		m_iDiaPos = getDiaTime();
	}
	
	public int nextFrame(int ms)
	{
		int sc;
		long h;
		int c;
		
		if(ms == 0)	return 0;
		
		sc = 0;
		// Nothing advances while m_sba[2] is positive.
		if(ms == 0 || m_sba[2] > 0)	return 0;
		do {
			// Chunks are at most an hour and cut at the hour boundary; e.g. clock 0:59:30 and ms
			// 60000 gives 30000.
			if(ms - sc < 60 * 60 * 1000)	c = ms - sc;
			else							c = 60 * 60 * 1000;
			h = getHour(c);
			if(h!=getHour())	c = (int)((60 * 60 * 1000) - m_la[0] % (60 * 60 * 1000));
			
			h = getHour();
			int size = advanceTrain(c);
			sc += size;
			// After an hour boundary, passengers renew for the hour that ended, develop runs and
			// the date display updates.
			if(getHour() != h) {
				//乗客再生産
				renewPassenger((int)(h % 24));
				develop();
				putDT();
			}
			if(m_la[0] == 165542400000L)	break;
			// advanceTrain consuming less than asked ends the frame early; the return is the ms
			// actually used.
			if(size != c)	break;
		} while(ms > sc);
		putDT();
		return sc;
	}
	
	//TIME
	
	public void getTimeString(ref J_String a, long t)
	{
		Calendar c = null;
		c = Calendar.getInstance();
		c.setTimeInMillis(t);
		getTimeString_main(ref a, c);
	}
	
	public void getTimeString_main(ref J_String a, Calendar c)
	{
		int textWidth;
		textWidth = getTextWidth();
		// Wider screens show more Calendar fields: four at 25 text units or more, three at 23,
		// else two.
		if(textWidth >= 25)
			createTimeString(ref a, c.get(4), c.get(5), c.get(6), c.get(7));
		else if(textWidth >= 23)
			createTimeString(ref a, c.get(4), c.get(5), c.get(6));
		else
			createTimeString(ref a, c.get(4), c.get(5));
	}

	public void paint(Graphics g)
	{
	
	if(m_iState < 2)	return;
	if(m_b2IME!=0)	return;
	m_bPaint = 1;
	
	uint c;
	
	// Elapsed time is capped at one refresh interval per paint; e.g. rate 50, last 1000, now 1200
	// gives last 1050, and a gap over ten intervals resets to now.
	if((uint)getRRate() < Module1.timeGetTime() - m_dwLastRefresh)	c = (uint)getRRate();
	else															c = Module1.timeGetTime() - m_dwLastRefresh;
	
	m_dwLastRefresh += c;

	if(Module1.timeGetTime() - m_dwLastRefresh > (uint)(getRRate()*10))		m_dwLastRefresh = Module1.timeGetTime();
	
	g.@lock();
	
	m_tug.m_g = g;
	
	TUW_Text.m_tug = m_tug;
	TUWnd.m_tug = TUW_Text.m_tug;
	
	m_tug.setFont(getDJFont());
		
	// Windows are drawn in order, so later ones cover earlier ones.
	switch(m_iState) {
		case 2:
		case 3:
		case 4:
		//Schedule Open
		TUWnd2.put(m_iWndBG);
		
		TUWnd2.put(m_iWndTitleBG);
		
		switch(m_iState) {
			case 2:
				TUWnd2.put(m_iWndTitleMenu);
				if(m_iMsgWait != 0)		TUWnd2.put(m_iWndMsg);
				break;
			case 3:
				TUWnd2.put(m_iWndTitleHajime);
				if(m_iMsgWait != 0)		TUWnd2.put(m_iWndMsg);
				break;
			case 4:
				TUWnd2.put(m_iWndTitleSonotaA);
				break;
		}
		
		break;

		case 5:
		//MainMenu
		TUWnd2.put(m_iWndBG);
		
		TUWnd2.put(m_iWndTitleBG);
		TUWnd.setString(m_iWndTitleLogin, 4, new J_String(LoginID));
		J_String f = null;
		toAsterString(ref f, LoginPass);
		TUWnd.setString(m_iWndTitleLogin, 5, f);
		TUWnd2.put(m_iWndTitleLogin);
		TUWnd.setY(m_iWndYesNo, getHeight()*3/5);
		TUWnd2.put(m_iWndYesNo);
		
		if(m_iMsgWait != 0)		TUWnd2.put(m_iWndMsg);
		
		break;
		
		case 6:
		//MainMenu-
		
		TUWnd2.put(m_iWndBG);
		
		
		TUWnd2.put(m_iWndTitleBG);
		TUWnd2.put(m_iWndTitleLogin);
		
		TUWnd2.put(m_iWndMsg);
		
		break;
		
		case 7:
		TUWnd2.put(m_iWndBG);
		
		TUWnd2.put(m_iWndTitleBG);
		
		TUWnd2.put(m_iWndTitleSonotaB);
		
		if(m_iMsgWait != 0)		TUWnd2.put(m_iWndMsg);
		break;

		case 8:
		case 9:
		TUWnd2.put(m_iWndMsg);
		break;

		case 10:
		m_tug.setColor(0x000000);
		g.fillRect(0, 0, getWidth(), getHeight());
		break;

		case 11:
		
		// The map is redrawn unless a command or diagram window is open, m_bRepaint is set and no
		// m_bPutMap is pending; then the windows are drawn over the last map.
		if((m_bCmd==0 && m_bPointDia==0 && m_bFormDia==0) || m_bRepaint==0 || m_bPutMap !=0) {
			m_bPutMap = 0;
			putMap(g);
		}
		
		//SEREKSON

		TUWnd2.put(m_iWndDate);
		TUWnd2.put(m_iWndTime);
		if(m_sba[4] != 0) {
			int b;
			
			// Fund window height follows m_sba[4] & 3, with 4 counting as one row.
			b = m_sba[4] & 0x03;
			if(m_sba[4] == 4)	b = 1;
			TUWnd.m_iaY[m_iWndFund] = getHeight() - (getFontSize()*13)/6 * b;
			TUWnd2.put(m_iWndFund);
		}
		if(m_bTrain!=0)	TUWnd2.put(m_iWndTrainList);
		if(m_bCmd!=0) {
			TUWnd2.put(m_iWndCmd);
			if(m_bCRail!=0)			TUWnd2.put(m_iWndCRail);
			if(m_bCTrain!=0)		TUWnd2.put(m_iWndCTrain);
			if(m_bCStation!=0)		TUWnd2.put(m_iWndCStation);
			if(m_bCTochi!=0)		TUWnd2.put(m_iWndCTochi);
			if(m_bCFunc!=0)			TUWnd2.put(m_iWndCFunc);
			if(m_bCFCBalance!=0)	TUWnd2.put(m_iWndCFCBalance);
			if(m_bCFCRRate!=0)		TUWnd2.put(m_iWndCFCRRate);
			if(m_bCFCFont!=0)		TUWnd2.put(m_iWndCFCFont);
		}
		if(m_bCTrain!=0)	TUWnd2.put(m_iWndCTrain);
		
		// The cursor kind decides: cell cursor, rail cursor, or the plan preview when a start
		// point exists.
		if(m_bCursorM != 0)		putCursorM(g);
		else if(m_bCursorR != 0)	putCursorR(g);
		else if(m_iFY != -1)		putPlan();
		if(m_iArrow != -1)		drawArrow();
		if(m_bPointDia!=0)		putPointDia();
		if(m_bFormDia!=0 )		putFormDia();
		if(m_bTrainCmd!=0)		TUWnd2.put(m_iWndTrainCmd);
		if(m_iTrainNo != -1) {
			putTrainState();
			TUWnd2.put(m_iWndTrainState);
			TUWnd2.put(m_iWndTrainStateB);
		}
		if(m_bBuyTrain != 0) {
			putBuyTrain();
			TUWnd2.put(m_iWndBuyTrain);
		}
		if(m_iMsgWait != 0)		TUWnd2.put(m_iWndMsg);
		if(m_bYesNo != 0) {
			TUWnd.setY(m_iWndYesNo, getHeight()*3/5);
			TUWnd2.put(m_iWndYesNo);
		}

		break;
		
		case 12:
		
		putMap(g);
		//SEREKSON

		TUWnd2.put(m_iWndDate);
		TUWnd2.put(m_iWndTime);
		TUWnd2.put(m_iWndRank);
		// The yes/no window shows only when fund plus assets exceed m_la[4].
		if(m_la[4] < m_la[1] + m_la[3]) {
			TUWnd.setY(m_iWndYesNo, getHeight() / 2 + m_fontM.getHeight()*6/2);
			TUWnd2.put(m_iWndYesNo);
		}
		
		break;
		
		case 13:
		//ポイントメッセージ
		TUWnd2.put(m_iWndEntryMain);
		TUWnd2.put(m_iWndEntryCmd);
		break;
		
		case 14:
		
		putMap(g);
		//SEREKSON

		TUWnd2.put(m_iWndDate);
		TUWnd2.put(m_iWndTime);
		TUWnd2.put(m_iWndRank);

		break;
		case 15:
		//ポイントメッセージ
		TUWnd2.put(m_iWndRankResultMain);
		TUWnd2.put(m_iWndRankResultCmd);
		break;
	}
	
	g.unlock(1);
	
	m_bRepaint = 0;
	m_bPaint = 0;
	}
	
	public int getCursorY(int y)
	{
		// Cell to screen y using the view centre in whole cells; not flipped.
		return (y - m_swa[5] / 64) * m_iBlockSize + getHeight()/2;
	}
	
	public int getCursorX(int x)
	{
		return (x - m_swa[6] / 64) * m_iBlockSize + getWidth()/2;
	}
	
	public int getPrice(int my, int mx)
	{
		int r;

		int c=0;
		int n;

		c = getMapTyp(my, mx);
		n = getLandValue(my, mx);

		// Rail and type 0 cells cost nothing, type 3 costs land + 100, and developed cells add
		// 2^L*(L+2)*200; e.g. type 9 adds 3200.
		if(c == 0)	r = 0;
		else if(c == 4)		r = 0;
		else if(c == 3)		r = n + 100;
		else if(c >= 7 && c <= 18)	{
			c -= 7;
			r = n + pow_2(c) * (c + 2) * 200;
		}
		else if(c >= 19 && c <= 30)	{
			c -= 19;
			r = n + pow_2(c) * (c + 2) * 200;
		}
		else				r = n;

		return r;
	}

	public void selectRegion(int y, int x, int w, int v, int s)
	{
		int d;
		int c;
		
		// In 3D the selection flags are rebuilt from scratch.
		if(m_sba[6]==1) {
			for(c = 0; c < 192*192; c++)	m_sbaSelectRegion[c] = 0;
		}

		m_sqwCost = 0;
		
		m_tug.setColor(0x666666);
		
		// Walks the inclusive rectangle from (y, x) to (w, v) in either direction; a sign of 0
		// means a single row or column, ended by the break checks.
		for(d = y; ; d+=getSign(w - y)) {
			for(c = x; ; c+=getSign(v - x)) {
				
				// With s of -1 or more, buyable cells add getPrice and become type s when s is 0
				// or more; below -1, type 0 cells add land value and become type 1 when s is -3.
				if(s >= -1) {
					//地所
					if(isBuyLand(d, c) != 0) {
						if(m_sba[6]==1) {
							m_sbaSelectRegion[d*192+c] = 1;
						}
						else {
							m_tug.m_g.drawRect(
								getSXfromMX(c),
								getPYfromMY(d) - m_iBlockSize,
								m_iBlockSize,
								m_iBlockSize
							);
						}
						m_sqwCost += getPrice(d, c);
						if(s >= 0)	setMapTyp(d, c, s);
					}
				}
				else {
					//地所
					if(getMapTyp(d, c) == 0) {
						if(m_sba[6]==1) {
							m_sbaSelectRegion[d*192+c] = 1;
						}
						else {
							m_tug.m_g.drawRect(
								getSXfromMX(c),
								getPYfromMY(d) - m_iBlockSize,
								m_iBlockSize,
								m_iBlockSize
							);
						}
						
						m_sqwCost += getLandValue(d, c);
						if(s == -3)		setMapTyp(d, c, 1);
					}
				}
				
				if(c == v)	break;
			}
			
			if(d == w)	break;
		}
	}

	public byte isBuyLand(int y, int x)
	{
		byte r;
		int t;
		
		t = getMapTyp(y, x);
		
		// Owned land, rail and stations cannot be bought.
		if(t==0 || t==4 || t==6)	r = 0;
		else							r = 1;
		
		return r;
	}
	
	public byte isPlugin(int n)
	{
		// Returns 1 for every n.
		return 1;
	}
	
	//3D MAP
	
	public void putMap3D()
	{
		int c;
		int a, d, g, i, n, m, l;
		
		Graphics3D g3d;
		Vector3D camV, lookV, upV;
		
		Light iLight;
		Light yLight;
		
		Transform trans;
		Transform groundTrans;

		int time;
		int yRef;
		int width;
		int height;
		
		int j, trainN, y, x;

		Transform rTrans;
		
		g3d = null;
		camV = null;
		lookV = null;
		upV = null;
		iLight = null;
		yLight = null;
		groundTrans = null;
		rTrans = null;
		trans = null;

		g3d = m_tug.m_g3;
		Module1.wglMakeCurrent(m_gl.m_hDC, Module1.g_hRC);
		
		// Clears the colour and depth buffers.
		Module1.glClear(0x4000u | 0x0100u);
		
		Module1.glLoadIdentity();
		
		// View size is the zoom times 128, widened along the longer screen side.
		height = m_swa[0]*128;
		width = m_swa[0]*128;
		if(getWidth() < getHeight())	height = height*getHeight()/getWidth();
		else							width  = width*getWidth()/getHeight();
		
		g3d.setParallelView(width, height);
		// 3D units are the cursor point / 25, 64 per cell like rail units; the camera sits 1000
		// back on both axes and 815 up.
		camV = new Vector3D(m_sdwa[13] / 25 - 1000, m_sdwa[12] / 25 - 1000, 815);
		lookV = new Vector3D(m_sdwa[13] / 25, m_sdwa[12] / 25, 0);
		upV = new Vector3D(0, 0, 1);
		
		m_trans.lookAt(camV, lookV, upV);
		g3d.setTransform(m_trans);
		
		iLight = new Light();
		iLight.setMode(128);
		iLight.setColor(0xffffff);
		iLight.setIntensity(4);
		g3d.addLight(iLight, null);
		
		// A directional light shines between 4:00 and 20:00 (l over one hour), weakest near the
		// ends; at noon its intensity is 0.82 - 1/11.
		time = (int)(m_la[0] % 86400000);
		n = 43200000 - time;
		l = 32400000 - abs(n);
		if(l > 60*60*1000) {
			yLight = new Light();
			yLight.setMode(129);
			yLight.setColor(0xffffff);
			yLight.setIntensity((float)(0.82f - 3.24E7/(float)l/11));
			yLight.setVector(new Vector3D((float)(-(float)n/1000d/60/60), 2, -3));
			g3d.addLight(yLight, null);
		}
		
		g3d.renderObject3D(m_prSea, null);
		
		i = 0;
		if(width>height)	yRef = width;
		else				yRef = height;
		
		// Only cells within yRef/64 of the cursor are drawn.
		n = yRef/64;
		y = m_swa[1] - n;
		x = m_swa[2] - n;
		g = m_swa[1] + n;
		m = m_swa[2] + n;
		
		// Ground is drawn in 8x8-cell tiles that overlap the window.
		for(j = 0; j < 192/8; j++) {
			for(a = 0; a < 192/8; a++) {
				if(j*8+7 < y || j*8 > g || a*8+7 < x || a*8 > m)	continue;
				
				n = j * 192/8 + a;
				
				g3d.renderObject3D(m_praGround[n], null);
				
				i++;
			}
		}
		
		for(d = 0; d < 192; d++) {
			for(c = 0; c < 192; c++) {
				if(d < y || d > g || c < x || c > m)	continue;
				
				// Types 7..30 use building group type - 7 at the cell centre.
				n = getMapTyp(d, c);
				if(n < 7 || n > 30)	continue;
				
				groundTrans = new Transform();
				
				groundTrans.translate(c * 64 + 32, d * 64 + 32, 0);
						
				g3d.renderObject3D(m_graBuilding[n - 7], groundTrans);
				
				i++;
			}
		}
		
		for(j = 0; j < Station.size(); j++) {
			if(Station.m_Y[j] < 0)			continue;
			if(Station.m_Y[j] < y || Station.m_Y[j] > g || Station.m_X[j] < x || Station.m_X[j] > m)	continue;

			rTrans = new Transform();
			rTrans.translate(Station.m_X[j] * 64 + 32, Station.m_Y[j] * 64 + 32, 0);
			
			g3d.renderObject3D(m_prPlatform, rTrans);
			
			i++;
		}
		
		for(trainN = 0; trainN < Train.size(); trainN++) {
			if(Train.isArrange(trainN)==0)	continue;
			
			if(Train.getMY(trainN, 0) < y || Train.getMY(trainN, 0) > g || Train.getMX(trainN, 0) < x || Train.getMX(trainN, 0) > m)	continue;
			
			// Every train shares m_prTrain, so its colour is set just before each render.
			setPrimitiveTrainClr(Train.m_Clr[trainN]);
			
			trans = new Transform();
			Train.renewRYX(trainN);
			trans.translate(Train.getRCX(trainN), Train.getRCY(trainN), 0);
			
			trans.rotate(0, 0, 1, TUJLib.getAngle360(Train.getAngle16(trainN)));
			
			g3d.renderObject3D(m_prTrain, trans);
			
			i++;
		}
		
		if(m_iFY != -1) {
			// With m_iFT 0 the stored rail preview is drawn; otherwise the selected cells.
			if(m_iFT == 0) {
				d = m_iPutRailFY;
				c = m_iPutRailFX;
				a = m_iPutRailTY;
				n = m_iPutRailTX;
				
				groundTrans = new Transform();

				groundTrans.translate((c + n) / 2, (d + a) / 2, 0);
				
				groundTrans.rotate(0, 0, 1, TUJLib.getAngle(d, c, a, n));
				
				i = TUJLib.getLength(d, c, a, n);
				groundTrans.scale((float)(i/64d), 1, 1);
				
				g3d.renderObject3D(m_prRail, groundTrans);
				
				i++;
			}
			else {
				for(d = 0; d < 192; d++) {
					if(d < y)	continue;
					else if(d > g)	break;
					
					for(c = 0; c < 192; c++) {
						if(c < x)	continue;
						else if(c > m)	break;
						
						if(m_sbaSelectRegion[d*192+c] == 0)	continue;
						
						rTrans = new Transform();
						
						rTrans.translate(getRXfromMX(c), getRYfromMY(d), 0);

						g3d.renderObject3D(m_prSelectRegion, rTrans);
						
						i++;
					}
				}
			}
		}
		
		// This loop reuses m, x, g and y, so the window bounds are lost after it. Each rail is
		// m_prRail moved to its midpoint, turned and stretched by length/64.
		for(d = 0; d < Rail.size(); d++) {
			if(Rail.isValid(d) == 0)	continue;
			
			m = Rail.m_iFY[d];
			x = Rail.m_iFX[d];
			g = Rail.m_iTY[d];
			y = Rail.m_iTX[d];
			
			groundTrans = new Transform();
			
			groundTrans.translate((x + y) / 2, (m + g) / 2, 0);
			
			groundTrans.rotate(0, 0, 1, TUJLib.getAngle(m, x, g, y));
			
			i = TUJLib.getLength(m, x, g, y);
			groundTrans.scale((float)(i/64d), 1, 1);
			
			g3d.renderObject3D(m_prRail, groundTrans);
			
			i++;
		}
		
		// The arrow replaces the cursor; a locked train hides the cursor.
		if(m_iArrow != -1) {
			rTrans = new Transform();
			
			rTrans.translate(getRXfromMX(m_swa[2]), getRYfromMY(m_swa[1]), 0);
			rTrans.rotate(0, 0, 1, m_iArrow*360/16);

			g3d.renderObject3D(m_prArrow, rTrans);
		}
		else if(m_bTrainLock == 0)	{
			set3dCursor();
			g3d.renderObject3D(m_prCursorP, null);
			g3d.renderObject3D(m_prCursorW, null);
		}
		
		g3d.flushBuffer();
	}
	
	public void set3dCursor()
	{
		int y, x;
		int[] vertex = null;
		
		// Pointer triangle with its tip on the ground at the 3D cursor and its base 120 up.
		vertex = m_prCursorP.getVertexArray();
		
		vertex[0] = m_sdwa[13] / 25;
		vertex[1] = m_sdwa[12] / 25;
		vertex[2] = 0;
		
		vertex[3] = m_sdwa[13] / 25 + 20;
		vertex[4] = m_sdwa[12] / 25 - 20;
		vertex[5] = 120;
		
		vertex[6] = m_sdwa[13] / 25 - 20;
		vertex[7] = m_sdwa[12] / 25 + 20;
		vertex[8] = 120;
		
		// Three nested square outlines around the cell, each four line segments of two points,
		// inset by 0, 3 and 6, at height 1.
		y = m_swa[1] * 64;
		x = m_swa[2] * 64;
		
		vertex = m_prCursorW.getVertexArray();
		vertex[0] = x - 7;
		vertex[1] = y - 7;
		vertex[2] = 1;
		vertex[3] = x + 70;
		vertex[4] = y - 7;
		vertex[5] = 1;
		vertex[6] = x + 70;
		vertex[7] = y - 7;
		vertex[8] = 1;
		
		vertex[9] = x + 70;
		vertex[10] = y + 70;
		vertex[11] = 1;
		vertex[12] = x + 70;
		vertex[13] = y + 70;
		vertex[14] = 1;
		vertex[15] = x - 7;
		vertex[16] = y + 70;
		vertex[17] = 1;
		
		vertex[18] = x - 7;
		vertex[19] = y + 70;
		vertex[20] = 1;
		vertex[21] = x - 7;
		vertex[22] = y - 7;
		vertex[23] = 1;

		vertex[0+24] = x - 7 + 3;
		vertex[1+24] = y - 7 + 3;
		vertex[2+24] = 1;
		vertex[3+24] = x + 70 - 3;
		vertex[4+24] = y - 7 + 3;
		vertex[5+24] = 1;
		vertex[6+24] = x + 70 - 3;
		vertex[7+24] = y - 7 + 3;
		vertex[8+24] = 1;
		
		vertex[9+24] = x + 70 - 3;
		vertex[10+24] = y + 70 - 3;
		vertex[11+24] = 1;
		vertex[12+24] = x + 70 - 3;
		vertex[13+24] = y + 70 - 3;
		vertex[14+24] = 1;
		vertex[15+24] = x - 7 + 3;
		vertex[16+24] = y + 70 - 3;
		vertex[17+24] = 1;
		
		vertex[18+24] = x - 7 + 3;
		vertex[19+24] = y + 70 - 3;
		vertex[20+24] = 1;
		vertex[21+24] = x - 7 + 3;
		vertex[22+24] = y - 7 + 3;
		vertex[23+24] = 1;

		vertex[0+48] = x - 7 + 6;
		vertex[1+48] = y - 7 + 6;
		vertex[2+48] = 1;
		vertex[3+48] = x + 70 - 6;
		vertex[4+48] = y - 7 + 6;
		vertex[5+48] = 1;
		vertex[6+48] = x + 70 - 6;
		vertex[7+48] = y - 7 + 6;
		vertex[8+48] = 1;
		
		vertex[9+48] = x + 70 - 6;
		vertex[10+48] = y + 70 - 6;
		vertex[11+48] = 1;
		vertex[12+48] = x + 70 - 6;
		vertex[13+48] = y + 70 - 6;
		vertex[14+48] = 1;
		vertex[15+48] = x - 7 + 6;
		vertex[16+48] = y + 70 - 6;
		vertex[17+48] = 1;
		
		vertex[18+48] = x - 7 + 6;
		vertex[19+48] = y + 70 - 6;
		vertex[20+48] = 1;
		vertex[21+48] = x - 7 + 6;
		vertex[22+48] = y - 7 + 6;
		vertex[23+48] = 1;
	}
	
	//MSG
	
	public unsafe void putMsg(sbyte* s, int t)
	{
		putMsg(new J_String(s), t);
	}
	
	public void putMsg(J_String s, int t)
	{
		// The message shows while m_iMsgWait is nonzero; cursor moves clear it.
		TUWnd.setString(m_iWndMsg, 0, new J_String(s));
		m_iMsgWait = t;
	}
	
	//RAIL
	
	public void putPlan()
	{
		// With s 0 no fund is charged, no map cell is set and Rail is left alone; only m_sqwCost
		// and the preview result.
		extendRail(TUJLib.getAngle360(m_swa[3] - m_iFY, m_swa[4] - m_iFX), 0);
	}

	//DIA
	
	public void putDiaData_plan(int y, int x, int f, int t)
	{
		// The 144 slots sit in two rows of 72; a span crossing slot 72 is split, e.g. 70..75 draws
		// 70..71 and 72..75.
		if(f < 72 && t >= 72) {
			putDiaData_plan_main(y, x, f, 72-1);
			putDiaData_plan_main(y, x, 72, t);
		}
		else {
			putDiaData_plan_main(y, x, f, t);
		}
	}
	
	public void putDiaData_plan_main(int y, int x, int f, int t)
	{
		// Second-row spans move ten diagram rows down and restart at column 0.
		if(f >= 72) {
			f -= 72;
			t -= 72;
			y += m_iDiaSizeY * 10;
		}
		
		// Each bar is three diagram rows tall with a one-pixel inset.
		m_tug.m_g.fillRect(x+(f)*m_iDiaSizeX+1, y+1, m_iDiaSizeX*(t - f + 1) - 2, m_iDiaSizeY*3 - 2);
	}
	
	public void putDiaGraduation()
	{
		int x;
		int y;
		int i;
		int j;
		
		x = TUWnd.m_iaX[m_iWndDiaM] + m_iDiaSizeX*3;
		m_tug.setColor(0xffffff);
		
		// Each of the two rows has a tick every 3 slots and a double tick every 12.
		for(i = 0; i < 2; i++) {
			y = TUWnd.m_iaY[m_iWndDiaM] + getFontSize() + m_iDiaSizeY + m_iDiaSizeY*i*10;
			for(j =    0; j <= m_iDiaSizeY*4; j += m_iDiaSizeY*4)	m_tug.m_g.drawLine(x, y+j, x + (m_iDiaSizeX*72), y+j);
			for(j =    0; j <= m_iDiaSizeX*72; j += m_iDiaSizeX*3) {
				m_tug.m_g.drawLine(x+j, y, x+j, y + (m_iDiaSizeY*4));
				if(j%(m_iDiaSizeX*3*4)==0)
					m_tug.m_g.drawLine(x+j+1, y, x+j+1, y + (m_iDiaSizeY*4));
			}
		}
	}
	
	public void putDiaMain()
	{
		// The diagram window uses the small font; the usual font is restored after.
		m_tug.setFont(m_fontS);
		TUWnd2.put(m_iWndDiaM);
		m_tug.setFont(getDJFont());
		
		putDiaGraduation();
	}
	
	public void putPointDia()
	{
		putDiaMain();

		// Each point keeps 18 bytes, one bit per slot, expanded here to 144 values.
		putDiaData(toASBFromABit(Bunki.m_sbaDia, searchPointIndexM() * 18, 18), 0);
		if(m_bPointCmd!=0)	TUWnd2.put(m_iWndPointCmd);
	}

	public void putFormDia()
	{
		putDiaMain();
		
		// Forms keep 144 slot bytes each.
		putDiaData(Form.m_DD, searchFormIndex()*144);
		putStationState();
		if(m_bFormCmd!=0) {
			TUWnd2.put(m_iWndFormCmd);
			TUWnd2.put(m_iWndStationState);
		}
	}
	
	//SI
	
	public byte isScreen(int y, int x)
	{
		byte r;
		if(y < 0)						r = 0;
		else if(y >= getHeight())		r = 0;
		else if(x < 0)					r = 0;
		else if(x >= getWidth())		r = 0;
		else							r = 1;
		
		return r;
	}
	
	
	//TRAIN
	
	public void putRail(int fy, int fx, int ty, int tx, int c)
	{
		// In 2D the rail is drawn now; in 3D only the ends are stored for putMap3D.
		if(m_sba[6] == 0)	{
			putRail2D(fy, fx, ty, tx, c);
		} else {
			
			m_bPutRail3D = 1;
			m_iPutRailFY = fy;
			m_iPutRailFX = fx;
			m_iPutRailTY = ty;
			m_iPutRailTX = tx;
		}
	}
	
	public void putRail2D(int fy, int fx, int ty, int tx, int c)
	{
		int n;
		
		fy = getPYfromRY(fy);
		fx = getSXfromRX(fx);
		ty = getPYfromRY(ty);
		tx = getSXfromRX(tx);
		
		if(isScreen(fy, fx) == 0)	isScreen(ty, tx);
		
		// A wide coloured line with a narrower black one on top, at least 5 and 2 pixels.
		n = m_iBlockSize / 3;

		m_tug.setColor(c);
		m_tug.drawLineD(fx, fy, tx, ty, System.Math.Max(5, n));
		
		m_tug.setColor(0);
		m_tug.drawLineD(fx, fy, tx, ty, System.Math.Max(2, n/2));
	}
	
	public void putRail3D(int fy, int fx, int ty, int tx, int c)
	{
	}
	
	public void setCursorTrain(int n)
	{
		// Centres the view and both cursors on the train; 3D units are rail units * 25.
		n = Train.toIndex(n);
		
		Train.renewRYX(n);
		
		m_sdwa[12] = Train.getRCY(n) * 25;
		m_sdwa[13] = Train.getRCX(n) * 25;
		
		m_swa[5] = (short)(Train.getRCY(n));
		m_swa[6] = (short)(Train.getRCX(n));
		
		m_swa[1] = (short)(m_sdwa[12]/1600);
		m_swa[2] = (short)(m_sdwa[13]/1600);
	}
	
	//DISABK
	
	public int readDIS(DataInputStream dis, J_String s)
	{
		int i;
		sbyte[] sba = null;
		
		sba = new sbyte[4096];
		
		// Reads up to 4096 bytes until a zero byte and returns the count without it; an exception
		// ends reading with the count so far.
		i = 0;
		try {
		while(i < sba.Length) {
			sba[i] = dis.readByte();
			if(sba[i] == 0)	break;
			i++;
		}
		
		s = new J_String(sba, 0, i);
		} catch(Exception) {}
		
		return i;
	}
	
	public void readDIS(DataInputStream dis, long[] v)
	{
		int i;
		
		for(i = 0; i < v.Length; i++) {
			v[i] = dis.readLong();
		}
	}

	public void readDIS(DataInputStream dis, int[] v)
	{
		int i;
		
		for(i = 0; i < v.Length; i++) {
			v[i] = dis.readInt();
		}
	}
	
	public void readDIS(DataInputStream dis, short[] v)
	{
		int i;
		
		for(i = 0; i < v.Length; i++) {
			v[i] = dis.readShort();
		}
	}

	public void readDIS(DataInputStream dis, sbyte[] v)
	{
		int i;
		
		for(i = 0; i < v.Length; i++) {
			v[i] = dis.readByte();
		}
	}
	
	public long[] readDISAry(DataInputStream dis, long[] v)
	{
		int n;
		
		// The prefix is a byte count; the array is replaced when the element count differs, e.g.
		// 40 for int[] gives 10, so callers must use the return value.
		n = dis.readInt();
		if(n/8 != v.Length)		v = new long[n/8];
		readDIS(dis, v);
		
		return v;
	}

	public int[] readDISAry(DataInputStream dis, int[] v)
	{
		int n;
		
		n = dis.readInt();
		if(n/4 != v.Length)		v = new int[n/4];
		readDIS(dis, v);
		
		return v;
	}
	
	public short[] readDISAry(DataInputStream dis, short[] v)
	{
		int n;
		
		n = dis.readInt();
		if(n/2 != v.Length)		v = new short[n/2];

		readDIS(dis, v);
		
		return v;
	}

	public sbyte[] readDISAry(DataInputStream dis, sbyte[] v)
	{
		int n;
		
		n = dis.readInt();
		if(n != v.Length)		v = new sbyte[n];

		readDIS(dis, v);
		
		return v;
	}
	
	public void removeRail()
	{
		// Trains on the removed rail are marked unplaced, the cell becomes type 0, and removal
		// costs 100 before an autosave.
		Bunki.removeM(m_swa[1], m_swa[2]);
		
		Train.setNonPlacement_Rail(Rail.remove(m_swa[1], m_swa[2]));
		
		setMapTyp(m_swa[1], m_swa[2], 0);
		
		addFund(-100);
		
		saveAuto();
	}
	
	public void removeStation()
	{
		// Forms of the removed station go too; adjacent rail cells are re-linked to the nearest
		// station, and removal costs 1000.
		Form.remove(Station.remove(m_swa[1], m_swa[2]));
		setMapTyp(m_swa[1], m_swa[2], 0);
		
		renewMapPrm(m_swa[1]-1, m_swa[2]);
		renewMapPrm(m_swa[1]+1, m_swa[2]);
		renewMapPrm(m_swa[1], m_swa[2] -1);
		renewMapPrm(m_swa[1], m_swa[2] +1);
		
		addFund(-1000);
	}
	
	public void renewMapPrm(int y, int x)
	{
		if(getMapTyp(y, x) != 4)	return;
		
		setMapPrm(y, x, Station.searchIndexNeighbor(y, x));
	}
	
	public void renewPassenger(int nt)
	{
		int n;
		int x;
		int y;
		int d;
		
		// Runs each hour over developed cells (types 7..30).
		for(y = 0; y < 192; y++) {
			for(x = 0; x < 192; x++) {

				n = getMapTyp(y, x);
				d = -1;
				if(n >= 7 && n <= 18)	d = n - 7;
				if(n >= 19 && n <= 30)	d = n - 19;
				if(d == -1)				continue;
				
				// Pr2 falls by Pr2/64 + 4, not below 0, so cells take passengers again; e.g. 80
				// becomes 75.
				addMapPr2(y, x, -getMapPr2(y, x) / 64 - 4);
				if(getMapPr2(y, x) < 0)	setMapPr2(y, x, 0);
				
				// A positive parameter falls by a eighth plus 8; a non-positive one, only after
				// hour 0, gives a -prm in 30000 chance of reverting to type 1 and sinks by one to
				// at most -7 (kind 0) or -19 (kind 1).
				if(getMapPrm(y, x) > 0) {
					addMapPrm(y, x, -getMapPrm(y, x) / 8 - 8);
					if(getMapPrm(y, x) < 0)	setMapPrm(y, x, 0);
				}
				else {
					if(nt == 0) {
						if(RND_get(30000) < -getMapPrm(y, x))	setMapTyp(y, x, 1);
						if(getMapPrm(y, x) > -(n - d))	addMapPrm(y, x, -1);
					}
				}
			}
		}
	}
	
	public byte saveAuto()
	{
		byte r;
		
		// Saves only with m_sba[5] set and when the clock has moved since m_lSaveDT.
		if(m_sba[5]==0)						r = 0;
		else if(m_lSaveDT == m_la[0])		r = 0;
		else								{ saveGame(2, 0); r = 1; }
		
		return r;
	}
	
	public void saveGameNet_read_close(HttpConnection hc)
	{
		InputStream input = null;
		sbyte[] sbuf = null;
		
		// The reply is read into a 1024-byte buffer that is then dropped.
		hc.connect();
		
		sbuf = new sbyte[1024];
		
		input = hc.openInputStream();
		input.read(sbuf);
		input.close();
		
		hc.close();
		
	}
	
	public int SPRead(DataInputStream dis, MTP mtp)
	{
		int a;
		
		J_String i = null;
		
		// Reads the name and then each array mtp has, in the order SPWrite writes them.
		a = readDIS(dis, i) + 1;
		
		if(mtp.sb != null)	mtp.sb = readDISAry(dis, mtp.sb);
		if(mtp.sw != null)	mtp.sw = readDISAry(dis, mtp.sw);
		if(mtp.sdw != null)	mtp.sdw = readDISAry(dis, mtp.sdw);
		if(mtp.sqw != null)	mtp.sqw = readDISAry(dis, mtp.sqw);
		
		return a + mtp.size() + 4;
	}

	public void SPWrite(DataOutputStream dos, MTP mtp)
	{
		// Any exception ends writing silently.
		try {

		writeDOS(dos, mtp.m_sName);
		if(mtp.sb != null)	writeDOSAry(dos, mtp.sb);
		if(mtp.sw != null)	writeDOSAry(dos, mtp.sw);
		if(mtp.sdw != null)	writeDOSAry(dos, mtp.sdw);
		if(mtp.sqw != null)	writeDOSAry(dos, mtp.sqw);

		} catch(Exception) {}
	}
	
	public void setSaveAry(MTP[] mtpa)
	{
		// Fields are bound to the loaded arrays by fixed index, so the order must match the one
		// used to build mtpa; the arrays are shared, not copied.
		m_sba = mtpa[0].sb;
		m_swa = mtpa[1].sw;
		m_sdwa = mtpa[2].sdw;
		m_la = mtpa[3].sqw;
		
		m_sbaMapTyp = mtpa[4].sb;
		m_sbaMapPrm = mtpa[5].sb;
		m_sbaMapPr2 = mtpa[6].sb;
		m_sbaMapVal = mtpa[7].sb;
		
		Bunki.m_sbaDia = mtpa[8].sb;
		Bunki.m_y = mtpa[9].sw;
		Bunki.m_x = mtpa[10].sw;
		Bunki.m_my = mtpa[11].sw;
		Bunki.m_mx = mtpa[12].sw;
		
		RndMap = mtpa[13].sdw;
		
		Station.m_Y = mtpa[14].sw;
		Station.m_X = mtpa[15].sw;
		Station.m_PDH = mtpa[16].sdw;
		Station.m_PDO = mtpa[17].sdw;
		Station.m_PLM = mtpa[18].sdw;
		Station.m_PTM = mtpa[19].sdw;
		Station.m_aSS = mtpa[20].sb;
		
		Train.m_n = mtpa[21].sw;
		Train.m_aRN = mtpa[22].sw;
		Train.m_aRP = mtpa[23].sqw;
		Train.m_NF = mtpa[24].sw;
		Train.m_NP = mtpa[25].sqw;
		Train.m_aPaH = mtpa[26].sw;
		Train.m_aPaO = mtpa[27].sw;
		Train.m_SP = mtpa[28].sdw;
		Train.m_Typ = mtpa[29].sb;
		Train.m_Clr = mtpa[30].sdw;
		Train.m_IncomeD = mtpa[31].sqw;
		Train.m_IncomeM = mtpa[32].sqw;
		Train.m_IncomeY = mtpa[33].sqw;
		Train.m_aMY = mtpa[34].sdw;
		Train.m_aMX = mtpa[35].sdw;
		Train.m_aRY = mtpa[36].sdw;
		Train.m_aRX = mtpa[37].sdw;

		BuyTrainClr = mtpa[38].sdw;
		
		Rail.m_iFY = mtpa[39].sw;
		Rail.m_iFX = mtpa[40].sw;
		Rail.m_iTY = mtpa[41].sw;
		Rail.m_iTX = mtpa[42].sw;
		
		Form.m_station = mtpa[43].sw;
		Form.m_rail = mtpa[44].sw;
		Form.m_rp = mtpa[45].sqw;
		Form.m_DD = mtpa[46].sb;
		Form.m_my = mtpa[47].sw;
		Form.m_mx = mtpa[48].sw;
	}
	
	//取引

	public void takeTrain(int n)
	{
		int i;
		int c;
		int wn;
		
		int j;
		
		int a;
		int y;
		int x;
		int f;
		int g;
		int ti;
		int pmari;
		int st;

		int pc;
		bool full;
		
		// No free slot or no station beside the train ends boarding.
		j = Train.searchTakeIndex(n);
		
		if(j == -1)	return;
		
		// Capacity is 255 minus getTakeP in sixteenths; e.g. 55 gives 3200, 200 passengers after
		// the final >>4.
		pmari = 255 - Train.getTakeP(n);
		
		i = j + n*16;
		
		pmari = pmari << 4;
		
		st = searchStopStation(n);
		if(st == -1)	return;
		
		y = Station.m_Y[st];
		x = Station.m_X[st];
		
		Station.m_aSS[i] = (sbyte)(st);
		
		wn = 0;
		c = 0;
		full = false;
		
		// Rings of radius 1..15 around the stop, as in trainGetOff_main; each cell offers type 0
		// then type 1, and the first amount over the room left fills the train.
		for(f = 1; f < 16 && !full; f++) {
			
			for(g = -f; g <= f; g++) {
				ti = abs(g) - f;
				
				a = takeTrain_main(y + g, x + ti, f, 0);
				
				pc = pmari - wn - c;
				if(pc < a) {
					c += pc;
					full = true;
					break;
				}
				c += a;
				
				a = takeTrain_main(y + g, x + ti, f, 1);
				
				pc = pmari - wn - c;
				if(pc < a) {
					wn += pc;
					full = true;
					break;
				}
				wn += a;
				if(ti == 0)		continue;
				
				a = takeTrain_main(y + g, x - ti, f, 0);
				
				pc = pmari - wn - c;
				if(pc < a) {
					c += pc;
					full = true;
					break;
				}
				c += a;
				
				a = takeTrain_main(y + g, x - ti, f, 1);
				
				pc = pmari - wn - c;
				if(pc < a) {
					wn += pc;
					full = true;
					break;
				}
				wn += a;
			}
		}
		Train.m_aPaH[i] = (short)(c >> 4);
		Train.m_aPaO[i] = (short)(wn >> 4);
	}

	public void writeDOS(DataOutputStream dos, J_String s)
	{
		// Written bytes end with a zero, which readDIS stops on.
		writeDOS(dos, s.getBytes());
		dos.writeByte(0);
	}
	
	public void writeDOS(DataOutputStream dos, long[] dt)
	{
		int i;
		
		for(i = 0; i < dt.Length; i++)	dos.writeLong(dt[i]);
	}

	public void writeDOS(DataOutputStream dos, int[] dt)
	{
		int i;
		
		for(i = 0; i < dt.Length; i++)	dos.writeInt(dt[i]);
	}
	
	public void writeDOS(DataOutputStream dos, short[] dt)
	{
		int i;
		
		for(i = 0; i < dt.Length; i++)	dos.writeShort(dt[i]);
	}
	
	public void writeDOS(DataOutputStream dos, sbyte[] dt)
	{
		int i;
		
		for(i = 0; i < dt.Length; i++)	dos.writeByte(dt[i]);
	}

	public void writeDOSAry(DataOutputStream dos, long[] dt)
	{
		// Prefix is the byte length, e.g. 10 for five shorts, matching readDISAry.
		dos.writeInt(dt.Length * 8);
		
		writeDOS(dos, dt);
	}

	public void writeDOSAry(DataOutputStream dos, int[] dt)
	{
		dos.writeInt(dt.Length * 4);
		
		writeDOS(dos, dt);
	}

	public void writeDOSAry(DataOutputStream dos, short[] dt)
	{
		dos.writeInt(dt.Length * 2);
		
		writeDOS(dos, dt);
	}
	
	public void writeDOSAry(DataOutputStream dos, sbyte[] dt)
	{
		dos.writeInt(dt.Length);
		
		writeDOS(dos, dt);
	}
	
	//FORM
	
	public void setRailForm(int n)
	{
		int y;
		int x;
		
		if(n < 0 || n >= Station.size())	return;
		
		y = Station.m_Y[n];
		x = Station.m_X[n];
		
		// Each neighbour of station n is checked along one axis: rows above and below with (0, 1),
		// columns either side with (1, 0).
		setRailForm_main(n, y-1, x,  0,  1);
		setRailForm_main(n, y+1, x,  0,  1);
		setRailForm_main(n, y,  x-1,   1, 0);
		setRailForm_main(n, y,  x+1,   1, 0);
	}
	
	public void setRailForm_main(int n, int y, int x, int w, int v)
	{
		int[] r = null;
		
		r = Rail.searchMP(y, x, w, v);
		if(r == null)	return;
		
		// Only axis-aligned rail, alone in its cell, gets a form at the cell centre.
		if(Rail.getAngle360(r[0]) % 90 != 0)	return;
		if(Rail.searchMP(y, x).Length != 1)		return;
		
		Form.add(n,    r[0], getUfR(Rail.getPos(r[0], getRYfromMYC(y), getRXfromMXC(x))),    y, x);
	}

	//SEARCH

	public int searchPointIndexM()
	{
		return Bunki.searchIndexM(m_swa[1], m_swa[2]);
	}
	
	public int searchPointIndexR(int[] yx)
	{
		// Rail units to cell before the lookup.
		return Bunki.searchIndex(getMYfromRY(yx[0]), getMXfromRX(yx[1]));
	}
	
	public int searchFormIndex()
	{
		return Form.searchIndex(m_swa[1], m_swa[2]);
	}
	
	public int searchStationIndex(int y, int x)
	{
		return Station.searchIndex(y, x);
	}
	
	public int searchStationIndex()
	{
		return searchStationIndex(m_swa[1], m_swa[2]);
	}

	public int searchStationNeighbor(int my, int mx)
	{
		return Station.searchIndexNeighbor(my, mx);
	}
	
	public int searchStopStation(int n)
	{
		int i;
		int a;
		int b;
		int y, x, g;
		
		// Both ends of the train are tried, looking half a step to either side; e.g. direction 0
		// checks (1, 0) then (-1, 0). + binds before &.
		g = n*2;
		
		for(a = 0; a < 2; a++) {
			y = Train.m_aMY[g + a];
			x = Train.m_aMX[g + a];

			b = Train.getAngle16(n) + 4 & 15;
			i = Station.searchIndex(y + getVY(b) / 2, x + getVX(b) / 2);
			if(i != -1)	return i;
			b = Train.getAngle16(n) + 12 & 15;
			i = Station.searchIndex(y + getVY(b) / 2, x + getVX(b) / 2);
			if(i != -1)	return i;
		}

		return -1;
	}

	public void addFund(long l)
	{
		// Negative amounts add to spending totals [6..8], others to income totals [0..2]; e.g.
		// -500 adds 500 to each spending total.
		if(l < 0) {
			m_sdwa[6] = (int)(m_sdwa[6] - l);
			m_sdwa[7] = (int)(m_sdwa[7] - l);
			m_sdwa[8] = (int)(m_sdwa[8] - l);
		}
		else {
			m_sdwa[0] = (int)(m_sdwa[0] + l);
			m_sdwa[1] = (int)(m_sdwa[1] + l);
			m_sdwa[2] = (int)(m_sdwa[2] + l);
		}
		
		setFund(m_la[1] + l);
	}
	
	public void setFund(long l)
	{
		m_la[1] = l;
		setFund();
	}

	public void setMapTyp(int y, int x, int t, int p)
	{
		// Off-map writes are ignored; the 3D model of the cell is updated too.
		if(y < 0 || y >= 192 || x < 0 || x >= 192)	return;
		m_sbaMapTyp[y * 192 + x] = (sbyte)t;
		m_sbaMapPrm[y * 192 + x] = (sbyte)p;
		
		setMapTyp3D(y, x);
	}
	
	public void setMapTyp(int y, int x, int t)
	{
		setMapTyp(y, x, t, 0);
	}

	public void addMapPrm(int y, int x, int a)
	{
		if(y < 0 || y >= 192 || x < 0 || x >= 192)	return;
		
		// The sbyte cast wraps; e.g. 120 plus 10 stores -126.
		m_sbaMapPrm[y * 192 + x] = (sbyte)(m_sbaMapPrm[y * 192 + x] + a);
	}
	
	public void addMapPr2(int y, int x, int a)
	{
		if(y < 0 || y >= 192 || x < 0 || x >= 192)	return;
		
		m_sbaMapPr2[y * 192 + x] = (sbyte)(m_sbaMapPr2[y * 192 + x] + a);
	}

	public void setMapPrm(int y, int x, int p)
	{
		if(y < 0 || y >= 192 || x < 0 || x >= 192)	return;
		
		m_sbaMapPrm[y * 192 + x] = (sbyte)p;
	}
	
	public void setMapPr2(int y, int x, int p)
	{
		if(y < 0 || y >= 192 || x < 0 || x >= 192)	return;
		
		m_sbaMapPr2[y * 192 + x] = (sbyte)p;
	}
	
	public void addMapVal(int yx, int a)
	{
		setMapVal(yx, m_sbaMapVal[yx] + a);
	}
	
	public void setMapVal(int yx, int p)
	{
		int i;
		int y, x;
		
		y = yx / 192;
		x = yx % 192;
		
		i = getMapTyp(y, x);
		
		// For owned land, rail and stations the asset total follows the value change.
		if(i==0 || i==6 || i==4) {
			m_la[3] -= getLandValue(y, x);
			m_la[3] += getLandValue(p);
		}

		m_sbaMapVal[yx] = (sbyte)p;
	}
	
	public void setPrimitiveTrainClr(int c)
	{
		int[] clr = null;
		clr = m_prTrain.getColorArray();
	
		// The first five faces of the shared train model get the colour.
		clr[4] = c;
		clr[3] = c;
		clr[2] = c;
		clr[1] = c;
		clr[0] = c;
	}
	

	public void setRYXfromAYX()
	{
		// Rail position of the cell's lower corner.
		m_swa[3] = getRYfromMY(m_swa[1]);
		m_swa[4] = getRXfromMX(m_swa[2]);
	}
	
	public void startWndYesNo()
	{
		// Opens on the first option and the button row.
		m_bYesNo = 1;
		TUWnd2.m_ia2Pos[m_iWndYesNo] = 0;
		m_iYesNoY = 0;
		TUWnd.swapTextColor(m_iWndYesNo, 0);
	}
	
	public void to2D()
	{
		if(m_sba[6]==0)	return;
		
		m_sba[6]=0;
		// 2D view centres on the cursor cell's corner.
		m_swa[5] = (short)(m_swa[1]*64);
		m_swa[6] = (short)(m_swa[2]*64);
	}
	
	public void to3D()
	{
		m_sba[6]=1;
		// 3D point starts at the cell centre, 800 being half of 1600.
		m_sdwa[12] = m_swa[1]*1600 + 800;
		m_sdwa[13] = m_swa[2]*1600 + 800;
	}
	
	public void change3D()
	{
		if(m_sba[6]==0)	to3D();
		else			to2D();
		repaint();
	}
	
	public int nextVector(int d, int v)
	{
		// Next set direction bit after v, wrapping at 8; e.g. d 0x05 from 0 gives 2, from 2 gives
		// 0. d needs one of its low eight bits set or the loop never ends.
		do {
			v++;
			if(v == 8)	v = 0;
		} while((1 << v & d) == 0);
		
		return v;
	}
	
}
