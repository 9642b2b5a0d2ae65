/*
 * Represents one shared stream in the management view. It turns a quadrant position into a label,
 * four corner-highlight flags and four margin flags, and exposes commands that send messages to
 * the connected device. Setting Position runs SetPositionString, which writes the label and all
 * eight flags. For the top quadrants, the margin choice depends on the parent's total item count,
 * read through ContentsCount at that moment. The stop control is enabled only if the parent was
 * not in full-screen mode at construction, and its border colour follows that flag. StopCommand
 * asks the device to delete this stream by connection and stream id, and StopHDMIFullScreenCommand
 * sends a request turning HDMI full screen off.
 */
using System;
using System.Windows.Input;
using Lanterex;
using Sharelink.Data.Abstractions.ViewModels;
using static Sharelink.Data.Abstractions.Websocket.MessageCenter;
using Sharelink.Plugin.Abstractions;

namespace Sharelink.Infrastructure.ViewModels
{
    public class ManageContentViewModel : ViewModelBase, IManageContentViewModel
    {
        /// <summary>
        /// The parent supplies the full-screen mode at construction and, later, the running item
        /// count used for margin decisions.
        /// </summary>
        private IManageContentGroupedListViewModel Parent;
        public ManageContentViewModel(IManageContentGroupedListViewModel parent)
        {
            Parent = parent;
            // Read once at construction, so a later change of the parent's mode has no effect
            // unless IsStopEnabled is set again.
            IsStopEnabled = !parent.IsFullScreenMode;
        }

        public string StopAllButtonImage
        {
            get
            {
                return "icn_search_cancel.png";
            }
        }

