/*
 * Decides whether the device can reach the internet in three steps, each stricter than the last.
 * First, the system connectivity service must report an active mobile or Wi-Fi network. Then a
 * single ping to a public DNS host is tried. If the ping fails, an HTTP probe must get an empty
 * 204 reply. The constructor caches a ConnectivityManager, and every check goes through the active
 * network type. The ping and HTTP checks block, so the async wrapper runs the whole chain on a
 * thread-pool task.
 */
using System;
using System.Threading.Tasks;

using Android.Content;
using Android.Net;

using Java.IO;
using Java.Net;

namespace Sharelink.Plugin.Media
{
    public class ConnectivityHelper
    {
        /// <summary>
        /// Used only as the HTTP probe's connect timeout, in milliseconds.
        /// </summary>
        public const int HttpTimeoutMs = 4000;

        public ConnectivityHelper(Context context)
        {
            appContext = context;

            if(manager == null) //only do this once
            {
                manager = (ConnectivityManager)appContext.ApplicationContext.GetSystemService(global::Android.Content.Context.ConnectivityService);
            }
        }

        private Context appContext;
        private ConnectivityManager manager;

        public bool HasActiveNetworkConnection()
        {
            NetworkInfo networkINfo = null;

            var nwType = GetActiveNetworkType(out networkINfo);

            // Other covers every network type besides mobile and Wi-Fi, such as Ethernet or
            // Bluetooth, and is treated as no usable connection.
            if (nwType == ActiveNetworkType.None || nwType == ActiveNetworkType.Other)
            {
                return false;
            }

            // networkINfo is non-null here, because None is returned only when ActiveNetworkInfo
            // was null.
            return networkINfo.IsConnectedOrConnecting;
        }

        public ActiveNetworkType GetActiveNetworkType(out NetworkInfo networkInfo)
        {
            var activeNetworkType = ActiveNetworkType.None;

            networkInfo = manager.ActiveNetworkInfo;
            // A null ActiveNetworkInfo means there is no default network; it is reported as None,
            // with networkInfo left null for the caller.
            if (networkInfo == null)
            {
                activeNetworkType = ActiveNetworkType.None;
            }
            else
            {
                switch (networkInfo.Type)
                {
                    case ConnectivityType.Mobile:
                        activeNetworkType = ActiveNetworkType.Mobile;
                        break;
                    case ConnectivityType.Wifi:
                        activeNetworkType = ActiveNetworkType.WiFi;
                        break;
                    default:
                        activeNetworkType = ActiveNetworkType.Other;
                        break;
                }
            }

            return activeNetworkType;
        }

        public bool CanReceivePingFromGoogleDNS()
        {
            bool gotResult = false;

            Java.Lang.Process pingProcess = null;

            String pingCommand = "/system/bin/ping -c 1 8.8.8.8";

            Java.Lang.Runtime androidRuntime = Java.Lang.Runtime.GetRuntime();
            try
            {
                pingProcess = androidRuntime.Exec(pingCommand);
                // WaitFor blocks until the ping process exits. Exit code 0 means a reply came
                // back; any other code, or any exception below, counts as unreachable.
                gotResult = (pingProcess.WaitFor() == 0);
            }
            catch (IOException e)
            {
                gotResult = false;
            }
            catch (Java.Lang.InterruptedException ie)
            {
                gotResult = false;
            }
            catch (Java.Lang.Exception je)
            {
                gotResult = false;
            }
            catch (Exception e)
            {
                gotResult = false;
            }
            finally
            {
                // Both Java peers are disposed whether or not Exec succeeded; pingProcess stays
                // null if Exec threw.
                pingProcess?.Dispose();
                androidRuntime?.Dispose();
            }
            return gotResult;
        }

        public bool IsGoogleClients3Reachable()
        {
            var gotResult = false;

            HttpURLConnection urlConnection = null;

            try
            {
                urlConnection = (HttpURLConnection)(new URL("http://clients3.google.com/generate_204")).OpenConnection();
                urlConnection.SetRequestProperty("User-Agent", "Android");
                urlConnection.SetRequestProperty("Connection", "close");
                urlConnection.ConnectTimeout = HttpTimeoutMs;
                urlConnection.Connect();
                // Success needs both the 204 status and a zero content length. A page served in
                // place of the empty reply, such as a sign-in portal, fails the check.
                gotResult = (urlConnection.ResponseCode == HttpStatus.NoContent &&
                             urlConnection.ContentLength == 0);
            }
            catch (IOException e)
            {
                gotResult = false;
            }
            catch (Java.Lang.Exception je)
            {
                gotResult = false;
            }
            catch (Exception e)
            {
                gotResult = false;
            }
            finally
            {
                urlConnection?.Dispose();
            }

            return gotResult;
        }

        public async Task<bool> IsGoogleNetworkReachableAsync()
        {
            // Runs the blocking checks off the calling thread, since Android rejects network I/O
            // on the main thread.
            return await Task.Run(IsGoogleNetworkReachable);
        }

        public bool IsGoogleNetworkReachable()
        {
            if (!HasActiveNetworkConnection())
            {
                return false;
            }

            // The HTTP probe runs only when the ping fails; either one succeeding is enough once a
            // connection is active.
            if (CanReceivePingFromGoogleDNS())
            {
                return true;
            }

            return IsGoogleClients3Reachable();
        }
    }
}
