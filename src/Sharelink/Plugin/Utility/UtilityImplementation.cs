/*
 * Android implementation of the app utility interface. It hands out lazily created logger, network
 * and text-measuring helpers shared by the whole process, and forwards version and device name to
 * cross-platform plugins. It moves work and discovery-list updates onto the UI thread through
 * Xamarin.Forms Device, shows alerts, reads bundled assets, and builds discovery models and view
 * models.
 */
using System;
using Android.App;
using Android.Content.Res;
using System.IO;
using System.Threading;
using Sharelink.Data.Abstractions.Utility;
using Sharelink.Plugin.Abstractions;
using Sharelink.Plugin.Abstractions.Utility;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using static Android.Views.View;
using System.Collections.Generic;
using System.Reflection;
using Sharelink.Infrastructure.ViewModels;
using System.Diagnostics;
using Lanterex.Platform.Abstractions.Utility;
using Lanterex.Platform.Utility;
using Sharelink.Infrastructure.Model;
using Sharelink.Data.Abstractions.ViewModels;
using Sharelink.Data.Abstractions.EventArgs;
using Sharelink.Data.Abstractions.Services;
using Sharelink.Data.Abstractions.Model;
using Plugin.DeviceInfo;
using Plugin.CurrentActivity;

namespace Sharelink.Plugin.Utility
{
    public class UtilityImplementation : IAppUtility
    {
        /// <summary>
        /// All three helpers are static, so every instance shares them; PublicationOnly may build
        /// extras during a race but publishes only one.
        /// </summary>
        static readonly Lazy<ILogger> DebugOutputLogger =
            new Lazy<ILogger> ( () => new DroidDebugOutputLoggerBase () , LazyThreadSafetyMode.PublicationOnly );

        static readonly Lazy<INetwork> NetworkHelper = new Lazy<INetwork> ( () => new Network () , LazyThreadSafetyMode.PublicationOnly );

        static readonly Lazy<ITextUtility> TextUtilityObj =
            new Lazy<ITextUtility> ( () => new TextUtilityImpl () , LazyThreadSafetyMode.PublicationOnly );

        /// <summary>
        /// Measures text with a real Android view; one instance is shared through TextUtilityObj,
        /// so its typeface cache serves every caller.
        /// </summary>
        public class TextUtilityImpl : ITextUtility
        {
            private Typeface textTypeface;
            private string textTypefaceName;

            public Tuple<double , double> GetTextSize (
            string text ,
            double maxWidth ,
            double fontSize = 0 ,
            string fontName = null )
            {
                TextView t_txtView = new TextView ( Android.App.Application.Context );
                t_txtView.Typeface = this.GetTypeface ( fontName );
                t_txtView.SetText ( text , TextView.BufferType.Normal );
                t_txtView.SetTextSize ( Android.Util.ComplexUnitType.Px , (float)fontSize );
                // Zero measure specs are unspecified, so the view reports its natural size with no
                // width limit.
                t_txtView.Measure ( 0 , 0 );

                // The width is padded by 30 percent, so a measured 200 px comes back as 260; the
                // height is returned unchanged.
                return new Tuple<double , double> (
                ( t_txtView.MeasuredWidth * 1.3 ) ,
                t_txtView.MeasuredHeight );
            }

            private Typeface GetTypeface (
            string fontName )
            {
                // A null name gives the platform default and leaves the cache untouched.
                if (fontName == null)
                    return Typeface.Default;

                // The last non-null font name is cached. A call with a different name creates and
                // caches that typeface instead.
                if ( textTypeface == null || textTypefaceName != fontName )
                {
                    textTypeface = Typeface.Create ( fontName , TypefaceStyle.Normal );
                    textTypefaceName = fontName;
                }

                return textTypeface;
            }
        } // END INNER CLASS: TextUtilityImpl

        /// <summary>
        /// Creates the timer instance.
        /// </summary>
        /// <returns>The timer instance.</returns>
        public IAdvancedTimer CreateTimerInstance ()
        {
            // Each call returns a new timer; nothing is cached.
            return new AdvancedTimerImplementation ();
        }

        /// <summary>
        /// Gets the version number.
        /// </summary>
        /// <value>The version number.</value>
        public IAppVersionReader Version
        {
            get
            {
                // Forwards to the Version of a separate, platform-level CrossUtility singleton.
                return Lanterex.Platform.Utility.CrossUtility.Current.Version;
            }
        }

        /// <summary>
        /// Gets the debug logger.
        /// </summary>
        /// <value>DebugLogger Interface.</value>
        public ILogger DebugLogger
        {
            get
            {
                return DebugOutputLogger.Value;
            }
        }

