using System;

internal partial class MainCanvas
{
	/// <summary>The platform's station: waiting passengers H and O, this month's and last month's.</summary>
	public void putStationState()
	{
		throw new NotImplementedException();
	}
}
