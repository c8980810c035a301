using Android.Content;
using Android.Runtime;
using Android.Util;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using PelviDor.Mobile.Application.Droid.Controls.Adapters;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// Expandable list of the settings, shown through a ConfigurationsExpandableRecyclerViewAdapter
    /// that it creates itself.
    /// </summary>
    public class ConfigurationsExpandableRecyclerView : ExpandableRecyclerView
    {
        protected ConfigurationsExpandableRecyclerView(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public ConfigurationsExpandableRecyclerView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public ConfigurationsExpandableRecyclerView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle, new ConfigurationsExpandableRecyclerViewAdapter())
        {
        }

        /// <summary>
        /// Rebuilds every row from the current items, so a changed setting gets the card of its
        /// current kind and state.
        /// </summary>
        public void ReloadList()
        {
            Adapter?.NotifyDataSetChanged();
        }
    }
}
