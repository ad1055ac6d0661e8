using System;

namespace BackendLibrary.Backend.ModelFolder
{
	/// <summary>What the server tells the client to delete from its cache.</summary>
	[Flags]
	public enum Wipe
	{
		None = 0,
		Keychain = 1,
		Logs = 2,
		Model = 4,
		CardsImages = 8,
		SectionsImages = 16,
		All = 31
	}
}
