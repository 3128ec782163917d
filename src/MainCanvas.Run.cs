/*
 * Drives the game one frame at a time. run measures the time since the last frame, scans the keys
 * and counts down the message. It then lets the handler of m_iState act, and afterwards ages the
 * mouse state, so a test for value 1 sees a press only in its first frame. States 2 to 7 lead
 * through the title menus and login, 8 and 9 build or load a game, and 11 plays it. States 12 to
 * 15 show the result and send an entry before returning to 2.
 */
using System;

/// <summary>
/// The frame: the screens of m_iState, their windows and keys. m_iCmdNow is the command chosen
/// from the menus: 1..3 Rail, 11..13 Station, 21 Train buy, 22 Train list, 23 Place, 25 Sell,
/// 31..32 Land.
/// </summary>
internal partial class MainCanvas
{
	public int m_iLoadSlot;

	public void run()
	{
		uint t;
		int ms;

		t = Module1.timeGetTime();
		// The unsigned difference still works when the counter wraps. The first frame gives 0, and
		// a stall counts as at most 1000 ms.
		ms = (int)(t - m_dwCount);
		if(m_dwCount == 0 || ms < 0)	ms = 0;
		if(ms > 1000)					ms = 1000;
		m_dwCount = t;
		// Keys are scanned before any handler reads m_sbaKey this frame.
		m_scanKey(ms);
		if(m_iMsgWait > 0) {
			m_iMsgWait -= ms;
			// A message goes away when its time runs out; askYesNo's int.MaxValue keeps it until
			// endYesNo clears it.
			if(m_iMsgWait <= 0)	{ m_iMsgWait = 0; repaint(); }
		}

		switch(m_iState) {
			case 0:		runInit();			break;
			case 2:		runTitleMenu();		break;
			case 3:		runTitleHajime();	break;
			case 4:		runTitleSonota();	break;
			case 5:		runLogin();			break;
			case 6:
				putMsg(new J_String(login() != 0 ? "Logged in" : "Login failed"), 3000);
				m_iState = 2;
				repaint();
				break;
			case 7:
				if(m_sbaKey[4] == 1 || m_sbaKey[5] == 1 || isMouseClickL() != 0 || m_iMouseR == 1) {
					m_iState = 4;
					repaint();
				}
				break;
			case 8:
				// States 6, 8, 9 and 14 do their slow work one frame after the state that posted
				// their message.
				newGame();
				m_iState = 10;
				repaint();
				break;
			case 9:
				// runTitleHajime closed its window, so a failed load reopens it before going back
				// to state 3.
				if(loadGame(m_iLoadSlot) == 0) {
					putMsg(new J_String("No save data"), 3000);
					TUWnd2.open(m_iWndTitleHajime);
					m_iState = 3;
				}
				else	m_iState = 10;
				repaint();
				break;
			case 10:
				m_iState = 11;
				repaint();
				break;
			case 11:	runGame(ms);		break;
			case 12:	runRank();			break;
			case 13:	runEntry();			break;
			case 14:
				TUWnd.setString(m_iWndRankResultMain, 0, new J_String(entry() != 0 ? "Entry sent" : "Sending failed"));
				TUWnd2.open(m_iWndRankResultCmd);
				m_iState = 15;
				repaint();
				break;
			case 15:
				if(checkWndKey(m_iWndRankResultCmd) != 0) {
					TUWnd2.close(m_iWndRankResultCmd);
					m_iState = 2;
				}
				repaint();
				break;
		}

		// A held left button counts up each frame, and a released one (-1) returns to 0. A right
		// press is 1 for one frame and then 2, and the click flag lasts only this frame.
		if(m_iMouseL > 0)		m_iMouseL++;
		if(m_iMouseL == -1)		m_iMouseL = 0;
		if(m_iMouseR == 1)		m_iMouseR = 2;
		m_bMouseClick = 0;
	}

	public void runInit()
	{
		initKey();
		// Without fonts the state stays 0, and init is tried again on the next frame.
		if(initFont() == 0)	return;
		createWindows();
		TUWnd2.open(m_iWndTitleMenu);
		m_iState = 2;
		repaint();
	}

