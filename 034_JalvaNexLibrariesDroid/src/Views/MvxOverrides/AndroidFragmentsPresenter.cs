// JalvaNex.Libraries.Droid, written for this project from its callers: the presenter of apps whose
// screens are fragments in host activities.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Support.V4.App;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace JalvaNex.Libraries.Droid.Views.MvxOverrides
{
    /// <summary>
    /// MvvmCross's presenter with two steps before a fragment is shown: the back stack is emptied
    /// when the attribute asks for it on the first show, and a fragment of the same view already on
    /// top is taken off the stack so that it is not stacked twice.
    /// </summary>
    public class AndroidFragmentsPresenter : MvxAndroidViewPresenter
    {
        public AndroidFragmentsPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies)
        {
        }

        protected override void PerformShowFragmentTransaction(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            if (attribute.PopBackStackOnInitialShow)
            {
                ClearStackBeforeShowFragment(fragmentManager, attribute, request);
            }
            else
            {
                RemoveSelfFromStackBeforeShowFragment(fragmentManager, attribute, request);
            }

            base.PerformShowFragmentTransaction(fragmentManager, attribute, request);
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
