/*
 * Base for the tab views. It gives each tab a transparent layout that fills its space, waits for a
 * MediaOptionPageViewModel binding context and then calls the derived InitializeView once. It also
 * offers derived tabs permission helpers built on CrossPermissions, plus a camera check that
 * alerts the user when photos cannot be taken. The share-related handlers are empty virtual
 * methods that a tab can override.
 */
using Sharelink.Data.Abstractions.Enums;
using Sharelink.Infrastructure.Toolkit.Services;
using Sharelink.Infrastructure.ViewModels;
using Sharelink.Plugin;
using Sharelink.Plugin.Media;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanterex.Platform;
using Lanterex.Platform.Abstractions;
using System.Linq;

using Xamarin.Forms;

namespace Sharelink.Infrastructure.Views
{
    internal abstract class TabOptionViewBase : ContentView
    {
        protected MediaOptionPageViewModel ParentVm { get; set; }

        protected PopupBusyIndicatorPage BusyPage;

        public abstract void InitializeView();

        /// <summary>
        /// Handlers of the share buttons and of the screen share status; the share tab overrides
        /// them, the other tabs have no share buttons.
        /// </summary>
        protected virtual void OnShareScreenClick(object sender, EventArgs e) { }
        protected virtual void OnShareImageOrVideoClick(object sender, EventArgs e) { }
        protected virtual void OnShareCameraClick(object sender, EventArgs e) { }
        protected virtual void OnShareWebsiteClick(object sender, EventArgs e) { }
        protected virtual void OnSharingStatusChanged(object sender, SharingStatus e) { }

        public TabOptionViewBase()
        {
            this.BackgroundColor = Color.Transparent;
            this.HorizontalOptions = LayoutOptions.FillAndExpand;
            this.VerticalOptions = LayoutOptions.FillAndExpand;
            // Only the first binding context that is a MediaOptionPageViewModel initializes the
            // view. Once ParentVm is set, later changes are ignored. A context of another type
            // leaves ParentVm null, so a later context can still trigger initialization.
            this.BindingContextChanged += (s, e) =>
            {
                if (ParentVm == null)
                {
                    ParentVm = this.BindingContext as MediaOptionPageViewModel;
                    if (ParentVm != null)
                    {
                        InitializeView();
                    }
                }
            };
        }

        /// <summary>
        /// Requests the permission only when it is not already granted and returns the status from
        /// that request. A call with a single argument binds to this overload rather than the
        /// params one, so it yields a status, not a bool.
        /// </summary>
        protected async Task<PermissionStatus> CheckPermissions(Permission p)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(p);
            if (status != PermissionStatus.Granted)
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(p);
                return await Task.FromResult(results[p]);
            }
            return await Task.FromResult(status);
        }

        protected async Task<Permission[]> GetMissingPermissions(params Permission[] permissions)
        {
            // The dictionary is keyed by permission, so passing the same permission twice makes
            // Add throw.
            var deniedPermissions = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions)
            {
                var status = await CrossPermissions.Current.CheckPermissionStatusAsync(p);
                if (status != PermissionStatus.Granted)
                {
                    deniedPermissions.Add(p, status);
                }
            }
            if (deniedPermissions.Count == 0)
            {
                return await Task.FromResult(new Permission[0]);
            }

            // Only permissions not yet granted are requested, and those still not granted
            // afterwards are returned. For example, with camera granted and storage denied, only
            // storage is requested; if the user then allows it, the result is empty.
            var results = (await CrossPermissions.Current.RequestPermissionsAsync(deniedPermissions.Keys.ToArray())).Where(r => r.Value != PermissionStatus.Granted);
            List<Permission> missingPermissions = new List<Permission>();
            foreach (var result in results)
            {
                missingPermissions.Add(result.Key);
            }
            return await Task.FromResult(missingPermissions.ToArray());
        }

        protected async Task<bool> CheckPermissions(params Permission[] permissions)
        {
            // Returns true when no permission is missing; an empty argument list gives true
            // without any request.
            var permissionMissing = await GetMissingPermissions(permissions);
            return await Task.FromResult(permissionMissing.Length == 0);
        }

        protected async Task<bool> IsCameraAvailableAsync()
        {
            // Both checks must pass; otherwise the user sees an alert, and false is returned once
            // it is dismissed.
            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await Application.Current.MainPage.DisplayAlert("No Camera", "Camera is not available.", "OK");
                return false;
            }
            return true;
        }
    }
}