	/// <summary>The windows, one line each: place, minimum size, back colour, rows.</summary>
	public void createWindows()
	{
		int w = getWidth();
		int h = getHeight();
		int f = m_fontM.getHeight();
		// Every size follows the medium font height f. c centres a window 8f wide: with w 640 and
		// f 24 it is 224.
		int c = w / 2 - f * 4;

		m_iWndBG = TUWnd.create(0, 0, w, h, 0x000000);
		m_iWndTitleBG = TUWnd.create(c - f * 2, h / 6, f * 12, f * 2, 0x003060, "Train Company");
		m_iWndTitleMenu = TUWnd.create(c, h / 2, f * 8, 0, 0x000080, "Start", "Other");
		m_iWndTitleHajime = TUWnd.create(c, h / 2, f * 8, 0, 0x000080, "New game", "Load", "Load auto-save");
		m_iWndTitleSonotaA = TUWnd.create(c, h / 2, f * 8, 0, 0x000080, "Login", "Help");
		m_iWndTitleSonotaB = TUWnd.create(0, h / 3, w, 0, 0x000080, "Arrows: move", "Enter, Space: select", "Esc, Backspace: back", "Tab: train list", "*: 2D/3D", "1 / 3, wheel: zoom", "Mouse: move, drag, click");
		m_iWndTitleLogin = TUWnd.create(c, h / 4, f * 8, 0, 0x000080, "ID", "Password", "", "");
		m_iWndMsg = TUWnd.create(f, h / 2 - f * 2, 0, 0, 0x600000, "");
		m_iWndYesNo = TUWnd.create(c, h * 3 / 5, f * 4, 0, 0x000080, "Yes", "No");
		m_iWndDate = TUWnd.create(0, 0, 0, 0, 0x000040, "");
		m_iWndTime = TUWnd.create(w / 2, 0, 0, 0, 0x000040, "");
		m_iWndFund = TUWnd.create(0, h - f * 2, 0, 0, 0x000040, "");
		m_iWndCmd = TUWnd.create(0, f * 2, 0, 0, 0x000080, "Rail", "Station", "Train", "Land", "Function");
		m_iWndCRail = TUWnd.create(f * 5, f * 2, 0, 0, 0x000080, "Build", "Remove", "Branch timetable");
		m_iWndCStation = TUWnd.create(f * 5, f * 3, 0, 0, 0x000080, "Build", "Remove", "Platform timetable");
		m_iWndCTrain = TUWnd.create(f * 5, f * 4, 0, 0, 0x000080, "Buy", "List");
		m_iWndCTochi = TUWnd.create(f * 5, f * 5, 0, 0, 0x000080, "Buy", "Sell");
		m_iWndCFunc = TUWnd.create(f * 5, f * 3, 0, 0, 0x000080, "Balance", "Refresh rate", "Font", "Auto save on/off", "2D/3D", "Save", "Title");
		m_iWndCFCBalance = TUWnd.create(f, f * 4, 0, 0, 0x004000, "", "", "", "", "", "", "", "");
		m_iWndCFCRRate = TUWnd.create(f * 10, f * 4, 0, 0, 0x000080, "16 ms", "20 ms", "40 ms", "50 ms", "100 ms", "200 ms", "1000 ms");
		m_iWndCFCFont = TUWnd.create(f * 10, f * 5, 0, 0, 0x000080, "Large", "Small", "Tiny");
		m_iWndTrainList = TUWnd.create(w - f * 7, f * 2, f * 7, 0, 0x000080, "", "", "", "", "", "", "", "", "", "");
		m_iWndTrainCmd = TUWnd.create(w - f * 11, f * 4, 0, 0, 0x000080, "Place", "Info", "Sell");
		m_iWndTrainState = TUWnd.create(0, f * 2, 0, 0, 0x004040);
		m_iWndTrainStateB = TUWnd.create(0, f * 9, 0, 0, 0x004040);
		m_iWndBuyTrain = TUWnd.create(0, h / 3, 0, 0, 0x004040, "", "");
		// The timetable window is f + h/80*22 high, and both timetable command windows and the
		// station window open just under it.
		m_iWndDiaM = TUWnd.create(0, f * 2, w, f + h / 80 * 22, 0x202020, "Timetable");
		m_iWndDiaTime = TUWnd.create(w - f * 4, f * 2, 0, 0, 0x202020, "");
		m_iWndPointCmd = TUWnd.create(0, f * 3 + h / 80 * 22, 0, 0, 0x000080, "Branch", "Straight", "From here", "Close");
		m_iWndFormCmd = TUWnd.create(0, f * 3 + h / 80 * 22, 0, 0, 0x000080, "Stop", "Pass", "From here", "Close");
		m_iWndStationState = TUWnd.create(f * 6, f * 3 + h / 80 * 22, 0, 0, 0x004040);
		m_iWndRank = TUWnd.create(f, h / 4, 0, 0, 0x003060, "", "", "");
		m_iWndEntryMain = TUWnd.create(f, h / 4, 0, 0, 0x003060, "", "");
		m_iWndEntryCmd = TUWnd.create(f, h / 2, f * 5, 0, 0x000080, "Send", "Cancel");
		m_iWndRankResultMain = TUWnd.create(f, h / 4, 0, 0, 0x003060, "");
		m_iWndRankResultCmd = TUWnd.create(f, h / 2, f * 5, 0, 0x000080, "OK");
	}

