/*
 * Customizes MvvmCross Android presentation for this app's activities and fragments. Requests for
 * MainViewModel or LoginViewModel, or their subtypes, are tagged to clear the navigation stack
 * first. Fragments without a container id default to ContentFrame, and a few view models get
 * special back stack handling. After each fragment change, the host activity's toolbar, title and
 * home button are updated. An IllegalStateException while clearing the stack is logged instead of
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Support.V4.App;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Base;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Libraries.Core.Services.Navigation;
using JalvaNex.Libraries.Droid.Views.MvxOverrides;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    public class PelviDorPresenter : AndroidFragmentsPresenter
    {
        private IMvxLog _tracer;
        /// <summary>
        /// Resolved lazily from the IoC container, with a logger named for the runtime presenter
        /// type.
        /// </summary>
        protected IMvxLog Tracer => this._tracer ?? (this._tracer = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor(this.GetType()));

        public PelviDorPresenter(IEnumerable<Assembly> AndroidViewAssemblies)
            : base(AndroidViewAssemblies)
        {
        }

        protected override Task<bool> ShowActivity(Type view, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            // Stored as the enum name string under the NavigationStackModeEnum key, overwriting
            // any value the request already carried.
            if (this.MustClearBackStack(request))
            {
                request.PresentationValues["NavigationStackModeEnum"] = NavigationStackModeEnum.ClearFirst.ToString();
            }

            return base.ShowActivity(view, attribute, request);
        }

        protected override Task<bool> ShowFragment(Type view, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            // int.MinValue is treated as an unset container id, so such fragments are placed in
            // the ContentFrame view.
            if (attribute.FragmentContentId == int.MinValue)
            {
                attribute.FragmentContentId = Resource.Id.ContentFrame;
            }

            if (this.MustClearBackStack(request))
            {
                request.PresentationValues["NavigationStackModeEnum"] = NavigationStackModeEnum.ClearFirst.ToString();
            }

            return base.ShowFragment(view, attribute, request);
        }

        protected override void OnBeforeFragmentChanging(FragmentTransaction ft, Android.Support.V4.App.Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            // With an empty fragment back stack, the capture screen is shown without a back stack
            // entry; otherwise it is added as usual.
            if (attribute.ViewModelType == typeof(PhotoFreeCaptureViewModel))
            {
                // Si estamos visualizando una cámara, el backstack no mostrará nada y nunca destruirá la cámara
                attribute.AddToBackStack = this.CurrentFragmentManager.BackStackEntryCount > 0;
            }

            base.OnBeforeFragmentChanging(ft, fragment, attribute, request);
        }

        protected override void OnFragmentChanged(FragmentTransaction ft, Android.Support.V4.App.Fragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            // Only a PelviDorHostedFragmentView shown inside an IFragmentActivityHost triggers the
            // toolbar animation update.
            if (fragment is PelviDorHostedFragmentView alvivoFragment && this.CurrentActivity is IFragmentActivityHost fragmentHost)
            {
                fragmentHost.UpdateToolbarAnimationOnFragmentChanged(alvivoFragment);
            }

            if (this.CurrentActivity is SimpleHostView hostView)
            {
                // On a SimpleHostView, the login screen shows the fixed title with no home button,
                // and every other fragment shows an empty title with a home button.
                if (fragment is LoginView)
                {
                    hostView.SetTitle("PelviDor");                
                    hostView.SetHomeButtonConfiguration(false);
                }
                else
                {
                    hostView.SetTitle(string.Empty);
                    hostView.SetHomeButtonConfiguration(true);
                }
            }

            base.OnFragmentChanged(ft, fragment, attribute, request);
        }

        private bool MustClearBackStack(MvxViewModelRequest request)
        {
            if (request != null)
            {
                // IsAssignableFrom also accepts subclasses of either view model; a null request
                // never clears.
                if (typeof(MainViewModel).IsAssignableFrom(request.ViewModelType))
                {
                    return true;
                }

                if (typeof(LoginViewModel).IsAssignableFrom(request.ViewModelType))
                {
                    return true;
                }
            }

            return false;
        }

        protected override void PerformShowFragmentTransaction(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            // The attribute's original flag is saved so it can be restored after the transaction.
            var needToAddToBackStack = attribute.AddToBackStack;
            var fragments = this.CurrentFragmentManager.Fragments;
            var rootExist = fragments?.Any() ?? false;

            // A configuration screen shown while no fragments exist becomes the root, so it is
            // kept off the back stack.
            if (attribute.ViewModelType == typeof(ConfigurationViewModel)
                && !rootExist)
            {
                attribute.AddToBackStack = false;
            }

            base.PerformShowFragmentTransaction(fragmentManager, attribute, request);

            // After each fragment transaction, any HostView has its bottom sheet behaviour reset
            // with an empty string.
            if (this.CurrentActivity is HostView hostView)
            {
                hostView.SetBottomSheetBehaviour(string.Empty);
            }

            // Restoring the flag keeps the change from carrying over to later uses of this same
            // attribute object.
            attribute.AddToBackStack = needToAddToBackStack;
        }

        protected override void ClearStackBeforeShowFragment(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            try
            {
                this.Tracer.Debug("Clearing stack.");
                
                base.ClearStackBeforeShowFragment(fragmentManager, attribute, request);
            }
            catch (Java.Lang.IllegalStateException illegalStateException)
            {
                this.Tracer.Debug("Error clearing the back stack.");

                // The logging task is not awaited, so the method returns without waiting for the
                // error to be written.
                LoggingManager.Instance.ErrorAsync(illegalStateException, "Error clearing stack.");
            }
        }

        protected override void RemoveSelfFromStackBeforeShowFragment(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            try
            {
                // Uses the same tracing and IllegalStateException handling as
                // ClearStackBeforeShowFragment, here around the base self-removal.
                this.Tracer.Debug("Clearing stack.");

                base.RemoveSelfFromStackBeforeShowFragment(fragmentManager, attribute, request);
            }
            catch (Java.Lang.IllegalStateException illegalStateException)
            {
                this.Tracer.Debug("Error clearing the back stack.");

                LoggingManager.Instance.ErrorAsync(illegalStateException, "Error clearing stack.");
            }
        }

        public override Task<bool> Close(IMvxViewModel viewModel)
        {
            // Closing the login view model finishes the whole current activity before the base
            // close runs.
            if (viewModel.GetType() == typeof(LoginViewModel))
            {
                this.CurrentActivity.Finish();
            }

            if (this.CurrentActivity is HostView hostView)
            {
                // While a HostView is current, every close removes its bottom sheet behaviour.
                hostView.RemoveBottomSheetBehaviour();
            }

            return base.Close(viewModel);
        }
    }
}
