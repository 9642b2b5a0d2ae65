/*
 * Holds a discovery filter tab's position and icon text, raising a property-change notification on
 * every assignment so that bound views refresh.
 */
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Abstractions;
using System;
namespace Sharelink.Infrastructure.ViewModels
{
	public class DiscoveryFilterTab : ViewModelBase, IDiscoveryFilterTab, IViewModelBase
	{
		private int index;

		private string icon = string.Empty;

		public int Index
		{
			get
			{
				return index;
			}
			set
			{
				index = value;
				RaisePropertyChanged(() => Index);
			}
		}

		public string Icon
		{
			get
			{
				return icon;
			}
			set
			{
				icon = value;
				RaisePropertyChanged(() => Icon);
			}
		}

		/// <summary>
		/// Assigns through the Index property, so construction already raises a change
		/// notification.
		/// </summary>
		public DiscoveryFilterTab(int i)
		{
			Index = i;
		}
	}
}
