// Stand-in for MvvmCross's Android support views (MvvmCross.Droid.Support.*) written for this
// project: the AppCompat activity and the fragment bases that get their view model from the request
// that showed them and keep it as DataContext/ViewModel, and the drawer toggle.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    /// <summary>An AppCompat activity of a view model.</summary>
    public class MvxAppCompatActivity : Android.Support.V7.App.AppCompatActivity, IMvxAndroidView
    {
        private IMvxViewModel _viewModel;

        public MvxAppCompatActivity()
        {
            BindingContext = new MvxAndroidBindingContext(this, new MvxSimpleLayoutInflaterHolder(LayoutInflater.From(this)));
        }

        protected MvxAppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            BindingContext = new MvxAndroidBindingContext(this, new MvxSimpleLayoutInflaterHolder(LayoutInflater.From(this)));
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
                OnViewModelSet();
            }
        }

        /// <summary>The request that showed this activity (null when the system started it).</summary>
        public MvxViewModelRequest Request { get; private set; }

        protected virtual void OnViewModelSet()
        {
        }

        public void MvxInternalStartActivityForResult(Intent intent, int requestCode) => StartActivityForResult(intent, requestCode);

        protected override void OnCreate(Bundle bundle)
        {
            if (_viewModel == null && !(this is MvxSplashScreenActivity))
            {
                Request = MvxViewRequestRelay.Take(Intent);
                if (Mvx.IoCProvider != null && Mvx.IoCProvider.CanResolve<IMvxViewModelLoader>())
                {
                    var viewModel = MvxViewRequestRelay.LoadViewModel(Request, MvxViewRequestRelay.FindViewModelType(GetType()));
                    if (viewModel != null)
                    {
                        ViewModel = viewModel;
                    }
                }
            }

            base.OnCreate(bundle);
            ViewModel?.ViewCreated();
        }

        public override void SetContentView(int layoutResId)
        {
            var view = this.BindingInflate(layoutResId, null);
            SetContentView(view);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Fragments waiting for this activity are shown once its content is set, as a
            // transaction committed while it was created runs when it starts.
            if (_viewModel != null && Mvx.IoCProvider.TryResolve(out IMvxAndroidViewPresenter presenter) && presenter is MvxAndroidViewPresenter androidPresenter)
            {
                androidPresenter.OnActivityCreated(this);
            }
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        protected override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        protected override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            ViewModel?.ViewDestroy(IsFinishing);
            base.OnDestroy();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (!MvvmCross.Platforms.Android.ActivityResultRelay.Deliver(requestCode, resultCode, data))
            {
                base.OnActivityResult(requestCode, resultCode, data);
            }
        }
    }

    public class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity, MvvmCross.Views.IMvxView<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        public MvxAppCompatActivity()
        {
        }

        protected MvxAppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    /// <summary>The drawer toggle of an activity with a navigation drawer.</summary>
    public class MvxActionBarDrawerToggle : Android.Support.V7.App.ActionBarDrawerToggle
    {
        /// <summary>
        /// This stub's toggle only passes its arguments on to ActionBarDrawerToggle and adds no
        /// drawer events. MvvmCross's MvxActionBarDrawerToggle raises events when the drawer opens,
        /// closes, slides or changes state.
        /// </summary>
        public MvxActionBarDrawerToggle(Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }

        public MvxActionBarDrawerToggle(Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
            : base(activity, drawerLayout, toolbar, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
        }
    }
}

namespace MvvmCross.Droid.Support.V4
{
    /// <summary>What the fragment bases share: the view model and the binding context.</summary>
    internal static class MvxFragmentHelper
    {
        public static IMvxAndroidBindingContext CreateBindingContext(Android.Support.V4.App.Fragment fragment, LayoutInflater inflater)
        {
            return new MvxAndroidBindingContext(fragment.Activity ?? (Context)Application.Context, new MvxSimpleLayoutInflaterHolder(inflater ?? LayoutInflater.From(fragment.Activity ?? (Context)Application.Context)));
        }

        /// <summary>A fragment the system recreated (no presenter request): its view model from its type.</summary>
        public static void EnsureViewModel(MvvmCross.Views.IMvxView view)
        {
            if (view.ViewModel != null || Mvx.IoCProvider == null || !Mvx.IoCProvider.CanResolve<IMvxViewModelLoader>())
            {
                return;
            }

            var viewModel = MvxViewRequestRelay.LoadViewModel(null, MvxViewRequestRelay.FindViewModelType(view.GetType()));
            if (viewModel != null)
            {
                view.ViewModel = viewModel;
            }
        }
    }

    /// <summary>A support fragment of a view model.</summary>
    public class MvxFragment : Android.Support.V4.App.Fragment, IMvxFragmentView
    {
        private IMvxViewModel _viewModel;

        public MvxFragment()
        {
            BindingContext = MvxFragmentHelper.CreateBindingContext(this, null);
        }

        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            BindingContext = MvxFragmentHelper.CreateBindingContext(this, null);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public virtual IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
                OnViewModelSet();
            }
        }

        public virtual string UniqueImmutableCacheTag => Tag;

        protected virtual void OnViewModelSet()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            MvxFragmentHelper.EnsureViewModel(this);
            base.OnCreate(savedInstanceState);
            ViewModel?.ViewCreated();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (BindingContext is IMvxAndroidBindingContext androidContext && inflater != null)
            {
                androidContext.LayoutInflaterHolder = new MvxSimpleLayoutInflaterHolder(inflater);
            }

            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnPause()
        {
            ViewModel?.ViewDisappearing();
            base.OnPause();
        }

        public override void OnStop()
        {
            ViewModel?.ViewDisappeared();
            base.OnStop();
        }

        public override void OnDestroy()
        {
            ViewModel?.ViewDestroy(Activity == null || Activity.IsFinishing || IsRemoving);
            base.OnDestroy();
        }
    }

    public class MvxFragment<TViewModel> : MvxFragment, MvvmCross.Views.IMvxView<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        public MvxFragment()
        {
        }

        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }

    /// <summary>A support dialog fragment of a view model.</summary>
    public class MvxDialogFragment : Android.Support.V7.App.AppCompatDialogFragment, IMvxFragmentView
    {
        private IMvxViewModel _viewModel;

        public MvxDialogFragment()
        {
            BindingContext = MvxFragmentHelper.CreateBindingContext(this, null);
        }

        protected MvxDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            BindingContext = MvxFragmentHelper.CreateBindingContext(this, null);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public virtual IMvxViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                DataContext = value;
                OnViewModelSet();
            }
        }

        public virtual string UniqueImmutableCacheTag => Tag;

        protected virtual void OnViewModelSet()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            MvxFragmentHelper.EnsureViewModel(this);
            base.OnCreate(savedInstanceState);
            ViewModel?.ViewCreated();
        }

        /// <summary>
        /// This stub's dialog reports only ViewAppeared while it is shown. MvvmCross's
        /// MvxDialogFragment also raises ViewAppearing, ViewDisappearing and ViewDisappeared from
        /// its OnStart, OnPause and OnStop.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnDestroy()
        {
            ViewModel?.ViewDestroy(true);
            base.OnDestroy();
        }
    }

    public class MvxDialogFragment<TViewModel> : MvxDialogFragment, MvvmCross.Views.IMvxView<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        public MvxDialogFragment()
        {
        }

        protected MvxDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public new TViewModel ViewModel
        {
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
