/*
 * Filters the device lists held by the shared discovery view model by a search text. Assigning
 * SearchFilterText rebuilds Items from GetSearchItems. That method picks the lists for the tab at
 * Vm.CurrentPosition and keeps devices whose address or host name contains the text, ignoring
 * case. Items is replaced rather than edited, so its change is raised explicitly, and
 * NoSearchResultsFound is recomputed afterwards.
 */
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Sharelink.Infrastructure.ViewModels
{
	public class DiscoverySearchViewModel : ViewModelBase
	{
		private bool _NoSearchResultsFound;

		private string _searchFilterText = string.Empty;

		public ObservableCollection<IDiscoveredDeviceViewModel> Items
		{
			get;
			set;
		}

		public string NoSearchResults
		{
			get
			{
				return Message.NoSearchResultsFound;
			}
		}

		protected DiscoveryViewModelBase Vm
		{
			get
			{
				// Resolved on each access; the as-cast yields null when the locator's discovery
				// object is not a DiscoveryViewModelBase.
				return (Locator.Current.Discovery as DiscoveryViewModelBase);
			}
		}

		public bool NoSearchResultsFound
		{
			get
			{
				return _NoSearchResultsFound;
			}
			private set
			{
				_NoSearchResultsFound = value;
				RaisePropertyChanged(() => NoSearchResultsFound);
			}
		}

		public string SearchFilterText
		{
			get
			{
				return _searchFilterText;
			}
			set
			{
				if (_searchFilterText != value)
				{
					_searchFilterText = value;
					RaisePropertyChanged(() => SearchFilterText);
					// An empty text clears the results instead of matching everything, since every
					// string contains the empty string.
					if (string.IsNullOrEmpty(SearchFilterText.ToLower()))
					{
						Items = new ObservableCollection<IDiscoveredDeviceViewModel>();
					}
					else
					{
						Items = new ObservableCollection<IDiscoveredDeviceViewModel>(GetSearchItems());
					}
					RaisePropertyChanged(() => Items);
				}
				// Runs even when the text is unchanged, so a repeated assignment re-derives the
				// flag; it is true while Items has never been set.
				NoSearchResultsFound = ((Items == null) ? true : (Items.Count == 0));
			}
		}

		public DiscoverySearchViewModel()
		{
		}

		private IList<IDiscoveredDeviceViewModel> GetSearchItems()
		{
			IEnumerable<IDiscoveredDeviceViewModel> allMatches = null;
			IEnumerable<IDiscoveredDeviceViewModel> favoriteMatches = null;
			IEnumerable<IDiscoveredDeviceViewModel> manualMatches = null;
			IEnumerable<IDiscoveredDeviceViewModel> recentMatches = null;
			List<IDiscoveredDeviceViewModel> discoveredDeviceViewModels = new List<IDiscoveredDeviceViewModel>();
			string search = SearchFilterText.ToLower();
			int currentPosition = Vm.CurrentPosition;
			// Position 0 combines the all and recently used lists, 1 uses favorites and 2 uses
			// manually added devices. Any other position yields an empty list.
			if (currentPosition == 0)
			{
				// Both sides are lowercased, so searching "LAB" becomes "lab" and matches host
				// name "Lab-PC". The host name is checked only when the address does not match.
				allMatches = 
					from t in Vm.AllDevices
					where (t.Model.AddressField.ToLower().Contains(search) ? true : t.Model.HostName.ToLower().Contains(search))
					select t;
				recentMatches = 
					from t in Vm.MyRecentlyUsedDevices
					where (t.Model.AddressField.ToLower().Contains(search) ? true : t.Model.HostName.ToLower().Contains(search))
					select t;
				// The queries are deferred and run here. A device present in both the all and
				// recent lists is added twice.
				discoveredDeviceViewModels.AddRange(allMatches);
				discoveredDeviceViewModels.AddRange(recentMatches);
			}
			else if (currentPosition == 1)
			{
				favoriteMatches = 
					from t in Vm.MyFavoriteDevices
					where (t.Model.AddressField.ToLower().Contains(search) ? true : t.Model.HostName.ToLower().Contains(search))
					select t;
				discoveredDeviceViewModels.AddRange(favoriteMatches);
			}
			else if (currentPosition == 2)
			{
				manualMatches = 
					from t in Vm.MyManuallyAddedDevices
					where (t.Model.AddressField.ToLower().Contains(search) ? true : t.Model.HostName.ToLower().Contains(search))
					select t;
				discoveredDeviceViewModels.AddRange(manualMatches);
			}
			return discoveredDeviceViewModels;
		}
	}
}
