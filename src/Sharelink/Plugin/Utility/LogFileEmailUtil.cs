/*
 * Packages the log folder for sharing. It gets a zip from ZipFolderUtil and passes the zip's bytes
 * through e on the resolved i_a01. The result is written beside the zip as a .dat file. The system
 * share chooser is then opened with that file attached through a FileProvider URI. The zip is
 * deleted afterwards, while the .dat file stays in place.
 */
using System;
using System.IO;

using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using Android.Runtime;
using Android.Widget;

using Java.IO;
using Java.Util.Zip;

using Lanterex.IOC;
using Lanterex.Platform;
using Lanterex.Platform.Utility;
using Lanterex.Platform.Abstractions;

using Sharelink.Data.Abstractions.Enums;
using static Sharelink.Data.Abstractions.Models;
using Sharelink.Data.Abstractions.Utility;

namespace Sharelink.Plugin.Utility
{
    internal class LogFileEmailUtil
    {
        private const string to = "log_support@vendor.example";
        private string _subject;
        private const string messageBody = "Log Files from ShareLink Pro software";
        private const string authority = "com.lanterex.sharelinkpro1k.fileprovider";
        private i_a01 _encryptor;

        internal LogFileEmailUtil()
        {
        }

        internal void SendLogZipArchive()
        {
            ZipFolderUtil zipFolder = new ZipFolderUtil();
            Java.IO.File zip = zipFolder.CreateLogZipArchive();
            // With no zip, the method ends before any file or intent is created.
            if (null == zip)
            {
                return;
            }

            byte[] zipFile = System.IO.File.ReadAllBytes(zip.Path);

            if (null == _encryptor)
            {
                // Resolved on first use and kept for later calls on this instance.
                _encryptor = Resolver.Resolve<i_a01>();
            }
            byte[] encryptedFile = _encryptor.e(zipFile);

            // Example: a zip at files/logs/abc.zip gives the subject abc.dat and the output path
            // files/logs/abc.dat.
            _subject = Path.GetFileNameWithoutExtension(zip.Path) + ".dat";
            string publicLogDirFullPath = Path.Combine(Path.GetDirectoryName(zip.Path), _subject);
            Java.IO.File publicLogDir = new Java.IO.File(publicLogDirFullPath);
            FileOutputStream lPublicLogMailFileOut = new FileOutputStream(publicLogDir);
            lPublicLogMailFileOut.Write(encryptedFile);
            lPublicLogMailFileOut.Close();

            Intent emailIntent = new Intent(Android.Content.Intent.ActionSend);
            // An empty recipient list leaves the address for the user to fill in within the chosen
            // app.
            emailIntent.PutExtra(Android.Content.Intent.ExtraEmail, new string[0]);
            emailIntent.PutExtra(Android.Content.Intent.ExtraSubject, _subject.ToString());
            emailIntent.PutExtra(Android.Content.Intent.ExtraText, messageBody.ToString());
            // The FileProvider URI lets the receiving app read a file from private storage; the
            // authority must match a provider declared in the manifest.
            Android.Net.Uri attachURI = FileProvider.GetUriForFile(Application.Context, authority, publicLogDir);
            emailIntent.PutExtra(Android.Content.Intent.ExtraStream, attachURI);

            emailIntent.SetType("application/octet-stream");

            Intent intent = Intent.CreateChooser(emailIntent, "Share log file '" + _subject + "':");
            // NewTask is needed because the chooser is started from the application context rather
            // than from an activity.
            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);

            zip.Delete();
            zip.Dispose();
        }
    }
}
