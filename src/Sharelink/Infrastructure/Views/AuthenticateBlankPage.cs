using System;
using Sharelink.Infrastructure.Model;
using Sharelink.Infrastructure.Views.Controls;
using Sharelink.Data.Abstractions.ViewModels;
using Xamarin.Forms;
using System.Threading.Tasks;

using CheckedChangedEventArgs = Sharelink.Infrastructure.Views.Controls.CheckedChangedEventArgs;

namespace Sharelink.Infrastructure.Views
{
    /// <summary>
    /// Intended purpose of this view is to block screen and prevent
    /// additional user login interactions while currently logging
    /// in somewhere else (in this case in the 'add room/device' page.
    /// This page is implemented because of the inability to guarantee
    /// the order of message handling on any of the platforms resulting
    /// in the page being 'background' while attempting to process changes.
    /// </summary>
    class AuthenticateBlankPage : AuthenticateView
    {
        /// <summary>
        /// Blank white step shown while a login runs on the add-device page, so no input happens
        /// here until it ends.
        /// </summary>
        public AuthenticateBlankPage(AuthenticateWizardPage p) : base(p) { }

        #region static values - performance optimizations

        #endregion
        #region abstract implementation
        protected override int Index => 3;
        public override string RememberMeText => string.Empty;
        public override string PlaceholderText => string.Empty;

        /// <summary>
        /// An empty white grid; having no children means it offers nothing to tap.
        /// </summary>
        protected override View View => _view ?? (_view = new Grid()
        {
            Padding = 0,
            ColumnSpacing = 0,
            RowSpacing = 0,
            BackgroundColor = Color.White,
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand
        });

        #endregion

        #region event handlers
        protected override void OnRememberCheckboxChanged(object sender, CheckedChangedEventArgs e) { }

        /// <summary>
        /// Submit and checkbox handlers are empty so that nothing on this page can start a login.
        /// </summary>
        protected override void OnSubmitButtonClicked(object sender, EventArgs e) { }

        internal override async Task OnDisappearing() => await Task.Delay(1);

        internal override async Task OnAppearing() => await Task.Delay(1);
        #endregion
    }
}
