using System;
using System.Threading.Tasks;
using Lanterex.Platform.Abstractions;
using Sharelink.Plugin.Abstractions.Utility;
using Xamarin.Forms;

namespace Lanterex.Platform.Utility
{
    /// <summary>
    /// The platform layer's own utility: the app resource the head provides, the app version and
    /// a message box that reports which button was pressed. Sharelink.Plugin.Utility.CrossUtility
    /// holds the app's fuller utility.
    /// </summary>
    public class CrossUtility
    {
        private static readonly Lazy<CrossUtility> current = new Lazy<CrossUtility>(() => new CrossUtility());

        private readonly Lazy<IAppVersionReader> version = new Lazy<IAppVersionReader>(() => new AppVersionReader());

        private CrossUtility()
        {
        }

        public static CrossUtility Current => current.Value;

        /// <summary>
        /// Set by the platform head at start-up, before anything asks for the resource.
        /// </summary>
        public Func<AppResource> AppResourceFunc { get; set; }

        public IAppVersionReader Version => version.Value;

        /// <summary>
        /// Shows the alert on the main thread over the current main page. With an empty cancel text
        /// it has one button and always gives Ok; an empty OK text becomes "Ok".
        /// </summary>
        public Task<MessageResult> ShowMessageBox(string title, string message, string okButtonText = "", string cancelButtonText = "")
        {
            if (string.IsNullOrEmpty(okButtonText))
            {
                okButtonText = "Ok";
            }

            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var page = Application.Current.MainPage;
                if (string.IsNullOrEmpty(cancelButtonText))
                {
                    await page.DisplayAlert(title, message, okButtonText);
                    return MessageResult.Ok;
                }
                return await page.DisplayAlert(title, message, okButtonText, cancelButtonText) ? MessageResult.Ok : MessageResult.Cancel;
            });
        }
    }
}
