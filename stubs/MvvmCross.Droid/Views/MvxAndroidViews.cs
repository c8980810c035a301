// Stand-in for MvvmCross's Android platform written for this project: what an activity or a
// fragment of a view model has in common (its request, its view model, its binding context), and
// the splash activity that runs the setup once and starts the app.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>An Android view (activity or fragment) of a view model.</summary>
    public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner
    {
        void MvxInternalStartActivityForResult(Intent intent, int requestCode);
    }

    /// <summary>A fragment of a view model.</summary>
    public interface IMvxFragmentView : IMvxView, IMvxBindingContextOwner
    {
        string UniqueImmutableCacheTag { get; }
    }

    /// <summary>
    /// The requests handed to views that the system creates (activities): the presenter puts the
    /// request here and its key in the intent; the view takes it back when it is created.
    /// </summary>
    public static class MvxViewRequestRelay
    {
        public const string ExtrasKey = "MvxLaunchData";
        private static readonly Dictionary<string, MvxViewModelRequest> _requests = new Dictionary<string, MvxViewModelRequest>();
        private static int _next;

        public static void Put(Intent intent, MvxViewModelRequest request)
        {
            lock (_requests)
            {
                var key = (++_next).ToString();
                _requests[key] = request;
                intent.PutExtra(ExtrasKey, key);
            }
        }

        public static MvxViewModelRequest Take(Intent intent)
        {
            var key = intent?.GetStringExtra(ExtrasKey);
            if (key == null)
            {
                return null;
            }

            lock (_requests)
            {
                if (_requests.TryGetValue(key, out var request))
                {
                    _requests.Remove(key);
                    return request;
                }
            }

            return null;
        }

        /// <summary>The view model of a request: the instance it carries, else one the loader makes.</summary>
        public static IMvxViewModel LoadViewModel(MvxViewModelRequest request, Type fallbackViewModelType, IMvxBundle savedState = null)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest && instanceRequest.ViewModelInstance != null)
            {
                return instanceRequest.ViewModelInstance;
            }

            if (request == null)
            {
                if (fallbackViewModelType == null || fallbackViewModelType == typeof(MvxNullViewModel) || fallbackViewModelType.IsAbstract || fallbackViewModelType.IsInterface)
                {
                    return null;
                }

                request = new MvxViewModelRequest(fallbackViewModelType);
            }

            if (request.ViewModelType == null || request.ViewModelType == typeof(MvxNullViewModel))
            {
                return null;
            }

            return Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, savedState);
        }

        /// <summary>
        /// The view model type of a view class: the registered finder's answer (the app's finder may
        /// map a view to another view model), else its generic argument.
        /// </summary>
        public static Type FindViewModelType(Type viewType)
        {
            IMvxViewModelTypeFinder finder = null;
            if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve(out finder))
            {
                var found = finder.FindTypeOrNull(viewType);
                if (found != null)
                {
                    return found;
                }
            }

            for (var type = viewType; type != null && type != typeof(object); type = type.BaseType)
            {
                if (type.IsGenericType)
                {
                    foreach (var argument in type.GetGenericArguments())
                    {
                        if (typeof(IMvxViewModel).IsAssignableFrom(argument))
                        {
                            return argument;
                        }
                    }
                }
            }

            return null;
        }
    }

    /// <summary>The splash activity: runs the setup once, then starts the app (its first view model's view).</summary>
    public abstract class MvxSplashScreenActivity : MvvmCross.Droid.Support.V7.AppCompat.MvxAppCompatActivity
    {
        private readonly int _resourceId;

        protected MvxSplashScreenActivity(int resourceId = 0)
        {
            _resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            RequestWindowFeatures();
            var setup = MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext, GetType().Assembly);
            setup.EnsureInitialized();
            base.OnCreate(bundle);
            if (_resourceId != 0)
            {
                SetContentView(_resourceId);
            }
        }

        protected virtual void RequestWindowFeatures()
        {
        }

        protected override void OnResume()
        {
            base.OnResume();
            TriggerFirstNavigate();
        }

        protected virtual void TriggerFirstNavigate()
        {
            var appStart = Mvx.IoCProvider.Resolve<IMvxAppStart>();
            if (!appStart.IsStarted)
            {
                appStart.Start();
            }
        }
    }
}

