/*
 * Sort option whose display title is the given name, stored in the base Title.
 */
using Sharelink.Plugin.Abstractions;
namespace Sharelink.Infrastructure.ViewModels
{
	public class DiscoverySortItem : ViewModelBase
	{
		public DiscoverySortItem(string name)
		{
			base.Title = name;
		}
	}
}
