/*
 * Extends the base discovery view model with a nested view model that reports, per filter tab,
 * whether that tab's device lists are empty. The nested object reads the parent's lists and
 * CurrentPosition. Invalidate recomputes all three flags from list counts, and HideView clears
 * only the flag of the current tab. Each flag change raises a property notification for bound
 * views.
 */
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.ViewModels
{
	public class DiscoveryViewModel : DiscoveryViewModelBase
	{
		public DiscoveryViewModel(IDiscoveryService disco) : base(disco)
		{
			// Passes this instance, so the nested view model reads this instance's lists and
			// position.
			NoDevicesDetected = new DiscoveryNoDevicesFoundViewModel(this);
		}

		private class DiscoveryNoDevicesFoundViewModel : ViewModelBase, IDiscoveryNoDevicesFoundViewModel
		{
			private bool _NoDevicesFoundAll;

			private bool _NoDevicesFoundForFav;

			private bool _NoDevicesFoundForMan;

			private readonly IDiscoveryViewModel Parent;

			public string NoDevicesFoundMessageForAll
			{
				get
				{
					return Message.Filter_All_NoDevicesFoundMessage;
				}
			}

			public string NoDevicesFoundMessageForFav
			{
				get
				{
					return Message.Filter_Fav_NoDevicesFoundMessage;
				}
			}

			public string NoDevicesFoundMessageForMan
			{
				get
				{
					return Message.Filter_Man_NoDevicesFoundMessage;
				}
			}

			public bool NoDevicesFoundAll
			{
				get
				{
					return _NoDevicesFoundAll;
				}
				private set
				{
					_NoDevicesFoundAll = value;
					RaisePropertyChanged(() => NoDevicesFoundAll);
				}
			}

			public bool NoDevicesFoundForFav
			{
				get
				{
					return _NoDevicesFoundForFav;
				}
				private set
				{
					_NoDevicesFoundForFav = value;
					RaisePropertyChanged(() => NoDevicesFoundForFav);
				}
			}

			public bool NoDevicesFoundForMan
			{
				get
				{
					return _NoDevicesFoundForMan;
				}
				private set
				{
					_NoDevicesFoundForMan = value;
					RaisePropertyChanged(() => NoDevicesFoundForMan);
				}
			}

			public DiscoveryNoDevicesFoundViewModel(IDiscoveryViewModel p)
			{
				Parent = p;
			}

			public void HideView()
			{
				// Positions 0, 1 and 2 map to the all, favorites and manual tabs, as in
				// Invalidate; any other position changes nothing.
				switch (Parent.CurrentPosition)
				{
					case 0:
					{
						NoDevicesFoundAll = false;
						break;
					}
					case 1:
					{
						NoDevicesFoundForFav = false;
						break;
					}
					case 2:
					{
						NoDevicesFoundForMan = false;
						break;
					}
				}
			}

			public void Invalidate()
			{
				// The all tab counts as empty only when both lists are empty; for example, 0 all
				// and 3 recent devices gives false.
				NoDevicesFoundAll = (Parent.AllDevices.Count == 0 && Parent.MyRecentlyUsedDevices.Count == 0);
				NoDevicesFoundForFav = Parent.MyFavoriteDevices.Count == 0;
				NoDevicesFoundForMan = Parent.MyManuallyAddedDevices.Count == 0;
			}
		}
	}
}