	public void runTitleMenu()
	{
		int a = checkWndKey(m_iWndTitleMenu);

		if(a == 1)	{ TUWnd2.open(m_iWndTitleHajime);	m_iState = 3; }
		if(a == 2)	{ TUWnd2.open(m_iWndTitleSonotaA);	m_iState = 4; }
		// A cancel leaves the menu as it is but still clears the message.
		if(a != 0)	{ m_iMsgWait = 0; repaint(); }
	}

	public void runTitleHajime()
	{
		int a = checkWndKey(m_iWndTitleHajime);

		if(a == 0)	return;
		TUWnd2.close(m_iWndTitleHajime);
		m_iMsgWait = 0;
		if(a < 0)	m_iState = 2;
		else if(a == 1) {
			// The message asks for only 1 ms, enough for it to be painted before state 8 builds
			// the map.
			putMsg(new J_String("Creating map"), 1);
			m_iState = 8;
		}
		else {
			// Load reads slot 0, Load auto-save slot 2.
			m_iLoadSlot = (a - 2) * 2;
			putMsg(new J_String("Loading"), 1);
			m_iState = 9;
		}
		repaint();
	}

	public void runTitleSonota()
	{
		int a = checkWndKey(m_iWndTitleSonotaA);

		if(a == 0)	return;
		TUWnd2.close(m_iWndTitleSonotaA);
		if(a < 0)	m_iState = 2;
		if(a == 2)	m_iState = 7;
		if(a == 1) {
			// Login reuses the Yes/No keys over the login window.
			startWndYesNo();
			m_iState = 5;
		}
		repaint();
	}

	/// <summary>Login: rows ID and Password take a line of text, Yes connects.</summary>
	public void runLogin()
	{
		int a;

		if(m_b2IME != 0) {
			// While m_b2IME is nonzero the login only counts it down, one per frame. At 3 the text
			// in m_sIME is stored into the ID when the row is -2, and into the password otherwise.
			if(m_b2IME == 3)	setSByteA(m_iYesNoY == -2 ? LoginID : LoginPass, m_sIME);
			m_b2IME--;
			repaint();
			return;
		}
		// A nonzero m_iYesNoY means a text row is chosen; key 4 or a click asks the host for a
		// line, starting from the stored text.
		if(m_iYesNoY != 0 && (m_sbaKey[4] == 1 || isMouseClickL() != 0)) {
			imeOn(toString(m_iYesNoY == -2 ? LoginID : LoginPass));
			return;
		}
		a = checkYesNoKey(m_iWndTitleLogin, 1);
		if(a == 1) {
			putMsg(new J_String("Connecting"), 1);
			m_iState = 6;
		}
		else if(a != 0)	m_iState = 2;
	}

