/*
 * Hosts the pages of the app in an AppCompat activity with a contextual menu. While HasDrawer
 * stays false, GetAndSetBaseView builds the screen itself: it inflates the host layout, inflates
 * the page layout into the host's content frame, and sets up a toolbar with no up or home button.
 * Otherwise the base class builds its drawer. Menu taps go through a one-second guard before they
 * reach the base handler, and app update messages are answered through OnUpdateApp.
 */
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Core.ViewModels.Base;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Notifications;
using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;
using MvvmCross.Binding.Bindings.Target.Construction;
using JalvaNex.Libraries.Droid.Support.V7.Views.ContextualMenu;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.ViewModels;
using System;
using System.Reflection;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Core.Services.ServiceResult;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    public class ALVIVOHostActivityView<T> : AppCompatContextualMenuActivityBase<T>
    where T : ContextualMenuViewModel
    {
        /// <summary>
        /// Put before image ids to form drawable names, so an image id "save" is looked up as the
        /// drawable "ic_action_save".
        /// </summary>
        const string _actionBarDrawablePrefix = "ic_action_";
        /// <summary>
        /// Tick count of the last menu tap; starting at 0 lets the first tap always pass the
        /// one-second guard.
        /// </summary>
        private long _lastSelectedOptionTimeTicks = 0;
        /// <summary>
        /// Subclasses return true to let the base class build its drawer layout instead of the
        /// plain host layout.
        /// </summary>
        public virtual Boolean HasDrawer => false;
        public override int DrawerBaseLayoutResourceId => Resource.Layout.activity_host;
        /// <summary>
        /// These three return false, so the base class does not subscribe this activity to its
        /// generic, question and custom-answer messages.
        /// </summary>
        public override bool SubscribeGenericMessages => false;
        public override bool SubscribeGenericQuestionMessages => false;
        public override bool SubscribeQuestionWithCustomAnswerMessages => false;

        protected ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

        protected override MvxActionBarDrawerToggle GetActionBarDrawerToggle(DrawerLayout drawer, Android.Support.V7.Widget.Toolbar toolbar)
        {
            return base.GetActionBarDrawerToggle(drawer, toolbar);
        }

        protected override FieldInfo GetPageViewFieldInfo(string pageName)
        {
            // Finds the page's layout by reflection over the generated layout resource fields;
            // Type.GetField gives null when no field has that name.
            return typeof(Resource.Layout).GetField(pageName);
        }

        protected override int GetResourceIdFromImageId(string imageId)
        {
            return Resources.GetIdentifier(_actionBarDrawablePrefix + imageId, "drawable", ApplicationContext.PackageName);
        }

        protected virtual int GetContentFrameLayoutId() => Resource.Id.fragment_hosted_host;

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var result = true;
            var currentTimeStamp = DateTime.Now.Ticks;
            var deltaTime = new TimeSpan(currentTimeStamp - _lastSelectedOptionTimeTicks);
            var seconds = deltaTime.TotalSeconds;
            // Taps less than one second apart are dropped. With taps at 0 s and 0.4 s, only the
            // first runs, yet the second still reports handled (true). A third tap at 1.2 s is
            // only 0.8 s after the second, so it is dropped too.
            if (seconds > 1)
            {
                result = base.OnOptionsItemSelected(item);
            }
            // This is set even when the tap was dropped, so steady rapid tapping stays ignored
            // until there is a pause of more than one second.
            _lastSelectedOptionTimeTicks = currentTimeStamp;
            return result;
        }

        public override void OnTrimMemory(Android.Content.TrimMemory level)
        {
            base.OnTrimMemory(level);
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            SubscribeEvent<NotificationUpdateMessage, NotificationUpdateResultMessage>(OnUpdateAppAsync);
        }

        async Task<NotificationUpdateResultMessage> OnUpdateAppAsync(NotificationUpdateMessage arg)
        {
            return await this.OnUpdateApp(TextSource, arg);
        }

        protected override void GetAndSetBaseView()
        {
            if (!HasDrawer)
            {
                // The host layout's root must be a LinearLayout holding a FrameLayout with id
                // fragment_hosted_host, or these casts throw.
                LinearLayout drawer = (LinearLayout)this.BindingInflate(DrawerBaseLayoutResourceId, null);
                FrameLayout content = (FrameLayout)drawer.FindViewById(Resource.Id.fragment_hosted_host);
                int resId = this.GetBasePageNameResourceId();
                // Inflates the page with bindings straight into the content frame (attach is true)
                // before the whole tree becomes the activity's content.
                this.BindingInflate(resId, content, true);
                SetContentView(drawer);

                Toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
                if (Toolbar != null)
                {
                    SetSupportActionBar(Toolbar);
                    SupportActionBar.SetDisplayHomeAsUpEnabled(false);
                    SupportActionBar.SetHomeButtonEnabled(false);
                }
            }
            else
            {
                base.GetAndSetBaseView();
            }
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }
    }
}
