using System;

namespace Sharelink.Data.Abstractions.Enums
{
	/// <summary>
	/// Bit flags; values combine, for example Open | RuntimeModerated = 9.
	/// </summary>
	[Flags]
	public enum AccessMode
	{
		None = 0,
		Open = 1,
		Moderated = 2,
		RuntimeOpen = 4,
		RuntimeModerated = 8,
		// operational modes read from the UDP reply (UdpResponse.AccessMode)
		Factory = 16,
		User = 32,
		AuthenticatedAdmin = 64,
		UnauthenticatedUser = 128,
		Admin = 256,
		Network = 512,
		View_and_Remote = 8192,
	}

	// for displaying strings in the UI
	public enum AccessModeText
	{
		Unknown = 0,
		Open__Session = 1,
		Moderated__Session = 2,
		View_Only = 3,
		View_and_Remote = 4
	}
}
