/*
 * Tests the Android permission and media-pick paths by putting a recording Instrumentation in
 * place of the system. When the plugins ask the activity to request permissions or start a picker
 * or the camera, TestPhone only stores what was asked. Each test then plays the user's answer back
 * through CallActivityOnRequestPermissionsResult or CallActivityOnActivityResult with the stored
 * request code, and checks what the plugin's pending task resolved to. All tests share the one
 * static TestPhone, so each reads its fields right after the request that set them.
 */
using System;
using System.IO;
using Android.App;
using Android.Content;
using Lanterex.Platform.Abstractions;
using Sharelink.Droid;
using Sharelink.Plugin;
using Sharelink.Plugin.Media;
using Xunit;
using AndroidPermission = Android.Content.PM.Permission;

namespace Sharelink.Tests
{
    /// <summary>
    /// The permissions and the media requests of the share tab through the Android
    /// implementations: the request goes to the activity, the user's answer comes back as
    /// MainActivity hands it on.
    /// </summary>
    [Collection("Forms host")]
    public class MediaJobsTests
    {
        /// <summary>
        /// The system's side: keeps what the activity asks, for the test to answer as the user.
        /// </summary>
        class TestPhone : Instrumentation
        {
            /// <summary>
            /// The last values asked for. Each new request overwrites them, and RequestCode is
            /// shared by activity starts and permission requests.
            /// </summary>
            public Intent Intent;
            public string[] Permissions;
            public int RequestCode;

            /// <summary>
            /// Stores the intent and code without starting anything, so no picker or camera opens
            /// and the plugin's task stays pending until the test answers.
            /// </summary>
            public override void ExecStartActivityForResult(Activity who, Intent intent, int requestCode)
            {
                Intent = intent;
                RequestCode = requestCode;
            }

            public override void ExecRequestPermissions(Activity who, string[] permissions, int requestCode)
            {
                Permissions = permissions;
                RequestCode = requestCode;
            }
        }

        static readonly TestPhone Phone;

        /// <summary>
        /// Made before any test asks: the first Instrumentation made is the one the activity asks.
        /// </summary>
        static MediaJobsTests()
        {
            Phone = new TestPhone();
        }

        /// <summary>
        /// Starts the host and makes a new MainActivity the current activity, so the plugins'
        /// requests in each test go through a fresh activity.
        /// </summary>
        static MainActivity StartActivity()
        {
            TestPlatformServices.StartAndroidHost();
            var activity = new MainActivity();
            global::Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
            return activity;
        }

        [Fact]
        public void A_permission_request_asks_the_user_through_the_activity_and_the_answer_is_the_activitys_permission_state()
        {
            var activity = StartActivity();
            Assert.Equal(PermissionStatus.Denied, CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera).Result);

            // Not awaited: the task stays pending until the answer is handed back below.
            var request = CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Microphone);
            Assert.Equal(new[] { "android.permission.CAMERA", "android.permission.RECORD_AUDIO" }, Phone.Permissions);
            // Answers with the stored code, granting the camera and denying the microphone in the
            // same order as the permissions asked.
            Phone.CallActivityOnRequestPermissionsResult(activity, Phone.RequestCode, Phone.Permissions, new[] { AndroidPermission.Granted, AndroidPermission.Denied });

            Assert.Equal(PermissionStatus.Granted, request.Result[Permission.Camera]);
            Assert.Equal(PermissionStatus.Denied, request.Result[Permission.Microphone]);
            // The grant outlasts the request: a fresh check now reads Granted.
            Assert.Equal(PermissionStatus.Granted, CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera).Result);
        }

        [Fact]
        public void A_picked_photo_comes_back_as_its_media_file_and_a_cancelled_pick_as_null()
        {
            var activity = StartActivity();
            // A real temporary file whose path is expected back from the picked Uri.
            var photo = Path.GetTempFileName();
            try
            {
                var pick = CrossMedia.PickPhotoAsync();
                Assert.Equal(Intent.ActionPick, Phone.Intent.Action);
                Assert.Equal("image/*", Phone.Intent.Type);
                // The screen-capture consent's result is not the pick's.
                Phone.CallActivityOnActivityResult(activity, ActivityPermissionResult.REQUEST_WEBRTC, Result.Ok, new Intent());
                // The pick is still pending because the answer carried an unrelated request code.
                Assert.False(pick.IsCompleted);
                Phone.CallActivityOnActivityResult(activity, Phone.RequestCode, Result.Ok, new Intent().SetData(Android.Net.Uri.FromFile(new Java.IO.File(photo))));
                Assert.Equal(photo, pick.Result.Path);

                var cancelled = CrossMedia.PickVideoAsync();
                Assert.Equal("video/*", Phone.Intent.Type);
                // A cancelled pick with no data resolves to null rather than failing.
                Phone.CallActivityOnActivityResult(activity, Phone.RequestCode, Result.Canceled, null);
                Assert.Null(cancelled.Result);
            }
            finally
            {
                File.Delete(photo);
            }
        }

        [Fact]
        public void A_photo_taken_is_the_file_the_camera_wrote_to_the_output_it_was_given()
        {
            var activity = StartActivity();
            var take = CrossMedia.TakePhotoAsync();
            // The camera intent carries the file Uri to write to; the test writes there in the
            // camera's place.
            var output = ((Android.Net.Uri)Phone.Intent.GetParcelableExtra(Android.Provider.MediaStore.ExtraOutput)).Path;
            try
            {
                // Two bytes, so the Size check below proves the file's real length is read.
                File.WriteAllBytes(output, new byte[] { 0xFF, 0xD8 });
                Phone.CallActivityOnActivityResult(activity, Phone.RequestCode, Result.Ok, null);
                Assert.Equal(output, take.Result.Path);
                Assert.Equal(2, take.Result.Size);
            }
            finally
            {
                File.Delete(output);
            }
        }
    }
}
