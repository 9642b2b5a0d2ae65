using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Provider;
using Lanterex.Platform.Messaging;
using Plugin.CurrentActivity;
using Sharelink.Plugin.Abstractions.Media;

namespace Sharelink.Plugin.Media
{
    /// <summary>
    /// Android implementation of IMedia. The camera and the gallery are other apps' activities,
    /// started for a result from the current activity; the result comes back as MainActivity
    /// hands it on (Tuple of data, result code and request code) and ends the request whose
    /// request code it carries.
    /// </summary>
    public class MediaImplementation : IMedia
    {
        /// <summary>
        /// Each request gets the next request code after ActivityPermissionResult's, so a media
        /// result never answers another request.
        /// </summary>
        int requestId = ActivityPermissionResult.REQUEST_SAF;

        public bool IsCameraAvailable => Application.Context.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureCameraAny);

        public bool IsTakePhotoSupported => new Intent(MediaStore.ActionImageCapture).ResolveActivity(Application.Context.PackageManager) != null;

        public bool IsPickPhotoSupported => new Intent(Intent.ActionPick).SetType("image/*").ResolveActivity(Application.Context.PackageManager) != null;

        /// <summary>
        /// The camera writes the photo to the file the options name, in the pictures folder of the
        /// shared storage (SaveToAlbum) or of the app's own.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var pictures = options.SaveToAlbum
                ? Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures)
                : Application.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
            var folder = new Java.IO.File(pictures, options.Directory ?? string.Empty);
            folder.Mkdirs();
            var file = new Java.IO.File(folder, options.Name);
            var intent = new Intent(MediaStore.ActionImageCapture).PutExtra(MediaStore.ExtraOutput, Android.Net.Uri.FromFile(file));
            return StartForResultAsync(intent, file.Path);
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options, bool useCloud)
        {
            return StartForResultAsync(new Intent(Intent.ActionPick).SetType("image/*"), null);
        }

        public Task<MediaFile> PickVideoAsync(PickMediaOptions options)
        {
            return StartForResultAsync(new Intent(Intent.ActionPick).SetType("video/*"), null);
        }

        /// <summary>
        /// A cancelled request gives null; an accepted one the output file (the camera's) or the
        /// file the picked data names; one accepted without a file is an error, which gives null.
        /// </summary>
        async Task<MediaFile> StartForResultAsync(Intent intent, string output)
        {
            int id = Interlocked.Increment(ref requestId);
            var picked = new TaskCompletionSource<MediaPickedEventArgs>();
            var recipient = new object();
            CrossMessaging.Current.Register<Tuple<Intent, Result, int>>(recipient, x =>
            {
                if (x.Item3 != id)
                {
                    return;
                }
                CrossMessaging.Current.Unregister(recipient);
                var path = output ?? x.Item1?.Data?.Path;
                if (x.Item2 != Result.Ok)
                {
                    picked.SetResult(new MediaPickedEventArgs(id, true));
                }
                else if (path == null || !File.Exists(path))
                {
                    picked.SetResult(new MediaPickedEventArgs(id, new FileNotFoundException("No media file came back.", path)));
                }
                else
                {
                    picked.SetResult(new MediaPickedEventArgs(id, false, new MediaFile(path)));
                }
            });
            CrossCurrentActivity.Current.Activity.StartActivityForResult(intent, id);
            return await (await picked.Task).ToTask();
        }
    }
}
