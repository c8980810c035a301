// JalvaNex.Libraries.Droid, written for this project from its callers: the list of the contextual
// menu's options (groups of options) shown in the navigation drawer.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;

namespace JalvaNex.Libraries.Droid.Support.V7.Views.ContextualMenu
{
    public class MenuOptionsExpandableRecyclerView : ExpandableRecyclerView
    {
        public MenuOptionsExpandableRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected MenuOptionsExpandableRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }
}