	public void newGame()
	{
		int i;
		// The best score is the only value carried into the new game.
		long best = m_la[4];

		m_sba = new sbyte[12];
		m_swa = new short[7];
		m_sdwa = new int[15];
		m_la = new long[5];
		m_la[0] = 7776000000L;
		m_la[1] = 1000000;
		m_la[4] = best;
		// The cell cursor starts at cell 96, 96, the centre of the map. The rail values start at
		// 96*64, the same place in the 64 rail units per cell that Bunki divides by.
		m_swa[0] = 4;
		m_swa[1] = 96;
		m_swa[2] = 96;
		m_swa[3] = 96 * 64;
		m_swa[4] = 96 * 64;
		m_swa[5] = 96 * 64;
		m_swa[6] = 96 * 64;
		m_sba[4] = 1;
		m_sba[5] = 1;
		m_sba[10] = 2;
		m_lSaveDT = 0;
		for(i = 0; i < BuyTrainClr.Length; i++)	BuyTrainClr[i] = 0x808080;
		// The seed always lies in 1..1048575 and is never 0.
		RND_type = (int)(Module1.timeGetTime() % 1048575) + 1;
		RND_count = 1;
		Station.resize(0);
		Form.resize(0);
		Train.resize(0);
		// The tables are emptied before createMap, and branches get a fixed 128 slots.
		Bunki.init(128);
		createMap();
		startPlay();
	}

	/// <summary>The play state that a save does not hold, the view and the windows of a game just
	/// begun or loaded.</summary>
	public void startPlay()
	{
		m_iFY = -1;
		m_iArrow = -1;
		m_iTrainNo = -1;
		m_bTrainLock = 0;
		m_iCmdNow = 0;
		m_bCursorM = 1;
		m_bCursorR = 0;
		m_bTrain = 0;
		renewBlockSize(0);
		// The models are built after createMap, because init3D colours every ground cell from the
		// map.
		init3D();
		// The date is stored before putDT, so the first putDT finds no change and zeroes nothing.
		setBeforeDate();
		putDT();
	}

	public void askYesNo(J_String s)
	{
		putMsg(s, int.MaxValue);
		startWndYesNo();
	}

	public void askCost(long c)
	{
		askYesNo(new J_String("Cost " + toNumber(c)));
	}

	public void closeWnd(ref int b, int iWnd)
	{
		// A window is closed only if it is flagged open; the flag is cleared either way.
		if(b != 0)	TUWnd2.close(iWnd);
		b = 0;
	}

	public void closeMenus()
	{
		closeWnd(ref m_bCFCRRate, m_iWndCFCRRate);
		closeWnd(ref m_bCFCFont, m_iWndCFCFont);
		closeWnd(ref m_bCRail, m_iWndCRail);
		closeWnd(ref m_bCStation, m_iWndCStation);
		closeWnd(ref m_bCTrain, m_iWndCTrain);
		closeWnd(ref m_bCTochi, m_iWndCTochi);
		closeWnd(ref m_bCFunc, m_iWndCFunc);
		closeWnd(ref m_bCmd, m_iWndCmd);
		m_bCFCBalance = 0;
	}

	public void openTrainList()
	{
		m_bTrain = 1;
		putTrainList();
		TUWnd.swapTextColor(m_iWndTrainList, m_iTrainC);
	}

	public void closeTrainList()
	{
		// This swap pairs with the one in openTrainList, so it runs only while the list is open.
		if(m_bTrain != 0)	TUWnd.swapTextColor(m_iWndTrainList, m_iTrainC);
		m_bTrain = 0;
		closeWnd(ref m_bCTrain, m_iWndCTrain);
	}

