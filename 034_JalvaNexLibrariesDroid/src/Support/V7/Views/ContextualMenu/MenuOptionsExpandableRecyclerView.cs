// JalvaNex.Libraries.Droid, written for this project from its callers: the list of the contextual
// menu's options (groups of options) shown in the navigation drawer.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using JalvaNex.Libraries.Droid.Support.V7.Components.Adapters.ExpandableRecyclerView;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace JalvaNex.Libraries.Droid.Support.V7.Views.ContextualMenu
{
    public class MenuOptionsExpandableRecyclerView : ExpandableRecyclerView
    {
        public MenuOptionsExpandableRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs, 0, new MenuOptionsExpandableRecyclerViewAdapter())
        {
        }

        protected MenuOptionsExpandableRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
    }

    /// <summary>
    /// The groups of options (item template) and their options (child template); choosing an option
    /// runs the list's item click with it, choosing a group expands or collapses it.
    /// </summary>
    public class MenuOptionsExpandableRecyclerViewAdapter : BaseExpandableRecyclerViewAdapter<ParentViewHolder, MvxRecyclerViewHolder>
    {
        public MenuOptionsExpandableRecyclerViewAdapter() : this(MvxAndroidBindingContextHelpers.Current())
        {
        }

        public MenuOptionsExpandableRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        public override ParentViewHolder OnCreateParentViewHolder(ViewGroup parentViewGroup)
        {
            var bindingContext = new MvxAndroidBindingContext(parentViewGroup.Context, BindingContext.LayoutInflaterHolder);
            return new ParentViewHolder(InflateViewForHolder(parentViewGroup, ItemViewType.PARENT, bindingContext), bindingContext);
        }

        public override MvxRecyclerViewHolder OnCreateChildViewHolder(ViewGroup childViewGroup)
        {
            var bindingContext = new MvxAndroidBindingContext(childViewGroup.Context, BindingContext.LayoutInflaterHolder);
            return new MvxRecyclerViewHolder(bindingContext.BindingInflate(ChildTemplateId, childViewGroup, false), bindingContext)
            {
                Click = ItemClick,
                LongClick = ItemLongClick
            };
        }
    }
}
