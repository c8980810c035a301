// Stand-in for MvvmCross's Android platform written for this project: the (platform, non-support)
// dialog fragment of a view model, with its binding context.
using System;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    public class MvxDialogFragment : global::Android.App.DialogFragment, IMvxFragmentView
    {
        private IMvxViewModel _viewModel;

        public MvxDialogFragment()
        {
            BindingContext = new MvxAndroidBindingContext(global::Android.App.Application.Context, null);
        }

        public IMvxBindingContext BindingContext { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public virtual IMvxViewModel ViewModel
        {
            // In this stub the view model is kept in its own field, so setting DataContext alone
            // leaves ViewModel unchanged; MvvmCross views read ViewModel back from DataContext.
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
            if (BindingContext is IMvxAndroidBindingContext androidContext && Activity != null)
            {
                androidContext.LayoutInflaterHolder = new MvxSimpleLayoutInflaterHolder(LayoutInflater.From(Activity));
            }

            base.OnCreate(savedInstanceState);
            ViewModel?.ViewCreated();
        }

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
}