	/// <summary>State 11: the clock, then the first of YesNo, menus, train windows, timetables
	/// and the map that applies takes the keys.</summary>
	public void runGame(int ms)
	{
		int a;

		// A locked train pulls the cursor to itself every frame.
		if(m_bTrainLock != 0)	setCursorTrain(m_iTrainNo);
		m_sba[2] = (sbyte)m_bCmd;
		// nextFrame stops at each 10-second step of the trains; the rest is run in later frames.
		if(m_bCmd == 0)	m_iNextCount += ms * 60;
		// The clock stops at one fixed value of m_la[0], compared exactly, and reaching that value
		// ends play through startRank.
		if(m_la[0] != 165542400000L)	m_iNextCount -= nextFrame(m_iNextCount);
		if(m_la[0] == 165542400000L) {
			startRank();
			return;
		}
		// A repaint is asked for once getRRate milliseconds have passed since m_dwLastRefresh,
		// whether or not anything moved.
		if(Module1.timeGetTime() - m_dwLastRefresh >= (uint)getRRate())	repaint();

		// Only the first case that applies takes the keys this frame, so an open Yes/No blocks the
		// menus and the map alike.
		if(m_bYesNo != 0) {
			// While a train is being bought, Yes/No works over the buy window's rows.
			a = checkYesNoKey(m_bBuyTrain != 0 ? m_iWndBuyTrain : 0, 0);
			if(a != 0)	endYesNo(a);
		}
		else if(m_bCmd != 0)		runCmd();
		else if(m_bTrainCmd != 0)	runTrainCmd();
		else if(m_bTrain != 0 && (m_iCmdNow == 21 || m_iCmdNow == 22))	runTrainList();
		else if(m_iTrainNo != -1) {
			// While train info is shown, key 4 or 5, a click or a right press closes it and
			// releases the lock.
			if(m_sbaKey[4] == 1 || m_sbaKey[5] == 1 || isMouseClickL() != 0 || m_iMouseR == 1) {
				m_iTrainNo = -1;
				m_bTrainLock = 0;
				repaint();
			}
		}
		else if(m_bPointDia != 0)	runDia(m_iWndPointCmd);
		else if(m_bFormDia != 0)	runDia(m_iWndFormCmd);
		else if(m_iArrow != -1) {
			a = checkArrowKey();
			if(a == 1) {
				// A confirmed arrow places the train chosen in the list and ends the Place
				// command.
				placeTrain(Train.toIndex(m_iTrainS + m_iTrainC));
				m_iCmdNow = 0;
			}
			if(a != 0)	{ m_iArrow = -1; repaint(); }
		}
		else if(m_iCmdNow == 1)		runRailBuild(ms);
		else {
			a = checkCursorKeyM(ms);
			if(a == 1)	mapSelect();
			if(a == -1) {
				// The first cancel drops a started land region, and the next one leaves the
				// command.
				if(m_iFY != -1)	m_iFY = -1;
				else			m_iCmdNow = 0;
				repaint();
			}
		}
	}

	public void endYesNo(int a)
	{
		if(a > 0 && m_iYesNoY != 0) {
			TUWnd.swapTextColor(m_iWndBuyTrain, m_iYesNoY + 2);
			TUWnd.setTextFC(m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[m_iWndYesNo], 0xFFFFFF);
		}
		m_iYesNoY = 0;
		m_bYesNo = 0;
		m_iMsgWait = 0;
		// Only Yes (1) acts, and the command chosen from the menus decides what happens.
		if(a == 1) {
			if(m_bBuyTrain != 0) {
				if(buyTrain() == 0)	putMsg(new J_String("Not enough money"), 3000);
				putTrainList();
			}
			else switch(m_iCmdNow) {
				case 1:		constructRail();	break;
				case 2:		removeRail();		break;
				case 11:
					if(constructStation() == -1)	putMsg(new J_String("Cannot build here"), 3000);
					break;
				case 12:	removeStation();	break;
				case 25:
					sellTrain(Train.toIndex(m_iTrainS + m_iTrainC));
					putTrainList();
					break;
				case 31:	buyTochi();			m_iFY = -1;		break;
				case 32:	sellTochi();		m_iFY = -1;		break;
			}
		}
		// Selling returns to the train list command whatever the answer was.
		if(m_iCmdNow == 25)	m_iCmdNow = 22;
		m_bBuyTrain = 0;
		repaint();
	}

