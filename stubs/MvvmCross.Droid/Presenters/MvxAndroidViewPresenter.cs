// Stand-in for MvvmCross's Android platform written for this project: the presenter that shows the
// view of a view model by its presentation attribute (starts its activity, or shows its fragment or
// dialog in the activity of its host view model) and closes it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using SupportFragment = Android.Support.V4.App.Fragment;
using SupportDialogFragment = Android.Support.V4.App.DialogFragment;

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    public class MvxAndroidViewPresenter : MvxAttributeViewPresenter, IMvxAndroidViewPresenter
    {
        /// <summary>Fragments waiting for their host activity to be created, by host view model type.</summary>
        private readonly List<KeyValuePair<MvxFragmentPresentationAttribute, MvxViewModelRequest>> _pendingFragments =
            new List<KeyValuePair<MvxFragmentPresentationAttribute, MvxViewModelRequest>>();

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            AndroidViewAssemblies = androidViewAssemblies;
        }

        protected IEnumerable<Assembly> AndroidViewAssemblies { get; }

        protected virtual Activity CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        protected virtual FragmentManager CurrentFragmentManager => (CurrentActivity as global::Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager;

        public override void RegisterAttributeTypes()
        {
            AttributeTypesToActionsDictionary.Add(typeof(MvxActivityPresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowActivity(view, (MvxActivityPresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => CloseActivity(viewModel, (MvxActivityPresentationAttribute)attribute)
            });
            AttributeTypesToActionsDictionary.Add(typeof(MvxFragmentPresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowFragment(view, (MvxFragmentPresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => CloseFragment(viewModel, (MvxFragmentPresentationAttribute)attribute)
            });
            AttributeTypesToActionsDictionary.Add(typeof(MvxDialogFragmentPresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowDialogFragment(view, (MvxDialogFragmentPresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => CloseDialogFragment(viewModel, (MvxDialogFragmentPresentationAttribute)attribute)
            });
        }

        public override MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType)
        {
            if (typeof(SupportDialogFragment).IsAssignableFrom(viewType))
            {
                return new MvxDialogFragmentPresentationAttribute { ViewType = viewType, ViewModelType = viewModelType };
            }

            if (typeof(SupportFragment).IsAssignableFrom(viewType))
            {
                return new MvxFragmentPresentationAttribute { ViewType = viewType, ViewModelType = viewModelType };
            }

            return new MvxActivityPresentationAttribute { ViewType = viewType, ViewModelType = viewModelType };
        }

        public override MvxBasePresentationAttribute GetPresentationAttribute(MvxViewModelRequest request)
        {
            var viewType = ViewsContainer.GetViewType(request.ViewModelType);
            var overrideAttribute = GetOverridePresentationAttribute(request, viewType);
            if (overrideAttribute != null)
            {
                return overrideAttribute;
            }

            var attributes = viewType.GetCustomAttributes(typeof(MvxBasePresentationAttribute), true).OfType<MvxBasePresentationAttribute>().ToList();
            if (attributes.Count == 0)
            {
                return CreatePresentationAttribute(request.ViewModelType, viewType);
            }

            // A view with several attributes (an activity that is also hosted): the one whose host is on top wins.
            var current = (CurrentActivity as IMvxAndroidView)?.ViewModel?.GetType();
            var chosen = attributes.OfType<MvxFragmentPresentationAttribute>().FirstOrDefault(a => a.ActivityHostViewModelType != null && a.ActivityHostViewModelType == current)
                         ?? attributes.OfType<MvxActivityPresentationAttribute>().FirstOrDefault()
                         ?? attributes.First();
            chosen.ViewType = viewType;
            chosen.ViewModelType = chosen.ViewModelType ?? request.ViewModelType;
            return chosen;
        }

        #region Activities

        protected virtual Task<bool> ShowActivity(Type view, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var context = (Context)CurrentActivity ?? global::Android.App.Application.Context;
            var intent = new Intent(context, view);
            MvxViewRequestRelay.Put(intent, request);
            if (CurrentActivity == null)
            {
                intent.AddFlags(ActivityFlags.NewTask);
            }

            context.StartActivity(intent);
            return Task.FromResult(true);
        }

        protected virtual Task<bool> CloseActivity(IMvxViewModel viewModel, MvxActivityPresentationAttribute attribute)
        {
            // This stub searches every running activity for the last one whose view model is the
            // given one and finishes it. MvvmCross's presenter checks only the current top
            // activity, and returns false when that activity's view model is a different one.
            var activity = global::Android.App.ActivityThread.Current.Activities.OfType<IMvxAndroidView>().LastOrDefault(a => a.ViewModel == viewModel) as Activity;
            if (activity == null)
            {
                return Task.FromResult(false);
            }

            activity.Finish();
            return Task.FromResult(true);
        }

        #endregion

        #region Fragments

        protected virtual Task<bool> ShowFragment(Type view, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var hostType = attribute.ActivityHostViewModelType;
            var currentViewModel = (CurrentActivity as IMvxAndroidView)?.ViewModel;
            if (hostType != null && (currentViewModel == null || !hostType.IsInstanceOfType(currentViewModel)))
            {
                // The host activity first; the fragment follows once the host is created.
                lock (_pendingFragments)
                {
                    _pendingFragments.Add(new KeyValuePair<MvxFragmentPresentationAttribute, MvxViewModelRequest>(attribute, request));
                }

                // The host is shown on behalf of the fragment's navigation, with its presentation values.
                var hostRequest = new MvxViewModelRequest(hostType) { PresentationValues = request.PresentationValues };
                var hostAttribute = GetPresentationAttribute(hostRequest);
                return ShowActivity(hostAttribute.ViewType, hostAttribute as MvxActivityPresentationAttribute ?? new MvxActivityPresentationAttribute { ViewType = hostAttribute.ViewType, ViewModelType = hostType }, hostRequest);
            }

            var fragmentManager = CurrentFragmentManager;
            if (fragmentManager == null)
            {
                return Task.FromResult(false);
            }

            PerformShowFragmentTransaction(fragmentManager, attribute, request);
            return Task.FromResult(true);
        }

        /// <summary>Called by the activity bases once an activity of a view model is created: shows the fragments waiting for it.</summary>
        public virtual void OnActivityCreated(Activity activity)
        {
            var viewModel = (activity as IMvxAndroidView)?.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            List<KeyValuePair<MvxFragmentPresentationAttribute, MvxViewModelRequest>> ready;
            lock (_pendingFragments)
            {
                ready = _pendingFragments.Where(p => p.Key.ActivityHostViewModelType.IsInstanceOfType(viewModel)).ToList();
                foreach (var pair in ready)
                {
                    _pendingFragments.Remove(pair);
                }
            }

            var fragmentManager = (activity as global::Android.Support.V4.App.FragmentActivity)?.SupportFragmentManager;
            foreach (var pair in ready)
            {
                if (pair.Key is MvxDialogFragmentPresentationAttribute dialogAttribute)
                {
                    ShowDialogFragment(dialogAttribute.ViewType, dialogAttribute, pair.Value);
                }
                else if (fragmentManager != null)
                {
                    PerformShowFragmentTransaction(fragmentManager, pair.Key, pair.Value);
                }
            }
        }

        protected virtual SupportFragment CreateFragment(Type fragmentType, MvxViewModelRequest request)
        {
            var fragment = (SupportFragment)Activator.CreateInstance(fragmentType);
            if (fragment is IMvxView view)
            {
                var viewModel = MvxViewRequestRelay.LoadViewModel(request, request?.ViewModelType);
                if (viewModel != null)
                {
                    view.ViewModel = viewModel;
                }
            }

            return fragment;
        }

        protected virtual string FragmentTag(MvxFragmentPresentationAttribute attribute) => attribute.Tag ?? attribute.ViewType.FullName;

        protected virtual void PerformShowFragmentTransaction(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            if (attribute.PopBackStackImmediateFlag != MvxPopBackStack.None || !string.IsNullOrEmpty(attribute.PopBackStackImmediateName))
            {
                fragmentManager.PopBackStackImmediate(attribute.PopBackStackImmediateName, (int)attribute.PopBackStackImmediateFlag);
            }

            var fragment = CreateFragment(attribute.ViewType, request);
            var transaction = fragmentManager.BeginTransaction();
            OnBeforeFragmentChanging(transaction, fragment, attribute, request);
            var tag = FragmentTag(attribute);
            if (attribute.AddToBackStack)
            {
                transaction.AddToBackStack(tag);
            }

            transaction.Replace(attribute.FragmentContentId, fragment, tag);
            OnFragmentChanging(transaction, fragment, attribute, request);
            transaction.Commit();
            OnFragmentChanged(transaction, fragment, attribute, request);
        }

        protected virtual void OnBeforeFragmentChanging(FragmentTransaction ft, SupportFragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            if (attribute.EnterAnimation != int.MinValue && attribute.ExitAnimation != int.MinValue)
            {
                ft.SetCustomAnimations(attribute.EnterAnimation, attribute.ExitAnimation);
            }

            if (attribute.TransitionStyle != int.MinValue)
            {
                ft.SetTransition(attribute.TransitionStyle);
            }
        }

        protected virtual void OnFragmentChanging(FragmentTransaction ft, SupportFragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
        }

        protected virtual void OnFragmentChanged(FragmentTransaction ft, SupportFragment fragment, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
        }

        protected virtual Task<bool> CloseFragment(IMvxViewModel viewModel, MvxFragmentPresentationAttribute attribute)
        {
            var fragmentManager = CurrentFragmentManager;
            if (fragmentManager == null)
            {
                return Task.FromResult(false);
            }

            var fragment = FindFragment(fragmentManager, viewModel);
            if (fragment == null)
            {
                return Task.FromResult(false);
            }

            if (fragmentManager.BackStackEntryCount > 0 && fragment.Tag == FragmentTag(attribute))
            {
                fragmentManager.PopBackStackImmediate(fragment.Tag, (int)MvxPopBackStack.Inclusive);
            }
            else
            {
                fragmentManager.BeginTransaction().Remove(fragment).Commit();
            }

            return Task.FromResult(true);
        }

        protected static SupportFragment FindFragment(FragmentManager fragmentManager, IMvxViewModel viewModel)
        {
            foreach (var fragment in fragmentManager.Fragments)
            {
                if ((fragment as IMvxView)?.ViewModel == viewModel)
                {
                    return fragment;
                }

                var child = fragment.IsAdded ? fragment.ChildFragmentManager : null;
                var found = child == null ? null : FindFragment(child, viewModel);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        #endregion

        #region Dialogs

        protected virtual Task<bool> ShowDialogFragment(Type view, MvxDialogFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var fragmentManager = CurrentFragmentManager;
            if (fragmentManager == null)
            {
                return Task.FromResult(false);
            }

            var dialog = (SupportDialogFragment)CreateFragment(view, request);
            dialog.Cancelable = attribute.Cancelable;
            var transaction = fragmentManager.BeginTransaction();
            OnBeforeFragmentChanging(transaction, dialog, attribute, request);
            if (attribute.AddToBackStack)
            {
                transaction.AddToBackStack(FragmentTag(attribute));
            }

            dialog.Show(transaction, FragmentTag(attribute));
            OnFragmentChanged(transaction, dialog, attribute, request);
            return Task.FromResult(true);
        }

        protected virtual Task<bool> CloseDialogFragment(IMvxViewModel viewModel, MvxDialogFragmentPresentationAttribute attribute)
        {
            var fragmentManager = CurrentFragmentManager;
            var dialog = fragmentManager == null ? null : FindFragment(fragmentManager, viewModel) as SupportDialogFragment;
            if (dialog == null)
            {
                return Task.FromResult(false);
            }

            dialog.Dismiss();
            return Task.FromResult(true);
        }

        #endregion
    }
}
