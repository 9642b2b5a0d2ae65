/*
 * Lists discovery tab kinds with explicit values from 0 to 3.
 */
namespace Sharelink.Data.Abstractions
{
	public enum DiscoveryTabType
	{
		All = 0,
		Favorites = 1,
		ManuallyAdded = 2,
		Profile = 3
	}
}
