/*
 * Backs the session-management tab. It offers no share options and instead keeps a count of
 * participants waiting for approval. The count is refreshed from the global session on each
 * connection update, exposed according to role, and copied to the parent page's
 * PendingParticipantsCount when it changes. The subscription made in the constructor is removed in
 * Dispose.
 */
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Infrastructure.Model;
using Sharelink.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Sharelink.Infrastructure.ViewModels
{
    public class ManageTabViewModel : MediaOptionTabViewModel, IManageTabViewModel
    {
        private bool disposed = false;
        private int _waitingListLength;
        IMediaOptionPageViewModel parent;

        public ManageTabViewModel(IDiscoveredDeviceViewModel d, IMediaOptionPageViewModel p)
            : base(d, p)
        {
            Title = TabText.MANAGE_SESSION;
            parent = p;

            Locator.Current.SessionParent.ConnectionUpdated += SessionParent_ConnectionUpdated;
        }

        public override MediaTabOptionType MediaTabOptionId => MediaTabOptionType.Manage;

        public override string ImageSource => "icn_tab_moderate.png";

        /// <summary>
        /// Only moderators and participants see the stored count. Attendees and any other role get
        /// 0, though the stored value keeps updating underneath.
        /// </summary>
        public int WaitingListLength
        {
            get
            {
                switch (DiscoveredDevice.Credentials.Role)
                {
                    case Role.Moderator:
                        {
                            return _waitingListLength;
                        }
                    case Role.Participant:
                        {
                            return _waitingListLength;
                        }
                    case Role.Attendee:
                        {
                            return 0;
                        }
                    default:
                        {
                            return 0;
                        }
                }
            }
            set
            {
                // The parent is updated only when SetProperty reports an actual change, so setting
                // the same count twice does not touch the page.
                if (SetProperty(ref _waitingListLength, value) && parent != null)
                {
                    (parent as MediaOptionPageViewModel).PendingParticipantsCount = value;
                }
            }
        }

        public override void OnMessageReceived(IMessageEventArgs e)
        {
        }

        public override async System.Threading.Tasks.Task StopSharing(ShareContentType c)
        {
            await Parent.StopSharing(c);
        }

        /// <summary>
        /// Returns an empty list, so this tab shows no share options.
        /// </summary>
        protected override List<IShareableViewModel> GetOptions()
        {
            var d = DiscoveredDevice;

            var options = new List<IShareableViewModel>(4);

            return options;
        }

        private void SessionParent_ConnectionUpdated(object sender, IConnectionUpdateEventArgs e)
        {
            try
            {
                var pendingParticipants = Locator.Current.SessionParent.GetPendingParticipantList();
                // A null list counts as zero waiting participants. Any exception is swallowed and
                // leaves the previous count in place.
                WaitingListLength = pendingParticipants == null ? 0 : pendingParticipants.Count();
            }
            catch (Exception)
            { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed) return;

            // Unsubscribing here stops the global session from holding a reference to this tab and
            // calling it after disposal.
            Locator.Current.SessionParent.ConnectionUpdated -= SessionParent_ConnectionUpdated;
            disposed = true;
            base.Dispose(disposed);
        }
    }
}
