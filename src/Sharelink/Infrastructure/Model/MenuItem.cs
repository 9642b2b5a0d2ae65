/*
 * Bindable menu entry: Name, Subtitle, IconRight and IsHyperlink are set through
 * ViewModelBase.SetProperty. Icon, Parameter, Page and Command are auto-properties that raise no
 * change notification, so changes to them after binding are not announced.
 */
using Sharelink.Plugin.Abstractions;
using System.Windows.Input;

namespace Sharelink.Infrastructure.Model
{
    /// <inheritdoc />
    public class MenuItem : ViewModelBase
    {
        #region ### Backing Fields ###

        /// <summary>
        /// These back the notifying properties and start null, or false for isHyperlink; only the
        /// property setters write them.
        /// </summary>
        private string name;
        private string subtitle;
        private string iconRight;
        private bool isHyperlink;

        #endregion

        #region ### Properties ###

        /// <inheritdoc />
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value, () => Name); }
        }

        /// <inheritdoc />
        public string Subtitle
        {
            get { return subtitle; }
            set { SetProperty(ref subtitle, value, () => Subtitle); }
        }

        /// <inheritdoc />
        public string IconRight
        {
            get { return iconRight; }
            set { SetProperty(ref iconRight, value, () => IconRight); }
        }

        /// <summary>
        /// Same SetProperty pattern as the string properties, so a bound view sees changes to this
        /// flag.
        /// </summary>
        public bool IsHyperlink
        {
            get { return isHyperlink; }
            set { SetProperty(ref isHyperlink, value, () => IsHyperlink); }
        }

        /// <inheritdoc />
        public string Icon { get; set; }

        /// <inheritdoc />
        public string Parameter { get; set; }

        /// <inheritdoc />
        public AppPage Page { get; set; }

        /// <inheritdoc />
        public ICommand Command { get; set; }
        #endregion
    }
}
