using System;

/// <summary>Saves, loads, the login and the score entry.</summary>
internal partial class MainCanvas
{
	public void saveGame(int slot, int net)
	{
		throw new NotImplementedException();
	}

	/// <summary>1 loaded, 0 no save.</summary>
	public int loadGame(int slot)
	{
		throw new NotImplementedException();
	}

	/// <summary>1 when the server accepted the ID and password.</summary>
	public int login()
	{
		throw new NotImplementedException();
	}

	/// <summary>1 when the score was entered.</summary>
	public int entry()
	{
		throw new NotImplementedException();
	}
}
