/*
 * Defines an add/remove action and a bit-flag set that records how a discovered device relates to
 * the user and how it can be reached.
 */
using System;

namespace Sharelink.Data.Abstractions
{
	public enum DiscoveryRelationshipAction
	{
		None = 0,
		Add,
		Remove
	}

	[Flags]
	public enum DiscoveryRelationshipFlags
	{
		None = 0,
		Discovered = 1,
		Favorite = 2,
		Manual = 4,
		Default = 8,
		LastConnected = 16,
		NotReachable = 32,
		ReachableWithPassword = 64,
		ReachableWithAccessCode = 128,
		/// <summary>
		/// All is 255, which is 1+2+4+8+16+32+64+128: the union of the eight flags from Discovered
		/// through ReachableWithAccessCode. The flags from Reachable upward lie outside it.
		/// </summary>
		All = 255,
		Reachable = 256,
		TemporaryReachable = 512,
		Timeout = 1024,
		CreatedManuallyNotAdded = 2048,
		Ignored = 4096,
		SameLan = 8192,
		SameSubnet = 16384,
		Elements = 32768,
		MinimalController = 131072
	}
}
