/*
 * A recycler view that always hands its own new ServicesExpandableRecyclerViewAdapter to the base
 * class, so a layout that inflates it gets that adapter without setting one. The two-argument
 * constructor forwards a default style of zero to the three-argument one.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using PelviDor.Mobile.Application.Droid.Controls.Adapters;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// Expandable list of the services grouped by title, shown through a
    /// ServicesExpandableRecyclerViewAdapter that it creates itself.
    /// </summary>
    public class ServicesExpandableRecyclerView : ExpandableRecyclerView
    {
        /// <summary>
        /// Used when the runtime wraps an existing Java instance; the handle and its ownership go
        /// straight to the base.
        /// </summary>
        protected ServicesExpandableRecyclerView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public ServicesExpandableRecyclerView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public ServicesExpandableRecyclerView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle, new ServicesExpandableRecyclerViewAdapter())
        {
        }
    }
}
