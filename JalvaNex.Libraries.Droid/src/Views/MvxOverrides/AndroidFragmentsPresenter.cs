// JalvaNex.Libraries.Droid, written for this project from its callers: the presenter of apps whose
// screens are fragments in host activities.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using Android.Support.V4.App;
using JalvaNex.Libraries.Core.Services.Navigation;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace JalvaNex.Libraries.Droid.Views.MvxOverrides
{
    /// <summary>
    /// MvvmCross's presenter with two steps before a fragment is shown: the back stack is emptied
    /// when the navigation's stack mode (else the attribute) asks for it, and a fragment of the same
    /// view already on top is taken off the stack so that it is not stacked twice.
    /// </summary>
    public class AndroidFragmentsPresenter : MvxAndroidViewPresenter
    {
        public AndroidFragmentsPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies)
        {
        }

        protected override void PerformShowFragmentTransaction(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            // The stack mode the navigation asked for (NavigateAsync puts it in the presentation
            // values) comes before the attribute: a new root empties the stack and is not put on
            // it; an added screen goes on it, so that closing it shows the screen below.
            var mode = StackMode(request);
            var newRoot = mode.HasValue && RootModes.Contains(mode.Value);
            if (newRoot || (!mode.HasValue && attribute.PopBackStackOnInitialShow))
            {
                ClearStackBeforeShowFragment(fragmentManager, attribute, request);
            }
            else
            {
                RemoveSelfFromStackBeforeShowFragment(fragmentManager, attribute, request);
            }

            var addToBackStack = attribute.AddToBackStack;
            if (newRoot || mode == NavigationStackModeEnum.Add)
            {
                attribute.AddToBackStack = !newRoot && fragmentManager.Fragments.Count > 0;
            }

            try
            {
                base.PerformShowFragmentTransaction(fragmentManager, attribute, request);
            }
            finally
            {
                attribute.AddToBackStack = addToBackStack;
            }
        }

        /// <summary>
        /// An activity shown as a new root (the stack mode says so) ends the activities before it,
        /// so that back cannot return to them.
        /// </summary>
        protected override Task<bool> ShowActivity(Type view, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var mode = StackMode(request);
            if (!mode.HasValue || !RootModes.Contains(mode.Value))
            {
                return base.ShowActivity(view, attribute, request);
            }

            var context = (Context)CurrentActivity ?? Android.App.Application.Context;
            var intent = new Intent(context, view);
            MvxViewRequestRelay.Put(intent, request);
            intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            context.StartActivity(intent);
            return Task.FromResult(true);
        }

        /// <summary>The modes whose screen becomes the first of the stack.</summary>
        private static readonly NavigationStackModeEnum[] RootModes =
        {
            NavigationStackModeEnum.Clear, NavigationStackModeEnum.ClearFirst, NavigationStackModeEnum.ClearStack,
            NavigationStackModeEnum.First, NavigationStackModeEnum.NEW_ROOT, NavigationStackModeEnum.OLDEST_ROOT,
            NavigationStackModeEnum.Reset, NavigationStackModeEnum.Root
        };

        /// <summary>The stack mode of the navigation, when it names one.</summary>
        private static NavigationStackModeEnum? StackMode(MvxViewModelRequest request)
        {
            if (request?.PresentationValues != null
                && request.PresentationValues.TryGetValue(NavigationStackModeExtensions.PresentationKey, out var value)
                && System.Enum.TryParse(value, out NavigationStackModeEnum mode))
            {
                return mode;
            }

            return null;
        }

        /// <summary>Empties the back stack of the fragment manager.</summary>
        protected virtual void ClearStackBeforeShowFragment(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            while (fragmentManager.BackStackEntryCount > 0)
            {
                if (!fragmentManager.PopBackStackImmediate())
                {
                    break;
                }
            }
        }

        /// <summary>Pops the fragment of the same view when it is the last one on the back stack.</summary>
        protected virtual void RemoveSelfFromStackBeforeShowFragment(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var tag = FragmentTag(attribute);
            var top = fragmentManager.Fragments.LastOrDefault();
            if (attribute.AddToBackStack && fragmentManager.BackStackEntryCount > 0 && top != null && top.Tag == tag)
            {
                fragmentManager.PopBackStackImmediate(tag, (int)MvxPopBackStack.Inclusive);
            }
        }
    }
}
