// JalvaNex.Libraries.Droid, written for this project from its callers: the base of the apps'
// support fragments; while resumed it receives the messages it subscribes to, and a fragment that
// subscribes to its view model's generic messages and questions shows them in its activity's dialogs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V4.Components.Adapters;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Question;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using CoreViewModel = JalvaNex.Libraries.Core.ViewModels.ViewModel;

namespace JalvaNex.Libraries.Droid.Support.V7.Views
{
    public abstract class AppCompatFragmentBase : MvxFragment
    {
        private readonly List<SubscriptionToken> _subscriptions = new List<SubscriptionToken>();

        protected AppCompatFragmentBase()
        {
        }

        protected AppCompatFragmentBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The view model as the maker's view model base.</summary>
        protected CoreViewModel TypedViewModel => ViewModel as CoreViewModel;

        protected INotificationService NotificationService => Mvx.IoCProvider.Resolve<INotificationService>();

        /// <summary>Runs the app's setup if the system recreated this fragment before it ran.</summary>
        protected void EnsureSetupInitialized()
        {
            var context = Activity ?? (Android.Content.Context)Android.App.Application.Context;
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(context.ApplicationContext ?? context).EnsureInitialized();
        }

        public override void OnResume()
        {
            base.OnResume();
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.CanResolve<INotificationService>())
            {
                SubscribeMessageEvents();
            }
        }

        public override void OnPause()
        {
            UnsubscribeMessageEvents();
            base.OnPause();
        }

        public virtual bool SubscribeGenericMessages => false;

        public virtual bool SubscribeGenericQuestionMessages => false;

        public virtual bool SubscribeQuestionWithCustomAnswerMessages => false;

        /// <summary>The channel in which the view model publishes its messages and questions.</summary>
        protected virtual string MessagesChannel => JalvaNex.Plugins.Notification.Core.NotificationService.DefaultChannel;

        /// <summary>Subscribes to the messages this fragment handles while it is resumed.</summary>
        protected virtual void SubscribeMessageEvents()
        {
            if (SubscribeGenericMessages)
            {
                SubscribeEvent<NotificationGenericMessage>(OnNotificationGenericMessageAsync, MessagesChannel);
            }

            if (SubscribeGenericQuestionMessages)
            {
                SubscribeEvent<NotificationGenericQuestionMessage, NotificationGenericQuestionResult>(OnNotificationGenericQuestionMessageAsync, MessagesChannel);
            }

            if (SubscribeQuestionWithCustomAnswerMessages)
            {
                SubscribeEvent<NotificationQuestionWithCustomAnswerMessage, NotificationQuestionCustomAnswerResult>(OnNotificationQuestionWithCustomAnswerMessageAsync, MessagesChannel);
            }
        }

        /// <summary>The activity shows the message.</summary>
        protected virtual Task OnNotificationGenericMessageAsync(NotificationGenericMessage message)
        {
            return (Activity as INotificationDialogsHost)?.ShowNotificationAsync(message) ?? Task.CompletedTask;
        }

        /// <summary>The activity asks the question; the answer goes back to the view model.</summary>
        protected virtual Task<NotificationGenericQuestionResult> OnNotificationGenericQuestionMessageAsync(NotificationGenericQuestionMessage message)
        {
            return (Activity as INotificationDialogsHost)?.AskQuestionAsync(message) ?? Task.FromResult<NotificationGenericQuestionResult>(null);
        }

        /// <summary>The activity lets the person pick an answer; it goes back to the view model.</summary>
        protected virtual Task<NotificationQuestionCustomAnswerResult> OnNotificationQuestionWithCustomAnswerMessageAsync(NotificationQuestionWithCustomAnswerMessage message)
        {
            return (Activity as INotificationDialogsHost)?.AskQuestionWithCustomAnswerAsync(message) ?? Task.FromResult<NotificationQuestionCustomAnswerResult>(null);
        }

        /// <summary>Subscribes a handler of a message on a channel until the view is paused.</summary>
        protected void SubscribeEvent<TMessage>(Func<TMessage, Task> handler, string channel = JalvaNex.Plugins.Notification.Core.NotificationService.DefaultChannel)
        {
            _subscriptions.Add(NotificationService.Subscribe(handler, channel));
        }

        /// <summary>Subscribes a handler that answers a message on a channel until the view is paused.</summary>
        protected void SubscribeEvent<TMessage, TResult>(Func<TMessage, Task<TResult>> handler, string channel = JalvaNex.Plugins.Notification.Core.NotificationService.DefaultChannel)
        {
            _subscriptions.Add(NotificationService.Subscribe(handler, channel));
        }

        protected virtual void UnsubscribeMessageEvents()
        {
            if (_subscriptions.Count == 0)
            {
                return;
            }

            var service = NotificationService;
            foreach (var token in _subscriptions)
            {
                service.Unsubscribe(token);
            }

            _subscriptions.Clear();
        }

        /// <summary>
        /// Gives the view pager of the fragment's view an adapter on the child fragment manager: its
        /// pages are the item template bound to each of its items.
        /// </summary>
        protected void SetChildFragmentManagerInViewPagerAdapter(Android.Views.View fragmentView, int viewPagerId, int viewPagerItemId)
        {
            var viewPager = fragmentView?.FindViewById<FragmentViewPager>(viewPagerId);
            if (viewPager != null)
            {
                var items = viewPager.ItemsSource;
                viewPager.Adapter = new FragmentViewPagerStateAdapter(ChildFragmentManager, viewPagerItemId, BindingContext as IMvxAndroidBindingContext)
                {
                    ItemsSource = items
                };
            }
        }

        public void ShowToast(string text, ToastLength length)
        {
            Toast.MakeText(Activity, text, length).Show();
        }
    }
}