	/// <summary>The topmost open menu takes the keys. A leaf sets m_iCmdNow and closes the menus;
	/// cancel closes one level.</summary>
	public void runCmd()
	{
		int a;
		int i;

		if(m_bCFCBalance != 0) {
			// Any of the first 19 keys, a click or a right press closes the balance.
			for(i = 0; i < 19; i++)	if(m_sbaKey[i] == 1)	m_bCFCBalance = 0;
			if(isMouseClickL() != 0 || m_iMouseR == 1)		m_bCFCBalance = 0;
		}
		else if(m_bCFCRRate != 0) {
			a = checkWndKey(m_iWndCFCRRate);
			// The row is stored as m_sba[10] = row - 1, so 50 ms (row 4) stores 3, and newGame's 2
			// is 40 ms.
			if(a > 0)	{ m_sba[10] = (sbyte)(a - 1);	closeMenus(); }
			if(a < 0)	closeWnd(ref m_bCFCRRate, m_iWndCFCRRate);
		}
		else if(m_bCFCFont != 0) {
			a = checkWndKey(m_iWndCFCFont);
			if(a > 0)	{ m_sba[11] = (sbyte)(a - 1);	closeMenus(); }
			if(a < 0)	closeWnd(ref m_bCFCFont, m_iWndCFCFont);
		}
		else if(m_bCRail != 0)		runSubCmd(ref m_bCRail, m_iWndCRail, 0);
		else if(m_bCStation != 0)	runSubCmd(ref m_bCStation, m_iWndCStation, 10);
		else if(m_bCTrain != 0)		runSubCmd(ref m_bCTrain, m_iWndCTrain, 20);
		else if(m_bCTochi != 0)		runSubCmd(ref m_bCTochi, m_iWndCTochi, 30);
		else if(m_bCFunc != 0) {
			a = checkWndKey(m_iWndCFunc);
			if(a < 0)	closeWnd(ref m_bCFunc, m_iWndCFunc);
			if(a == 1)	{ putBalance();	m_bCFCBalance = 1; }
			if(a == 2)	{ TUWnd2.open(m_iWndCFCRRate);	m_bCFCRRate = 1; }
			if(a == 3)	{ TUWnd2.open(m_iWndCFCFont);	m_bCFCFont = 1; }
			// Rows 4 to 7 are leaves, so all menus close first.
			if(a >= 4)	closeMenus();
			if(a == 4) {
				m_sba[5] = (sbyte)(1 - m_sba[5]);
				putMsg(new J_String(m_sba[5] != 0 ? "Auto save on" : "Auto save off"), 3000);
			}
			if(a == 5)	change3D();
			if(a == 6) {
				saveGame(0, 0);
				putMsg(new J_String("Saved"), 3000);
			}
			if(a == 7)	m_iState = 2;
		}
		else {
			a = checkWndKey(m_iWndCmd);
			if(a < 0)	closeWnd(ref m_bCmd, m_iWndCmd);
			if(a == 1)	{ TUWnd2.open(m_iWndCRail);		m_bCRail = 1; }
			if(a == 2)	{ TUWnd2.open(m_iWndCStation);	m_bCStation = 1; }
			if(a == 3)	{ TUWnd2.open(m_iWndCTrain);	m_bCTrain = 1; }
			if(a == 4)	{ TUWnd2.open(m_iWndCTochi);	m_bCTochi = 1; }
			if(a == 5)	{ TUWnd2.open(m_iWndCFunc);		m_bCFunc = 1; }
		}
		repaint();
	}

	public void runSubCmd(ref int b, int iWnd, int c)
	{
		int a = checkWndKey(iWnd);

		if(a < 0)	closeWnd(ref b, iWnd);
		if(a <= 0)	return;
		closeMenus();
		// The command is the base plus the row: Station's third row gives 13, the platform
		// timetable.
		m_iCmdNow = c + a;
		m_iFY = -1;
		m_bCursorM = 1;
		// Building rail swaps the cell cursor for the rail-point cursor.
		if(m_iCmdNow == 1) {
			m_bCursorM = 0;
			m_bCursorR = 1;
			setRYXfromAYX();
		}
		// The train commands reopen their menu together with the list.
		if(m_iCmdNow == 21 || m_iCmdNow == 22) {
			closeTrainList();
			TUWnd2.open(m_iWndCTrain);
			m_bCTrain = 1;
			openTrainList();
		}
	}

