using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Lanterex;
using Sharelink.Data.Abstractions;
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.Websocket;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Abstractions.Media;
using Sharelink.Toolkit.Wrapper.WebSocket;

namespace Sharelink.Infrastructure.ViewModels
{
    /// <summary>
    /// Shares one taken or picked photo with the device of a share option: asks the device for its
    /// free space, hands the file to the socket's upload, reporting progress on the way, then asks
    /// for a stream for the file and has the device play it in that stream.
    /// A stream added to the session while subscribed is reported as StreamConnected, a closed
    /// socket as StreamDisconnected, a file larger than the free space as NotEnoughSpace.
    /// </summary>
    public class TakePhotoViewModel : ViewModelBase, ITakePhotoViewModel
    {
        private readonly IWebSocketWrapper _socket;
        private CancellationTokenSource _cancel;
        private MediaFile _lastImageFile;
        private bool _isUploadProgressDialogVisible;
        private double _progress;
        private long _bytesSent;
        private long _totalBytesToReceive;
        private long _totalBytesToSend;
        private long _chunkSize;
        private string _fileName = string.Empty;
        private bool _streamRequested;
        private ICommand _sharePhotoCommand;
        private ICommand _cancelUploadCommand;

        public TakePhotoViewModel(IShareableViewModel shareable)
        {
            Shareable = shareable;
            _socket = shareable.DiscoveredDevice.Socket;
        }

        public event StreamChangedEventHandler StreamChanged;

        public event Lanterex.Platform.Net.UploadFileCompletedEventHandler<long> UploadFileCompleted;

        public IShareableViewModel Shareable { get; }

        public MediaFile LastImageFile
        {
            get { return _lastImageFile; }
            set
            {
                _lastImageFile = value;
                RaisePropertyChanged(() => LastImageFile);
            }
        }

        public bool IsUploadProgressDialogVisible
        {
            get { return _isUploadProgressDialogVisible; }
            set { SetProperty(ref _isUploadProgressDialogVisible, value); }
        }

        /// <summary>
        /// Share of the file sent, from 0 to 1.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
            set { SetProperty(ref _progress, value); }
        }

        public long BytesSent
        {
            get { return _bytesSent; }
            set { SetProperty(ref _bytesSent, value); }
        }

        public long TotalBytesToReceive
        {
            get { return _totalBytesToReceive; }
            set { SetProperty(ref _totalBytesToReceive, value); }
        }

        public long TotalBytesToSend
        {
            get { return _totalBytesToSend; }
            set { SetProperty(ref _totalBytesToSend, value); }
        }

        public long ChunkSize
        {
            get { return _chunkSize; }
            set { SetProperty(ref _chunkSize, value); }
        }

        public string FileName
        {
            get { return _fileName; }
            set { SetProperty(ref _fileName, value); }
        }

        public ICommand SharePhotoCommand => _sharePhotoCommand ?? (_sharePhotoCommand = new RelayCommand(async () => await UploadFileAsync()));

        public ICommand CancelUploadCommand => _cancelUploadCommand ?? (_cancelUploadCommand = new RelayCommand(() => _cancel?.Cancel()));

        /// <summary>
        /// Shows the progress dialog while the upload runs and hides it at the end, cancelled or
        /// not; UploadFileCompleted carries the bytes the device acknowledged. A file it took whole
        /// marks the share option as sharing.
        /// </summary>
        public async Task UploadFileAsync()
        {
            if (LastImageFile == null || _socket == null)
                return;

            SubscribeToSocketEvents();
            _cancel = new CancellationTokenSource();
            // The name the file gets on the device; the stream request and the play message name it.
            var name = Path.GetFileName(LastImageFile.Path);
            FileName = (_socket as WebSocketWrapperBase)?.GetUniqueFileName(name) ?? name;
            TotalBytesToSend = LastImageFile.Size;
            ChunkSize = WebSocketWrapperBase.UPLOAD_CHUNK_SIZE;
            BytesSent = 0;
            Progress = 0;
            IsUploadProgressDialogVisible = true;

            await _socket.SendMessage(MessageCenter.Message.GetAvailableSpace());

            using (var stream = LastImageFile.GetPreviewStream())
            {
                await _socket.UploadFileAsync(stream, FileName, TotalBytesToSend, _cancel.Token);
            }

            var cancelled = _cancel.IsCancellationRequested;
            var sent = !cancelled && BytesSent == TotalBytesToSend;
            if (sent)
                Shareable.IncrementCount();
            UploadFileCompleted?.Invoke(this, new UploadFileCompletedEventArgs<long>(BytesSent, null, cancelled, null));
            IsUploadProgressDialogVisible = false;

            if (sent)
            {
                _streamRequested = true;
                await _socket.SendMessage(MessageCenter.Message.RequestStream(_socket.ConnectionID, FileName));
            }
        }

        /// <summary>
        /// Safe to call again: each handler is removed before it is added.
        /// </summary>
        public void SubscribeToSocketEvents()
        {
            Locator.Current.SessionParent.StreamChanged -= SessionParent_StreamChanged;
            Locator.Current.SessionParent.StreamChanged += SessionParent_StreamChanged;
            if (_socket != null)
            {
                _socket.Closed -= Socket_Closed;
                _socket.Closed += Socket_Closed;
                _socket.MessageReceived -= Socket_MessageReceived;
                _socket.MessageReceived += Socket_MessageReceived;
            }
        }

        /// <summary>
        /// The GetAvailableSpace reply is what the device can receive; a larger file is cancelled.
        /// Each write_file reply acknowledges one chunk of the upload. The reply to the stream
        /// request carries the stream in which the device plays the uploaded file.
        /// </summary>
        private async void Socket_MessageReceived(object sender, IMessageEventArgs e)
        {
            if (e.MessageType == MessageType.available_space)
            {
                TotalBytesToReceive = e.GetValue<long>("id");
                if (TotalBytesToSend > TotalBytesToReceive)
                {
                    _cancel?.Cancel();
                    StreamChanged?.Invoke(this, new StreamChangedEventArg(0, StreamAction.NotEnoughSpace));
                }
            }
            else if (e.MessageType == MessageType.write_file && TotalBytesToSend > 0)
            {
                BytesSent = Math.Min(BytesSent + ChunkSize, TotalBytesToSend);
                Progress = (double)BytesSent / TotalBytesToSend;
            }
            else if (e.MessageType == MessageType.DidRequestStreams && _streamRequested)
            {
                _streamRequested = false;
                await _socket.SendMessage(MessageCenter.Message.PlayStream(_socket.UploadPath, FileName, e.GetValue<int>("id")));
            }
        }

        private void SessionParent_StreamChanged(object sender, IStreamChangedEventArgs e)
        {
            if (e.Status == StreamChangedStatus.Add)
                StreamChanged?.Invoke(this, new StreamChangedEventArg(e.Stream?.Id ?? 0, StreamAction.StreamConnected));
        }

        private void Socket_Closed(object sender, EventArgs e)
        {
            StreamChanged?.Invoke(this, new StreamChangedEventArg(0, StreamAction.StreamDisconnected));
        }

        /// <summary>
        /// Cancels a running upload, drops the subscriptions and releases the photo.
        /// </summary>
        public new Task Dispose()
        {
            _cancel?.Cancel();
            Locator.Current.SessionParent.StreamChanged -= SessionParent_StreamChanged;
            if (_socket != null)
            {
                _socket.Closed -= Socket_Closed;
                _socket.MessageReceived -= Socket_MessageReceived;
            }
            LastImageFile?.Dispose();
            return Task.CompletedTask;
        }
    }
}
