using System.Collections.Generic;
using System.Collections.Specialized;
using Lanterex.Platform;
using Lanterex.Platform.Messaging;
using Sharelink.Data.Abstractions.Collections;
using Sharelink.Data.Abstractions.ViewModels;
using Xamarin.Forms;
using Sharelink.Infrastructure.Views.Controls;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Class DiscoveryGroupHeaderCell.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ViewCell" />
    internal class DiscoveryGroupHeaderCell : ViewCell
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryGroupHeaderCell"/> class.
        /// </summary>
        public DiscoveryGroupHeaderCell()
        {
            Height = 40;
            View = new DiscoveryHeaderView();
        }

        /// <summary>
        /// Gets the actual view.
        /// </summary>
        /// <value>The actual view.</value>
        DiscoveryHeaderView ActualView => View as DiscoveryHeaderView;

        /// <summary>
        /// The groups this cell is currently subscribed to.
        /// </summary>
        private readonly List<ObservableGroup<string, IDiscoveredDeviceViewModel>> subscribedGroups = new List<ObservableGroup<string, IDiscoveredDeviceViewModel>>();

        /// <summary>
        /// The handler attached to the subscribed groups.
        /// </summary>
        private NotifyCollectionChangedEventHandler groupsChangedHandler;

        /// <summary>
        /// Subscribes to the device groups of the parent's discovery view model when the parent is set.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            foreach (ObservableGroup<string, IDiscoveredDeviceViewModel> subscribed in subscribedGroups)
            {
                subscribed.CollectionChanged -= groupsChangedHandler;
            }

            subscribedGroups.Clear();
            groupsChangedHandler = null;

            // Subscribes only when the parent's binding context is a discovery view model; other
            // parents leave the header static.
            if (Parent != null && Parent.BindingContext is IDiscoveryViewModel viewModel)
            {
                // Each time the parent is set, the previous handlers are removed before new ones
                // are added to every group.
                groupsChangedHandler = (s, e) =>
                {
                        // A change in any one group refreshes this header against every group;
                        // Update ignores the groups whose key differs from the label text.
                        foreach (ObservableGroup<string, IDiscoveredDeviceViewModel> devicesGroup in viewModel.DevicesGrouped)
                        {
                            ActualView.Update(devicesGroup);
                        }
                };

                foreach (ObservableGroup<string, IDiscoveredDeviceViewModel> devices in viewModel.DevicesGrouped)
                {
                    devices.CollectionChanged += groupsChangedHandler;
                    subscribedGroups.Add(devices);
                }
            }
        }
    }

    /// <summary>
    /// Class DiscoveryHeaderView.
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ContentView" />
    internal class DiscoveryHeaderView : ContentView
    {
        /// <summary>
        /// Defines the key
        /// </summary>
        private SharelinkLabel key;

        /// <summary>
        /// Gets the group key.
        /// </summary>
        /// <value>The group key.</value>
        protected SharelinkLabel GroupKey
        {
            get {
                // The label is built lazily and starts out transparent, so a header stays hidden
                // until its group is known to be non-empty.
                if (key == null)
                {
                    key = GetDiscoveryHeaderDiscription();
                    key.TextColor = Color.Transparent;
                }

                return key;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryHeaderView"/> class.
        /// </summary>
        public DiscoveryHeaderView()
        {
            // Messages from any sender arrive here; only those whose sender is a device group have
            // any effect.
            CrossMessaging.Current.Register<NotificationMessage>(this, OnObservableGroupChanged);
            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                HeightRequest = 60,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.FromHex("#F0F0F0"),
                Children =
                {
                    GroupKey
                }
            };
        }

        /// <summary>
        /// The OnObservableGroupChanged.
        /// </summary>
        /// <param name="msg">The msg<see cref="NotificationMessage"/>.</param>
        void OnObservableGroupChanged(NotificationMessage msg)
        {
            if (msg.Sender is ObservableGroup<string, IDiscoveredDeviceViewModel> deviceGroup)
            {
                Update(deviceGroup);
            }
        }

        /// <summary>
        /// The GetDiscoveryHeaderDiscription.
        /// </summary>
        /// <returns>The <see cref="SharelinkLabel"/>.</returns>
        SharelinkLabel GetDiscoveryHeaderDiscription()
        {
            // Binds to "Key" in dark grey, Micro on phones and Small otherwise.
            var label = SharelinkApp.Labels.GetLabel("Key", Color.DarkGray, FontAttributes.None, SharelinkApp.Font.GetNamedSize(typeof(Label), NamedSize.Micro, NamedSize.Small), null);
            label.Margin = new Thickness(25, 0, 0, 0);
            label.VerticalTextAlignment = TextAlignment.Center;
            label.BackgroundColor = Color.Transparent;
            label.HorizontalOptions = LayoutOptions.FillAndExpand;
            label.VerticalOptions = LayoutOptions.CenterAndExpand;
            return label;
        }

        /// <summary>
        /// The Update.
        /// </summary>
        /// <param name="group">The group<see cref="ObservableGroup{string, IDiscoveredDeviceViewModel}"/>.</param>
        internal void Update(ObservableGroup<string, IDiscoveredDeviceViewModel> group)
        {
            // Collection changes and messages may come from background threads, so the label is
            // changed on the main thread.
            CrossDevice.Current.BeginInvokeOnMainThread(() =>
            {
                // The group is matched by comparing its key with the label text, which is expected
                // to come from a binding on "Key".
                if (group.Key == GroupKey.Text)
                {
                    // An empty group hides its header by making the text transparent while keeping
                    // the 40-unit row height.
                    if (group.Count == 0)
                    {
                        GroupKey.TextColor = Color.Transparent;
                        return;
                    }

                    GroupKey.TextColor = Color.DarkGray;
                }
            });
        }
    }
}