	public void runTrainList()
	{
		int a = checkTrainListKey();
		int n = Train.toIndex(m_iTrainS + m_iTrainC);

		// Under Buy, only a row with no train (-1) starts a purchase; under List, only a row with
		// a train opens its commands.
		if(a == 1 && m_iCmdNow == 21 && n == -1) {
			m_bBuyTrain = 1;
			startWndYesNo();
		}
		if(a == 1 && m_iCmdNow == 22 && n != -1) {
			TUWnd2.open(m_iWndTrainCmd);
			m_bTrainCmd = 1;
		}
		if(a == -1) {
			closeTrainList();
			m_iCmdNow = 0;
		}
		repaint();
	}

	public void runTrainCmd()
	{
		int a = checkWndKey(m_iWndTrainCmd);
		int n = m_iTrainS + m_iTrainC;

		if(a == 0)	return;
		closeWnd(ref m_bTrainCmd, m_iWndTrainCmd);
		if(a == 1 || a == 2) {
			closeTrainList();
			m_iCmdNow = 0;
		}
		if(a == 1)	m_iCmdNow = 23;
		if(a == 2) {
			m_iTrainNo = n;
			// The lock holds only if the train is placed.
			m_bTrainLock = Train.isArrange(Train.toIndex(n));
		}
		if(a == 3) {
			m_iCmdNow = 25;
			// A train sells for 70 % of its cost: 100,000 gives 70,000.
			askYesNo(new J_String("Sell No." + n + " for " + toNumber(getCostTrain(Train.m_Typ[Train.toIndex(n)]) * 7 / 10)));
		}
		repaint();
	}

	/// <summary>A timetable: Branch/Stop set the cursor slot (or the slots from m_iDiaPF) to 1,
	/// Straight/Pass to 0; From here fixes m_iDiaPF; Close or cancel leaves.</summary>
	public void runDia(int iWnd)
	{
		int a = checkDiaKey(iWnd);
		int i;
		int f;
		int e;

		if(a == 1 || a == 2) {
			// With no start the range is the cursor slot alone. A wrapped range runs past 144 and
			// is folded back by i % 144, so 140 to 3 writes slots 140..143 and 0..3. Branch or
			// Stop (1) writes 1 and Straight or Pass (2) writes 0; a branch's 18 bytes hold its
			// 144 bits.
			f = m_iDiaPF == -1 ? m_iDiaPos : m_iDiaPF;
			e = m_iDiaPos;
			if(e < f)	e += 144;
			for(i = f; i <= e; i++) {
				if(m_bPointDia != 0)	setABit(Bunki.m_sbaDia, searchPointIndexM() * 144 + i % 144, 2 - a);
				else					Form.m_DD[searchFormIndex() * 144 + i % 144] = (sbyte)(2 - a);
			}
			// The cursor slot is brought back into 0..143 after a set.
			m_iDiaPos %= 144;
			m_iDiaPF = -1;
		}
		if(a == 3)	m_iDiaPF = m_iDiaPos;
		// Close or cancel ends both timetable modes, whichever one was open.
		if(a == 4 || a < 0) {
			TUWnd2.close(iWnd);
			m_bPointDia = 0;
			m_bPointCmd = 0;
			m_bFormDia = 0;
			m_bFormCmd = 0;
		}
		repaint();
	}

	public void runRailBuild(int ms)
	{
		int a = checkCursorKeyR(ms);

		if(a == 1) {
			// The first confirm fixes the start at the rail point and hides the rail cursor; m_iFT
			// 0 marks a rail start, where land uses 1.
			if(m_iFY == -1) {
				m_iFY = m_swa[3];
				m_iFX = m_swa[4];
				m_iFT = 0;
				m_bCursorR = 0;
			}
			else {
				putPlan();
				// Yes/No opens only when the cost is positive.
				if(m_sqwCost > 0)	askCost(m_sqwCost);
			}
		}
		if(a == -1) {
			if(m_iFY != -1)	{ m_iFY = -1;	m_bCursorR = 1; }
			else			{ m_iCmdNow = 0;	m_bCursorR = 0;	m_bCursorM = 1; }
		}
		if(a != 0)	repaint();
	}

