/*
 * Drives an expandable list of route groups. Parent rows use the fixed default parent layout and
 * bind to the group item. Child rows use the adapter's child template and bind to each route
 * through a RoutesExpandableRecyclerViewHolder. Every child holder receives the same mark-as-read
 * command. That command forwards the clicked Route to ListViewModel's MarkItemAsReadCommand when
 * the view model is set and the command allows it, and any exception is logged instead of
 * rethrown.
 */
using PelviDor.Mobile.Application.Core.Models.Vehicle;
using PelviDor.Mobile.Application.Droid.Controls.ViewHolders;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Routes;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Plugins.Date;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Droid.Support.V7.Components.Adapters.ExpandableRecyclerView;
using JalvaNex.Libraries.Droid.Support.V7.Components.Attributes.ItemTemplateSelectors.Validation;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using MvvmCross;
using MvvmCross.Binding.Attributes;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    public class RoutesExpandableRecyclerViewAdapter : BaseExpandableRecyclerViewAdapter<ParentViewHolder, RoutesExpandableRecyclerViewHolder>
    {
        /// <summary>
        /// Set through ListViewModel; while it is null, mark-as-read clicks do nothing.
        /// </summary>
        private RoutesTypeViewModel _listViewModel;
        private ICommand _markAsReadCommand;

        public RoutesTypeViewModel ListViewModel
        {
            get { return _listViewModel; }

            set { _listViewModel = value; }
        }

        /// <summary>
        /// Built lazily on first use and then reused, so every child holder shares one command
        /// instance.
        /// </summary>
        protected virtual ICommand MarkAsReadCommand => _markAsReadCommand ?? (_markAsReadCommand = new MvxCommand<Route>(OnMarkAsRead));

        /// <summary>
        /// Falls back to the binding context MvvmCross considers current on Android.
        /// </summary>
        public RoutesExpandableRecyclerViewAdapter()
            : this(MvxAndroidBindingContextHelpers.Current())
        {
        }

        public RoutesExpandableRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
            // Turns on item selection in the base expandable adapter.
            SelectionEnabled = true;
        }

        private void OnMarkAsRead(Route clickedItem)
        {
            try
            {
                // All three checks must pass; a null route, a missing view model or a refusal from
                // CanExecute each skips the call.
                if ((clickedItem != null) && (_listViewModel != null) && _listViewModel.MarkItemAsReadCommand.CanExecute(clickedItem))
                {
                    _listViewModel.MarkItemAsReadCommand.Execute(clickedItem);
                }
            }
            catch (Exception ex)
            {
                // Logs message and stack trace at error level and swallows the exception, so a
                // failing command doesn't propagate out of the click.
                PelviDorDroidLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Error, () => ex.Message + ex.StackTrace);
            }
        }

        public override ParentViewHolder OnCreateParentViewHolder(Android.Views.ViewGroup parentViewGroup)
        {
            // Gives each holder its own binding context that shares the adapter's layout inflater
            // holder.
            var bindingContext = new MvxAndroidBindingContext(parentViewGroup.Context, BindingContext.LayoutInflaterHolder);

            return new ParentViewHolder(InflateViewForHolder(parentViewGroup, ItemViewType.PARENT, bindingContext), bindingContext);
        }

        public override RoutesExpandableRecyclerViewHolder OnCreateChildViewHolder(Android.Views.ViewGroup childViewGroup)
        {
            var bindingContext = new MvxAndroidBindingContext(childViewGroup.Context, BindingContext.LayoutInflaterHolder);

            // Hands the shared lazy command to the holder at creation, so recycled holders keep it
            // when rebound.
            return new RoutesExpandableRecyclerViewHolder(InflateViewForHolder(childViewGroup, ItemViewType.CHILD, bindingContext), bindingContext) { MarkAsReadCommand = MarkAsReadCommand };
        }

        protected override Android.Views.View InflateViewForHolder(Android.Views.ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            // Children inflate ChildTemplateId with bindings. Every other view type goes through
            // the base with itemtemplate_default_parent, whatever view type was passed.
            if (viewType == ItemViewType.CHILD)
            {
                return bindingContext.BindingInflate(ChildTemplateId, parent, false);
            }
            return base.InflateViewForHolder(parent, Resource.Layout.itemtemplate_default_parent, bindingContext);
        }

        public override void OnBindParentViewHolder(ParentViewHolder parentViewHolder, int position, IGroupItem parentListItem)
        {
            // Setting DataContext rebinds the inflated parent layout to the group item.
            parentViewHolder.DataContext = parentListItem;
        }

        public override void OnBindChildViewHolder(RoutesExpandableRecyclerViewHolder childViewHolder, int position, object childListItem)
        {
            // Setting DataContext rebinds the child layout to the route at this position.
            childViewHolder.DataContext = childListItem;
        }
    }
}
