/*
 * Holds the text for a toast popup. The constructor stores the title and subtitle in the base
 * class properties and keeps the third line in SubSubtitle. Image always returns the same
 * success-connection icon file name.
 */
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin.Abstractions;
using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    public class PopupToastViewModel : ViewModelBase
    {
        public PopupToastViewModel(string title, string subTitle, string subSubTitle)
        {
            Title = title;
            SubTitle = subTitle;
            SubSubtitle = subSubTitle;
        }

        /// <summary>
        /// Only the constructor sets this, so the third line stays fixed for the life of the view
        /// model.
        /// </summary>
        public string SubSubtitle { get; private set; }

        public string Image
        {
            get
            {
                return "icn_successful_connection.png";
            }
        }
    }
}
