/*
 * A share option that lets the user pick an image or video and tracks whether the audio of the
 * shared files is muted. The mute state lives in the content sharing manager reached through
 * Parent.Parent. This class subscribes to the manager's change event in the constructor and
 * unsubscribes in Dispose, so Dispose is what releases the handler. Muting sets the state for the
 * files as a group, and the reported state is true only when every shared file stream is muted.
 * Start checks whether a stream may be shared and, if it may, refreshes the stream count.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Lanterex;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Model;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Plugin.Media;

namespace Sharelink.Infrastructure.ViewModels
{
    public class ShareFileViewModel : ShareableViewModel, IFilesViewModel
    {
        private ICommand _startCommand;
        private ICommand _muteCommand;
        private bool _isSharing;
        private bool isMute;

        public ShareFileViewModel(IDiscoveredDeviceViewModel d, IShareContentTabViewModel p)
            : base(d, p)
        {
            this.Title = "SHARE IMAGE\nOR VIDEO";

            // The subscription keeps this view model referenced by the manager until Dispose
            // removes it.
            this.Parent.Parent.ContentSharingManager.IsAudioMutedChanged += this.ContentSharingManager_IsAudioMutedChanged;
        }

        private void ContentSharingManager_IsAudioMutedChanged(object sender, System.EventArgs e)
        {
            // All returns true on an empty list, so with no shared files the option reports muted.
            this.IsAudioMuted = this.Parent.Parent.ContentSharingManager.SharedFileStreamList.All(s => s.IsAudioMuted);
        }

        public override bool CanShowCircleIcon => true;

        public override bool IsSharing
        {
            get { return this._isSharing; }
            protected set
            {
                this._isSharing = value;
                this.RaisePropertyChanged(() => this.IsSharing);
            }
        }

        public override bool IsAudioMuted
        {
            get
            {
                // The getter recomputes from the manager on each read and overwrites the field, so
                // a value given to the setter is replaced at the next read.
                this.isMute = this.Parent.Parent.ContentSharingManager.SharedFileStreamList.All(s => s.IsAudioMuted);
                return this.isMute;
            }
            protected set
            {
                this.isMute = value;
                this.RaisePropertyChanged(() => this.IsAudioMuted);
            }
        }

        public override string RowHeaderIcon => "icn_home_image_or_video.png";

        public override ShareActionType ShareableType => ShareActionType.LocalFile;

        public override void Dispose()
        {
            this.Parent.Parent.ContentSharingManager.IsAudioMutedChanged -= this.ContentSharingManager_IsAudioMutedChanged;
        }

        public override async Task<bool> Start()
        {
            // When the stream can't be shared, false is returned without touching the count.
            bool res = await this.CanShareStream();
            if (!res)
            {
                return await Task.FromResult(res);
            }

            this.RefreshStreamCount();
            return await Task.FromResult(res);
        }

        public override ICommand StartCommand
        {
            get
            {
                return this._startCommand ?? (this._startCommand = new RelayCommand(async () =>
                    {
                        // Nothing happens while a share is active; otherwise the photo picker is
                        // awaited before Start checks whether sharing can begin.
                        if (!this.IsSharing)
                        {
                            await CrossMedia.PickPhotoAsync();
                            await this.Start();
                        }
                    }, false));
            }
        }

        public override ICommand MuteCommand
        {
            get
            {
                return this._muteCommand ?? (this._muteCommand = new RelayCommand(() =>
                    {
                        // Toggles based on the combined state: if any file is unmuted the command
                        // mutes them, and if all are muted it unmutes them.
                        bool state = !this.IsAudioMuted;
                        this.SetMuteAudio(state);
                    }, false));
            }
        }

        public override void SetMuteAudio(bool state)
        {
            // The base handling runs first, then the manager is told to apply the state to the
            // shared files.
            base.SetMuteAudio(state);

            this.Parent.Parent.ContentSharingManager.SetAudioMuteFiles(state);
        }

        public override async Task Stop()
        {
            // Stop only resets local state, the flag and the count; it sends nothing to the device
            // here.
            this.IsSharing = false;
            this.Count = 0;
            await Task.FromResult(this.IsSharing);
        }
    }
}