	public void mapSelect()
	{
		int t = getMapTyp(m_swa[1], m_swa[2]);
		int[] a;

		switch(m_iCmdNow) {
			case 0:
				TUWnd2.open(m_iWndCmd);
				m_bCmd = 1;
				break;
			case 2:
				// Removal is offered only on a rail tile (4), for a flat 100.
				if(t == 4)	askCost(100);
				break;
			case 3:
				if(searchPointIndexM() == -1)	{ putMsg(new J_String("No branch here"), 3000);	break; }
				m_bPointDia = 1;
				m_bPointCmd = 1;
				startDia(m_iWndPointCmd);
				break;
			case 11:
				// A station costs 20,000 plus the land's value, unless the tile is already owned
				// (type 0).
				askCost(20000 + (t != 0 ? getLandValue(m_swa[1], m_swa[2]) : 0));
				break;
			case 12:
				// Only a station tile (6) can be removed, for 1000.
				if(t == 6)	askCost(1000);
				break;
			case 13:
				if(searchFormIndex() == -1)	{ putMsg(new J_String("No platform here"), 3000);	break; }
				m_bFormDia = 1;
				m_bFormCmd = 1;
				startDia(m_iWndFormCmd);
				break;
			case 23:
				// Place works only on a rail tile, and the arrow starts at its first angle.
				a = t == 4 ? Rail.getAllAngle16(m_swa[1], m_swa[2]) : null;
				if(a != null && a.Length > 0)	m_iArrow = a[0];
				break;
			case 31:
			case 32:
				// Land takes two confirms: the first sets one corner, and the second sets the
				// opposite corner and asks the price.
				if(m_iFY == -1) {
					m_iFY = m_swa[1];
					m_iFX = m_swa[2];
					m_iFT = 1;
				}
				else {
					selectRegion(m_iFY, m_iFX, m_swa[1], m_swa[2], m_iCmdNow == 31 ? -1 : -2);
					askCost(m_sqwCost);
				}
				break;
		}
		repaint();
	}

	/// <summary>Opens a timetable's command window with the cursor on the current slot.</summary>
	public void startDia(int iWnd)
	{
		TUWnd2.open(iWnd);
		renewDiaPos();
		m_iDiaPF = -1;
		m_iDiaPS = 1;
	}

	/// <summary>The clock has stopped: the result, and YesNo when it beats the best entered.</summary>
	public void startRank()
	{
		// The score is fund plus assets, checked against the best kept in m_la[4].
		long s = m_la[1] + m_la[3];

		closeMenus();
		m_bYesNo = 0;
		TUWnd.setString(m_iWndRank, 0, new J_String("Fund + assets " + toNumber(s)));
		TUWnd.setString(m_iWndRank, 1, new J_String("Best " + toNumber(m_la[4])));
		TUWnd.setString(m_iWndRank, 2, new J_String(m_la[4] < s ? "New record: enter it?" : ""));
		// Yes/No opens only when the best is beaten.
		if(m_la[4] < s)	startWndYesNo();
		m_iState = 12;
		repaint();
	}

	public void runRank()
	{
		int a;

		if(m_bYesNo != 0)	a = checkYesNoKey(0, 0);
		else				a = m_sbaKey[4] == 1 || m_sbaKey[5] == 1 ? 2 : 0;
		if(a == 0)	return;
		m_bYesNo = 0;
		m_iState = 2;
		if(a == 1) {
			TUWnd.setString(m_iWndEntryMain, 0, new J_String("ID " + toString(LoginID)));
			TUWnd.setString(m_iWndEntryMain, 1, new J_String("Score " + toNumber(m_la[1] + m_la[3])));
			TUWnd2.open(m_iWndEntryCmd);
			m_iState = 13;
		}
		repaint();
	}

	public void runEntry()
	{
		int a = checkWndKey(m_iWndEntryCmd);

		if(a == 0)	return;
		TUWnd2.close(m_iWndEntryCmd);
		m_iState = 2;
		// Send moves to state 14, which does the sending on the next frame.
		if(a == 1) {
			TUWnd.setString(m_iWndRank, 2, new J_String("Sending"));
			m_iState = 14;
		}
		repaint();
	}
}
