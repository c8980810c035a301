/*
 * Runs the start-up activity that decides, after the location permission request, whether the app
 * carries on or closes. Runtime permission results are always passed to Plugin.Permissions, and
 * only results for the location request code also go to EasyPermissions. EasyPermissions then
 * calls back into this class, which either starts initialization or closes the app through the
 * view model. The layout is set once the view model is attached, and a NotificationCloseAppMessage
 * in the default context finishes every activity of the task.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;
using Android.Views;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.ViewModels;
using JalvaNex.Libraries.Droid.Support.V7.Views.SimpleMenu;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification.Messages;
using Android.Support.V4.App;
using Pub.Devrel.Easypermissions;
using Plugin.Permissions;
using Xamarin.Essentials;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [Activity(Theme = "@style/AppThemeDarkActionBar")]
    public class InitializationView : AppCompatSimpleMenuActivityBase<InitializationViewModel>, EasyPermissions.IPermissionCallbacks
    {
        /// <summary>
        /// The request code LocationPermissionService asks for the location permissions with.
        /// </summary>
        private const int LocationPermissionRequestCode = 2;

        public override bool SubscribeBusyNotifications => false;

        /// <summary>
        /// Finds the layout by name on the generated Resource.Layout class through reflection;
        /// Type.GetField returns null when no field has that name.
        /// </summary>
        protected override System.Reflection.FieldInfo GetPageViewFieldInfo(string pageName)
        {
            return typeof(Resource.Layout).GetField(pageName);
        }

        protected override int GetResourceIdFromImageId(string imageId)
        {
            throw new NotImplementedException();
        }

        protected override void OnCreate(Bundle bundle)
        {
            // Android accepts window features only before content is added, so NoTitle is
            // requested ahead of base.OnCreate and before the layout is set in OnViewModelSet.
            base.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);

            // Gives Xamarin.Essentials this activity and its saved state, which its Android APIs
            // need before use.
            Xamarin.Essentials.Platform.Init(this, bundle);
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            SetContentView(Resource.Layout.InitializationView);
        }

        #region Managing messages on the view
        protected override void SubscribeMessageEvents()
        {
            SubscribeEvent<NotificationCloseAppMessage>(OnCloseAppAsync, Constants.Presentation.ContextType.Default);

            base.SubscribeMessageEvents();
        }

        private Task OnCloseAppAsync(NotificationCloseAppMessage msg)
        {
            // FinishAffinity finishes this activity and every activity below it in the same task,
            // so the app's screens close together.
            FinishAffinity();

            return Task.FromResult(true);
        }
        #endregion

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            // Only the location request is EasyPermissions'; its callbacks would also run for
            // Plugin.Permissions' own requests.
            if (requestCode == LocationPermissionRequestCode)
                EasyPermissions.OnRequestPermissionsResult(requestCode, permissions, Array.ConvertAll(grantResults, g => (int)g), this);
        }

        public void OnPermissionsDenied(int p0, IList<string> p1)
        {
            // The location request was refused, so the app is closed rather than initialized.
            TypedViewModel.CloseAppAsync();
        }

        public void OnPermissionsGranted(int p0, IList<string> p1)
        {
            // Runs once the location permissions are granted and starts app initialization through
            // the view model.
            TypedViewModel.InitializeAppAsync();
        }
    }
}
