// JalvaNex.Libraries.Droid, written for this project from its callers: the base of the activities
// with a simple options menu (the view model's options, no drawer).
using System;
using Android.Runtime;
using JalvaNex.Libraries.Droid.Support.V7.Views.ContextualMenu;
using MvvmCross.ViewModels;

namespace JalvaNex.Libraries.Droid.Support.V7.Views.SimpleMenu
{
    public abstract class AppCompatSimpleMenuActivityBase<TViewModel> : AppCompatContextualMenuActivityBase<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        protected AppCompatSimpleMenuActivityBase()
        {
        }

        protected AppCompatSimpleMenuActivityBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public sealed override int DrawerBaseLayoutResourceId => 0;
    }
}
