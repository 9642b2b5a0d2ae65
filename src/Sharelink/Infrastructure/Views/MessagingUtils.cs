/*
 * Shows a simple alert with a single OK button on the application's current main page.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
namespace Sharelink.Infrastructure.Views
{
    public static class MessagingUtils
    {


        public static void SendAlert(String title, String message)
        {
            Application.Current.MainPage.DisplayAlert(title, message, "OK");

        }
    }
}