        private QuadrantPosition _position;
        public QuadrantPosition Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
                // Flags are derived before Position is raised, so handlers reacting to Position
                // already see the matching label and corners.
                SetPositionString(value);
                RaisePropertyChanged(() => Position);
                RaisePropertyChanged(() => TopLeftActive);
                RaisePropertyChanged(() => TopRightActive);
                RaisePropertyChanged(() => BottomRightActive);
                RaisePropertyChanged(() => BottomLeftActive);
            }
        }
        private void SetPositionString(QuadrantPosition value)
        {
            // There is no default case, so a position not listed below leaves the previous label
            // and flags untouched.
            switch (value)
            {
                // Full screen highlights all four corners and removes every margin.
                case QuadrantPosition.FullScreen:
                    PositionString = "Fullscreen";
                    TopLeftActive = true;
                    TopRightActive = true;
                    BottomRightActive = true;
                    BottomLeftActive = true;
                    HasTopMargin = false;
                    HasRightMargin = false;
                    HasLeftMargin = false;
                    HasBottomMargin = false;
                    break;
                // A half-screen position highlights the two corners on its side and keeps only the
                // top and bottom margins; Right mirrors this.
                case QuadrantPosition.Left:
                    PositionString = "Left";
                    TopLeftActive = true;
                    TopRightActive = false;
                    BottomRightActive = false;
                    BottomLeftActive = true;
                    HasTopMargin = true;
                    HasRightMargin = false;
                    HasLeftMargin = false;
                    HasBottomMargin = true;
                    break;
                case QuadrantPosition.Right:
                    PositionString = "Right";
                    TopLeftActive = false;
                    TopRightActive = true;
                    BottomRightActive = true;
                    BottomLeftActive = false;
                    HasTopMargin = true;
                    HasRightMargin = false;
                    HasLeftMargin = false;
                    HasBottomMargin = true;
                    break;
                case QuadrantPosition.TopLeft:
                    PositionString = "Top Left";
                    TopLeftActive = true;
                    TopRightActive = false;
                    BottomRightActive = false;
                    BottomLeftActive = false;
                    HasTopMargin = true;
                    HasRightMargin = true;
                    HasLeftMargin = true;
                    HasBottomMargin = true;
                    // With exactly three items the top quadrants drop their bottom margin, and
                    // with four they keep it. Because the count is read only when Position is set,
                    // a later count change does not update margins until Position is assigned
                    // again.
                    if (ContentsCount == 3)
                    {
                        HasBottomMargin = false;
                    }
                    break;
                case QuadrantPosition.TopRight:
                    PositionString = "Top Right";
                    TopLeftActive = false;
                    TopRightActive = true;
                    BottomRightActive = false;
                    BottomLeftActive = false;
                    HasTopMargin = true;
                    HasRightMargin = true;
                    HasLeftMargin = true;
                    HasBottomMargin = true;
                    if (ContentsCount == 3)
                    {
                        HasBottomMargin = false;
                    }
                    break;
                // Bottom spans both bottom corners and drops only the bottom margin.
                case QuadrantPosition.Bottom:
                    PositionString = "Bottom";
                    TopLeftActive = false;
                    TopRightActive = false;
                    BottomRightActive = true;
                    BottomLeftActive = true;
                    HasTopMargin = true;
                    HasRightMargin = true;
                    HasLeftMargin = true;
                    HasBottomMargin = false;
                    break;
                // The single bottom corners keep all four margins, unlike the top corners, which
                // have no count-dependent case.
                case QuadrantPosition.BottomLeft:
                    PositionString = "Bottom Left";
                    TopLeftActive = false;
                    TopRightActive = false;
                    BottomRightActive = false;
                    BottomLeftActive = true;
                    HasTopMargin = true;
                    HasRightMargin = true;
                    HasLeftMargin = true;
                    HasBottomMargin = true;
                    break;
                case QuadrantPosition.BottomRight:
                    PositionString = "Bottom Right";
                    TopLeftActive = false;
                    TopRightActive = false;
                    BottomRightActive = true;
                    BottomLeftActive = false;
                    HasTopMargin = true;
                    HasRightMargin = true;
                    HasLeftMargin = true;
                    HasBottomMargin = true;
                    break;
            }
        }
        private string _positionString;
        public string PositionString
        {
            get
            {
                return _positionString;
            }
            set
            {
                _positionString = value;
                RaisePropertyChanged(() => PositionString);
            }
        }

        /// <summary>
        /// The false default is always overwritten by the constructor.
        /// </summary>
        private bool _isStopEnabled = false;
        public bool IsStopEnabled
        {
            get
            {
                return _isStopEnabled;
            }
            set
            {
                _isStopEnabled = value;
                RaisePropertyChanged(() => IsStopEnabled);
                // StopButtonBorderColor has no setter and is derived from this flag, so it is
                // re-raised here to keep the view in step.
                RaisePropertyChanged(() => StopButtonBorderColor);
            }
        }

        public string StopButtonBorderColor
        {
            get
            {
                // Recomputed on each read: "LightGray" while stop is disabled, "Accent" otherwise.
                if (!_isStopEnabled)
                {
                    return "LightGray";
                }
                return "Accent";
            }
        }

        private bool _topLeftActive;
        public bool TopLeftActive
        {
            get
            {
                return _topLeftActive;
            }
            set
            {
                _topLeftActive = value;
                RaisePropertyChanged(() => TopLeftActive);
            }
        }
        private bool _topRightActive;
        public bool TopRightActive
        {
            get
            {
                return _topRightActive;
            }
            set
            {
                _topRightActive = value;
                RaisePropertyChanged(() => TopRightActive);
            }
        }
        private bool _bottomRightActive;
        public bool BottomRightActive
        {
            get
            {
                return _bottomRightActive;
            }
            set
            {
                _bottomRightActive = value;
                RaisePropertyChanged(() => BottomRightActive);
            }
        }
        private bool _bottomLeftActive;
        public bool BottomLeftActive
        {
            get
            {
                return _bottomLeftActive;
            }
            set
            {
                _bottomLeftActive = value;
                RaisePropertyChanged(() => BottomLeftActive);
            }
        }


        private bool _hasTopMargin;
        public bool HasTopMargin
        {
            get
            {
                return _hasTopMargin;
            }
            set
            {
                _hasTopMargin = value;
                RaisePropertyChanged(() => HasTopMargin);
            }
        }

        private bool _hasRightMargin;
        public bool HasRightMargin
        {
            get
            {
                return _hasRightMargin;
            }
            set
            {
                _hasRightMargin = value;
                RaisePropertyChanged(() => HasRightMargin);
            }
        }
        private bool _hasLeftMargin;
        public bool HasLeftMargin
        {
            get
            {
                return _hasLeftMargin;
            }
            set
            {
                _hasLeftMargin = value;
                RaisePropertyChanged(() => HasLeftMargin);
            }
        }
        private bool _hasBottomMargin;
        public bool HasBottomMargin
        {
            get
            {
                return _hasBottomMargin;
            }
            set
            {
                _hasBottomMargin = value;
                RaisePropertyChanged(() => HasBottomMargin);
            }
        }


        private string _userName;
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                // Null or empty names are stored as "Unknown". The list view model groups items by
                // this value, so all unnamed streams share one group.
                if(string.IsNullOrEmpty(value))
                {
                    _userName = "Unknown";
                }
                RaisePropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification; it is set only when the item is
        /// built.
        /// </summary>
        public string AsyncUriTemplate { get; set; }


        private ICommand _stopCommand;
        public ICommand StopCommand
        {
            get
            {
                return _stopCommand ?? (_stopCommand = new RelayCommand(() =>
                {
                    // Sent through Device.SendMessage without awaiting. ConnectionId and StreamId
                    // are read when the command runs, so they must be assigned before it executes.
                    Locator.Current.ConnectDeviceService.Device.SendMessage
                    (Message.DeleteStream(ConnectionId, StreamId));
                }, false));
            }
        }

        private int ContentsCount
        {
            get
            {
                // Read from the parent on every access rather than cached, so it reflects the
                // parent's count at the time SetPositionString runs.
                return Parent.AllContentsCount;
            }
        }

        public int StreamId { get; set; }
        public int ConnectionId { get; set; }

        private ICommand _stopHDMIFullScreenCommand;
        public ICommand StopHDMIFullScreenCommand
        {
            get
            {
                // Wraps StopHDMIFullScreen in an async lambda so the command can await the socket
                // send.
                return _stopHDMIFullScreenCommand ?? (_stopHDMIFullScreenCommand = new RelayCommand(async () =>
                {
                    await StopHDMIFullScreen();
                }, false));
            }
        }
        public async System.Threading.Tasks.Task StopHDMIFullScreen()
        {
            // Unlike StopCommand, this goes through Device.Socket.SendMessage and is awaited, with
            // true passed as the second argument.
            await Locator.Current.ConnectDeviceService.Device.Socket.SendMessage(Message.SetFullScreenHdmi(false), true);
        }
    }
}
