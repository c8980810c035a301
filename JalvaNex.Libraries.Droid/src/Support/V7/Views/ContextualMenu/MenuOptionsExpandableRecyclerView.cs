// JalvaNex.Libraries.Droid, written for this project from its callers: the list of the contextual
// menu's options (groups of options) shown in the navigation drawer; a tapped option runs.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using MvvmCross.Commands;

namespace JalvaNex.Libraries.Droid.Support.V7.Views.ContextualMenu
{
    public class MenuOptionsExpandableRecyclerView : ExpandableRecyclerView
    {
        public MenuOptionsExpandableRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // A tapped option runs its command with its identifier, as the options menu does.
            ItemClick = new MvxCommand<IOption>(option => option.ProcessCommand.Execute(option.Id), option => option != null && option.IsEnabled && option.ProcessCommand?.CanExecute(option.Id) == true);
        }

        protected MenuOptionsExpandableRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
