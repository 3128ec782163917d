using System;

internal partial class MainCanvas
{
	/// <summary>The platform's station: passengers waiting H and O, this month's and last month's.</summary>
	public void putStationState()
	{
		int s = Form.m_station[searchFormIndex()];

		TUWnd.setString(m_iWndStationState, 0, new J_String("Station " + s));
		TUWnd.setString(m_iWndStationState, 1, new J_String("Waiting H " + Station.m_PDH[s] + " O " + Station.m_PDO[s]));
		TUWnd.setString(m_iWndStationState, 2, new J_String("This month " + Station.m_PTM[s]));
		TUWnd.setString(m_iWndStationState, 3, new J_String("Last month " + Station.m_PLM[s]));
	}
}
