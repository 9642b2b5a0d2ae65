/*
 * Downloads a combined thumbnail image from the device over HTTPS and tracks which shared stream
 * the user picked. The constructor makes a web client with the device's credentials and auth
 * token, hooks its download completion and the session's global stream count, and builds
 * UnifiedUri from the IP address or the host name plus the thumbnail path. When an incoming
 * message mentions the small-thumbnail path, OnMessageReceived starts a download. The
 * pending_transaction flag allows only one download at a time, and the completion handler clears
 * it. The stream count and the selected index feed HighlightBox, which places and sizes the
 * highlight box, and Dispose unhooks both events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Lanterex.Platform.Net;

using Newtonsoft.Json.Linq;

using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.Helpers;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Utility;

namespace Sharelink.Infrastructure.ViewModels
{
    public class PresentationTabViewModel : MediaOptionTabViewModel, IPresentationTabViewModel
    {
        IWebClient client;
        public event DownloadDataCompletedEventHandler<byte[]> DownloadUnifiedThumbnailCompleted;
        byte[] _unifiedThumbnailData;
        Exception _unifiedThumbnailError;

        int _totalSharedMediaItems;
        string unified_uri = string.Empty;
        int _selectedMediaItemIndex = 0;
        /// <summary>
        /// This flag is set when a download starts and cleared by the completion handler. It is
        /// volatile so that the next DownloadDataAsync call sees the cleared value without a lock.
        /// </summary>
        volatile bool pending_transaction = false;
        bool disposed;
        const double Highlight_Box_Border_Width_Ratio = 0.1;

        public PresentationTabViewModel(IDiscoveredDeviceViewModel d, IMediaOptionPageViewModel p) :
        base(d, p)
        {
            Title = TabText.VIEW_PRESENTATION;

            // When the device or its credentials are null, the user name and password are null
            // too.
            var username = d?.Credentials?.Username;
            var password = d?.Credentials?.Password;
            var auth_token = d?.Socket.AuthenticationToken;

            var app_resource = Lanterex.Platform.Utility.CrossUtility.Current.AppResourceFunc();
            client = CrossNet.WebClient.Create(username, password, auth_token, app_resource, 10000);
            client.KeepAlive = true;
            client.SetSessionAuthToken(auth_token);
            client.DownloadDataCompleted += WebClient_DownloadDataCompleted;
            Locator.Current.SessionParent.GlobalStreamCountUpdated += OnTotalSharedMediaItemsChanged;

            // The path is joined to the host with no separator. For any other ConnectProperty,
            // UnifiedUri stays empty, which DownloadDataAsync rejects because it is not an
            // absolute URI.
            switch (DiscoveredDevice.ConnectProperty)
            {
                case ConnectProperty.IPAddress:
                    UnifiedUri = "https://" + DiscoveredDevice.Model.IPAddress + DiscoveredDevice.UnifiedThumbnailPath;
                    break;
                case ConnectProperty.Hostname:
                    UnifiedUri = "https://" + DiscoveredDevice.Model.HostName + DiscoveredDevice.UnifiedThumbnailPath;
                    break;
            }
        }

        void OnTotalSharedMediaItemsChanged(object sender, int totalSharedMediaItems)
        {
            TotalSharedMediaItems = totalSharedMediaItems;
        }

        public async Task StopSharingMediaItem(string mediaStreamURI)
        {
            // Both sends are awaited in turn, so the delete message goes out only after the stop
            // message has been sent.
            await Parent.SendMessage(MessageCenter.Message.StopStreamByURI(mediaStreamURI));
            await Parent.SendMessage(MessageCenter.Message.DeletePresentationStream(mediaStreamURI));
        }

        void WebClient_DownloadDataCompleted(object sender, IDownloadDataCompletedEventArgs<byte[]> e)
        {
            try
            {
                // On failure the data is set to null rather than kept, so a stale image is not
                // shown with the new error. Listeners get the raw event args.
                UnifiedThumbnailError = e.Error;
                UnifiedThumbnailData = e.Error == null ? e.Result : null;
                DownloadUnifiedThumbnailCompleted?.Invoke(this, e);
            }
            catch (Exception ex)
            {
                CrossUtility.Current.DebugLogger.Error(ex);
            }
            // This line sits outside the try block, so the flag clears even if a listener throws.
            // Without it, no later download could start.
            pending_transaction = false;
        }

        public override string ImageSource => "icn_tab_view.png";

        public void DownloadDataAsync(string address)
        {
            // While a download is running, a new request is dropped, not queued.
            if (pending_transaction)
                return;

            if (client == null)
                return;

            // A relative or empty address is ignored, so pending_transaction never stays set
            // and later downloads are not blocked.
            if (!Uri.TryCreate(address, UriKind.Absolute, out Uri uri))
                return;

            pending_transaction = true;
            client.DownloadDataAsync(uri);
        }

        public string UnifiedUri
        {
            get { return unified_uri; }
            set
            {
                unified_uri = value;
                RaisePropertyChanged(() => UnifiedUri);
            }
        }

        public override void OnMessageReceived(IMessageEventArgs e)
        {
            // A plain substring search on the message text decides this. Any match refreshes the
            // whole combined thumbnail from UnifiedUri.
            if (e.ParsedJson.IndexOf("/avc/video/thumbnails/path_sm") >= 0)
            {
                DownloadDataAsync(UnifiedUri);
            }
        }

        protected override List<IShareableViewModel> GetOptions()
        {
            var d = DiscoveredDevice;
            return new List<IShareableViewModel>(4)
            {
                new EndPresentationButKeepConnectionsAliveViewModel(d, this),
            };
        }

        public override MediaTabOptionType MediaTabOptionId => MediaTabOptionType.View;

        public byte[] UnifiedThumbnailData
        {
            get { return _unifiedThumbnailData; }
            private set
            {
                _unifiedThumbnailData = value;
                RaisePropertyChanged(() => UnifiedThumbnailData);
            }
        }

        public Exception UnifiedThumbnailError
        {
            get { return _unifiedThumbnailError; }
            private set
            {
                _unifiedThumbnailError = value;
                RaisePropertyChanged(() => UnifiedThumbnailError);
            }
        }

        public int TotalSharedMediaItems
        {
            get { return _totalSharedMediaItems; }
            private set
            {
                // Notification fires only on a real change, so the session can repeat the same
                // count without setting off redraws.
                if (_totalSharedMediaItems != value)
                {
                    _totalSharedMediaItems = value;
                    RaisePropertyChanged(() => TotalSharedMediaItems);
                }
            }
        }

        public int SelectedMediaItemIdex
        {
            get { return _selectedMediaItemIndex; }
            set
            {
                // No range check is made here. The index comes from HighlightBox or from callers
                // as given.
                _selectedMediaItemIndex = value;
                RaisePropertyChanged(() => SelectedMediaItemIdex);
            }
        }

        public string GetSelectedMediaStreamURI()
        {
            // The lookup uses the index together with the parent's connection ID and the role from
            // Parent.MayLakeDevice's credentials.
            return Locator.Current.SessionParent.GetSelectedStreamURI(SelectedMediaItemIdex, Parent.ConnectionID, Parent.MayLakeDevice.Credentials.Role);
        }

        public override async Task StopSharing(ShareContentType c)
        {
            await Parent.StopSharing(c);
        }

        public Tuple<double, double, double, double> GetHighlightBoxProportionalGeometry()
        {
            return HighlightBox.GetHighlightBoxProportionalGeometry(TotalSharedMediaItems, SelectedMediaItemIdex);
        }

        public void UpdateSelectedMediaItemIndex(double x_proportional, double y_proportional)
        {
            SelectedMediaItemIdex = HighlightBox.GetSelectedMediaItemIndex(TotalSharedMediaItems, x_proportional, y_proportional);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;
            // Events are unhooked only on an explicit Dispose, but the client is disposed in both
            // cases.
            if (disposing)
            {
                client.DownloadDataCompleted -= WebClient_DownloadDataCompleted;
                Locator.Current.SessionParent.GlobalStreamCountUpdated -= OnTotalSharedMediaItemsChanged;
            }
            client?.Dispose();
            disposed = true;
            base.Dispose(disposed);
        }

        public void CheckMuteState()
        {
        }

        public Tuple<double, double, double, double> CalculateHighlightCoordinatesAndDimensions(double width, double height)
        {
            var geom = GetHighlightBoxProportionalGeometry();

            // Position is halved but size is not. With geometry (0.5, 0.5, 0.25, 0.25) on 800 by
            // 600, this gives x 200, y 150, w 200 and h 150.
            var x = geom.Item1 * width * 0.5;
            var y = geom.Item2 * height * 0.5;
            var w = geom.Item3 * width;
            var h = geom.Item4 * height;

            return new Tuple<double, double, double, double>(x, y, w, h);
        }

        public double GetHighlightBoxBorderWidth(double boxShortEdgeLength)
        {
            // When no stream URI is selected, the border width is zero, so no highlight is drawn.
            if (string.IsNullOrEmpty(GetSelectedMediaStreamURI()))
                return 0.0;

            return HighlightBox.GetHighlightBoxBorderWidth(TotalSharedMediaItems, boxShortEdgeLength, Highlight_Box_Border_Width_Ratio);
        }
    }
}
