// Stand-in for Rg.Plugins.Popup: PopupPage, a Xamarin.Forms ContentPage shown above the current
// page by PopupNavigation, with its animation, its closing on a background tap (SendBackgroundClick,
// called by a host) and its animation hooks.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), null);

        /// <summary>Whether a tap outside the content closes the page (default true).</summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
            set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        }

        /// <summary>Run by PopupNavigation when the page is pushed or removed with animate; none by default.</summary>
        public IPopupAnimation Animation
        {
            get { return (IPopupAnimation)GetValue(AnimationProperty); }
            set { SetValue(AnimationProperty, value); }
        }

        /// <summary>Called after the page has appeared and its animation has run.</summary>
        protected virtual void OnAppearingAnimationEnd()
        {
        }

        /// <summary>Called before the page's disappearing animation runs and the page is removed.</summary>
        protected virtual void OnDisappearingAnimationBegin()
        {
        }

        /// <summary>
        /// A tap outside the content: returning true closes the page. By default the page closes
        /// when CloseWhenBackgroundIsClicked is set.
        /// </summary>
        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        /// <summary>
        /// Back while the popup is shown: returning true keeps it, false lets it close. The page's
        /// parent is the Application, so Page's own handling (popping a modal page) must not run.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        /// <summary>A tap beside the content (the platform's part): the page closes when OnBackgroundClicked says so.</summary>
        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked())
            {
                Services.PopupNavigation.Instance.RemovePageAsync(this);
            }
        }

        internal void SendAppearingAnimationEnd()
        {
            OnAppearingAnimationEnd();
        }

        internal void SendDisappearingAnimationBegin()
        {
            OnDisappearingAnimationBegin();
        }
    }
}
