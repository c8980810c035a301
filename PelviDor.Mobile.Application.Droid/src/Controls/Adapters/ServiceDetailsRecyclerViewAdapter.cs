/*
 * Shows service details as an expandable list with two child layouts chosen per item.
 * GetItemViewType maps an IServicePresentation with Category "2" to the volume view type and any
 * other IServicePresentation to the default detail type. Everything else is treated as a parent.
 * OnCreateViewHolder turns parent types into listening ParentViewHolders and child types into
 * SelectableViewHolders built by CreateChildViewHolder. InflateViewForHolder then picks the layout
 * from the same view type. Selection is off.
 */
using PelviDor.Mobile.Busines.Entities.Operation;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Droid.Support.V7.Components.Adapters.ExpandableRecyclerView;
using JalvaNex.Libraries.Droid.Support.V7.Components.Attributes.ItemTemplateSelectors.Validation;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.SelectableRecyclerViewComponents;
using MvvmCross.Binding.Attributes;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    public class ServiceDetailsRecyclerViewAdapter : BaseExpandableRecyclerViewAdapter<ParentViewHolder, SelectableViewHolder>
    {
        /// <summary>
        /// Custom child view types: the volume type is 2 and the default detail type follows at 3.
        /// </summary>
        private const int ServiceDetailVolumeViewType = 2;
        private const int ServiceDetailDefaultViewType = ServiceDetailVolumeViewType + 1;

        public ServiceDetailsRecyclerViewAdapter()
            : this(MvxAndroidBindingContextHelpers.Current())
        {
        }

        public ServiceDetailsRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
            // Disables item selection in the base expandable adapter.
            SelectionEnabled = false;
        }

        protected override Android.Views.View InflateViewForHolder(Android.Views.ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            // Only the two custom types get a service detail layout. Any other type, including
            // plain CHILD and PARENT, inflates the item template selector's template through the
            // base.
            if (viewType == ServiceDetailVolumeViewType || viewType == ServiceDetailDefaultViewType)
            {
                // For example, view type 2 inflates item_service_detail_volume and view type 3
                // inflates item_service_detail.
                var templateId = viewType == ServiceDetailVolumeViewType ? Resource.Layout.item_service_detail_volume : Resource.Layout.item_service_detail;
                return bindingContext.BindingInflate(templateId, parent, false);
            }

            return base.InflateViewForHolder(parent, ItemTemplateSelector.ItemTemplateId, bindingContext);
        }

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(Android.Views.ViewGroup parent, int viewType)
        {
            if (viewType == ItemViewType.PARENT)
            {
                var parentViewHolder = OnCreateParentViewHolder(parent);
                // Registers the adapter as the holder's expand/collapse listener so taps on a
                // parent row can open or close its group.
                parentViewHolder.SetExpandCollapseListener(this);
                return parentViewHolder;
            }
            else if (viewType == ItemViewType.CHILD || viewType == ServiceDetailVolumeViewType || viewType == ServiceDetailDefaultViewType)
            {
                return CreateChildViewHolder(parent, viewType);
            }

            // Any view type outside these cases fails fast with an IllegalStateException.
            throw new Java.Lang.IllegalStateException("Incorrect ViewType found");
        }

        public override int GetItemViewType(int position)
        {
            // For example, Category "2" gives 2, while "1" or null gives 3. A non-presentation
            // item gives PARENT, so this method itself never returns ItemViewType.CHILD.
            if (GetItem(position) is IServicePresentation servicePresentation)
            {
                return servicePresentation.Category != "2"
                    ? ServiceDetailDefaultViewType
                    : ServiceDetailVolumeViewType;
            }

            return ItemViewType.PARENT;
        }

        public override void OnBindChildViewHolder(SelectableViewHolder childViewHolder, int position, object childListItem)
        {
            // Setting DataContext rebinds the child layout to the item at this position.
            childViewHolder.DataContext = childListItem;
        }

        /// <summary>
        /// Public variant that takes the view type so the inflated layout follows the item's
        /// category.
        /// </summary>
        public SelectableViewHolder CreateChildViewHolder(Android.Views.ViewGroup childViewGroup, int viewType)
        {
            var bindingContext = new MvxAndroidBindingContext(childViewGroup.Context, BindingContext.LayoutInflaterHolder);

            return new SelectableViewHolder(InflateViewForHolder(childViewGroup, viewType, bindingContext), bindingContext);
        }

        /// <summary>
        /// Override without a view type; it inflates for ItemViewType.CHILD, which takes the base
        /// template path.
        /// </summary>
        public override SelectableViewHolder OnCreateChildViewHolder(Android.Views.ViewGroup childViewGroup)
        {
            var bindingContext = new MvxAndroidBindingContext(childViewGroup.Context, BindingContext.LayoutInflaterHolder);

            return new SelectableViewHolder(InflateViewForHolder(childViewGroup, ItemViewType.CHILD, bindingContext), bindingContext);
        }

        public override ParentViewHolder OnCreateParentViewHolder(Android.Views.ViewGroup parentViewGroup)
        {
            var bindingContext = new MvxAndroidBindingContext(parentViewGroup.Context, BindingContext.LayoutInflaterHolder);

            return new ParentViewHolder(InflateViewForHolder(parentViewGroup, ItemViewType.PARENT, bindingContext), bindingContext);
        }
    }
}
