/*
 * String names for device discovery groups. All and MRU hold display text, while the other four
 * equal their own member names.
 */
namespace Sharelink.Data.Abstractions
{
	public static class DiscoveryGroups
	{
		public const string All = "All ShareLink Pro Devices";
		public const string Discovered = "Discovered";
		public const string Favorites = "Favorites";
		public const string ManuallyAdded = "ManuallyAdded";
		public const string MRU = "Last Connected Device";
		public const string RememberMeHistory = "RememberMeHistory";
	}
}