        /// <summary>
        /// Gets the mobile device Network.
        /// </summary>
        /// <value>The network.</value>
        public INetwork Network
        {
            get
            {
                return NetworkHelper.Value;
            }
        }

        /// <summary>
        ///	Obsolete.              
        /// </summary>
        /// <value>The target platform.</value>
        [Obsolete ( "Please use Lanterex.Platform.CrossDeviceInfo to determine which platform is executing." , false )]
        public RealTargetPlatform TargetPlatform
        {
            get
            {
                return RealTargetPlatform.Android;
            }
        }

        /// <summary>
        /// Gets the name of the device.
        /// </summary>
        /// <value>The name of the device.</value>
        public string DeviceName
        {
            get
            {
                return CrossDeviceInfo.Current.DeviceName;
            }
        }

        /// <summary>
        /// Gets the client device ip adrress.
        /// </summary>
        /// <returns>The client device ip adrress.</returns>
        public string GetClientDeviceIPAdrress ()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gets the text toolkit.
        /// </summary>
        /// <value>The text toolkit.</value>
        public ITextUtility TextToolkit
        {
            get
            {
                return TextUtilityObj.Value;
            }
        }

        public IDiscoveredDeviceViewModel AddDeviceOnUIThread (
        IDiscoveryViewModel discoveryViewModelBase ,
        IDiscoveredEventArgs e )
        {
            // The view model is built on the calling thread and returned at once. Adding it under
            // "Discovered" is queued to the main thread, so the caller may hold it before it
            // appears in the list.
            IDiscoveredDeviceViewModel newDevice = CreateDiscoveredDeviceViewModel ( e.Model );
            Device.BeginInvokeOnMainThread ( () => discoveryViewModelBase.Add ( "Discovered" , newDevice ) );

            return newDevice;
        }

        public void ExecuteOnCallingThread ( Action action )
        {
            // Runs synchronously on whatever thread called it.
            action.Invoke ();
        }

        public void ExecuteOnUIThread ( Action action )
        {
            if (action == null)
                return;

            // Posts the action and returns immediately; it runs later on the main thread, so its
            // effects are not visible when this returns.
            Device.BeginInvokeOnMainThread ( () => action.Invoke () );
        }

        public string SelectFile ()
        {
            throw new NotImplementedException ();
        }

        public nint SelectWindows ()
        {
            throw new NotImplementedException ();
        }

        public void ShowMessageBox (
        string title ,
        string message ,
        string okButtonText = "" ,
        string cancelButtonText = "" )
        {
            // A null or empty OK label falls back to "Ok".
            if ( string.IsNullOrEmpty ( okButtonText ) )
                okButtonText = "Ok";

            // DisplayAlert's task is not awaited, so this returns while the alert is still
            // showing; Application.Current.MainPage must already be set.
            Xamarin.Forms.Application.Current.MainPage.DisplayAlert ( title , message , okButtonText );
        }

        /// <summary>
        /// An explicit interface implementation, reachable only through an IAppUtility reference;
        /// the path is opened relative to the app's assets.
        /// </summary>
        string IAppUtility.GetFileContents (
        string textFilePath )
        {
            var text = string.Empty;
            // Read outside the try, so a missing current activity raises to the caller instead of
            // yielding an empty string.
            var raw = CrossCurrentActivity.Current.Activity.Assets;
            // Any failure, such as a missing asset, is swallowed and the empty string is returned,
            // so callers can't tell a missing file from an empty one.
            try
            {
                using ( StreamReader sr = new StreamReader (
                raw.Open ( textFilePath ) ) )
                {
                    text = sr.ReadToEnd ();
                }
            }
            catch ( Exception )
            {
            }

            return text;
        }

        public IDiscoveredDevice CreateDiscoveredDevice (
        IDictionary<string , string> values )
        {
            IDiscoveredDevice device = new DiscoveredDevice ();
            // With null values the device keeps its defaults; otherwise Inflate gets the values
            // and a delegate giving the public properties of the device's runtime type.
            if ( values != null)
                device.Inflate ( values , () => device.GetType ().GetProperties () );

            return device;
        }

        public IDiscoveredDeviceViewModel CreateDiscoveredDeviceViewModel (
        IDiscoveredDevice model )
        {
            return new DiscoveredDeviceViewModel ( model );
        }

        public IDiscoveryViewModel CreateDiscoveryViewModel (
        IDiscoveryService discoveryService )
        {
            return new DiscoveryViewModel ( discoveryService );
        }
    }
}
