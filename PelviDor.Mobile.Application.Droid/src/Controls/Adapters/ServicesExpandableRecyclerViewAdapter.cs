/*
 * Drives the main grouped services list. Parent rows are ServicesExpandableParentViewHolders
 * carrying a Google navigation command, and child rows are ServicesSelectableViewHolders carrying
 * a mark-as-read command. Both commands are created lazily, forward to ListViewModel's matching
 * commands and log any exception. Binding a parent hides the row with zero height when the group's
 * IsTitleVisible is false and shows it with wrap-content height otherwise. On Java finalization
 * the adapter clears bindings on its own context and on the last created parent holder, then
 * disposes that holder.
 */
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.Droid.Controls.ViewHolders;
using PelviDor.Mobile.Application.ViewModels.Main;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services.Order;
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
    public class ServicesExpandableRecyclerViewAdapter : BaseExpandableRecyclerViewAdapter<ParentViewHolder, ServicesSelectableViewHolder>
    {
        /// <summary>
        /// Keeps only the most recently created parent holder; each OnCreateParentViewHolder call
        /// overwrites it, and JavaFinalize cleans up only this one.
        /// </summary>
        private ServicesExpandableParentViewHolder _parentViewHolder;
        /// <summary>
        /// Target of both forwarded commands; set through ListViewModel.
        /// </summary>
        private MainItemFilteredListViewModel _listViewModel;
        private ICommand _markAsReadCommand;
        private ICommand _googleNavigationCommand;

        public MainItemFilteredListViewModel ListViewModel
        {
            get { return _listViewModel; }

            set { _listViewModel = value; }
        }

        /// <summary>
        /// Both commands are built once on first use and shared by every holder that receives them.
        /// </summary>
        protected virtual ICommand MarkAsReadCommand => _markAsReadCommand ?? (_markAsReadCommand = new MvxCommand<IServicePresentation>(OnMarkAsRead));
        protected virtual ICommand GoogleNavigationCommand => _googleNavigationCommand ?? (_googleNavigationCommand = new MvxCommand<ServicesGroup>(OnGoogleNavigation));

        public ServicesExpandableRecyclerViewAdapter()
            : this(MvxAndroidBindingContextHelpers.Current())
        {
        }

        public ServicesExpandableRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
            SelectionEnabled = true;
        }

        private void OnMarkAsRead(IServicePresentation clickedItem)
        {
            try
            {
                // A null item, a missing view model or a refusal from CanExecute each skips the
                // call.
                if ((clickedItem != null) && (_listViewModel != null) && _listViewModel.MarkItemAsReadCommand.CanExecute(clickedItem))
                {
                    _listViewModel.MarkItemAsReadCommand.Execute(clickedItem);
                }
            }
            catch (Exception ex)
            {
                PelviDorDroidLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Error, () => ex.Message + ex.StackTrace);
            }
        }

        private void OnGoogleNavigation(ServicesGroup servicesGroup)
        {
            try
            {
                // Only the group is checked here; any exception raised while executing the view
                // model's command is logged rather than rethrown.
                if (servicesGroup != null)
                {
                    _listViewModel.GoogleNavigationCommand.Execute(servicesGroup);
                }
            }
            catch (Exception ex)
            {
                PelviDorDroidLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Error, () => ex.Message + ex.StackTrace);
            }
        }

        public override ParentViewHolder OnCreateParentViewHolder(Android.Views.ViewGroup parentViewGroup)
        {
            var bindingContext = new MvxAndroidBindingContext(parentViewGroup.Context, BindingContext.LayoutInflaterHolder);

            _parentViewHolder = new ServicesExpandableParentViewHolder(InflateViewForHolder(parentViewGroup, ItemViewType.PARENT, bindingContext), bindingContext);
            // Assigned right after construction so the parent row's navigation action is wired
            // before it is bound.
            _parentViewHolder.GoogleNavigationCommand = GoogleNavigationCommand;

            return _parentViewHolder;
        }

        public override ServicesSelectableViewHolder OnCreateChildViewHolder(Android.Views.ViewGroup childViewGroup)
        {
            var bindingContext = new MvxAndroidBindingContext(childViewGroup.Context, BindingContext.LayoutInflaterHolder);

            // Every child holder gets the same lazy mark-as-read command.
            return new ServicesSelectableViewHolder(InflateViewForHolder(childViewGroup, ItemViewType.CHILD, bindingContext), bindingContext) { MarkAsReadCommand = MarkAsReadCommand };
        }

        protected override Android.Views.View InflateViewForHolder(Android.Views.ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            // Children inflate ChildTemplateId with bindings; every other type uses the item
            // template selector's template through the base.
            if (viewType == ItemViewType.CHILD)
            {
                return bindingContext.BindingInflate(ChildTemplateId, parent, false);
            }
            return base.InflateViewForHolder(parent, ItemTemplateSelector.ItemTemplateId, bindingContext);
        }

        public override void OnBindParentViewHolder(ParentViewHolder parentViewHolder, int position, IGroupItem parentListItem)
        {
            parentViewHolder.DataContext = parentListItem;

            // Parent items must be GroupItem<IServicePresentation>, because this cast throws
            // InvalidCastException for any other type.
            if (!((PelviDor.Mobile.Business.Logic.Common.GroupItem<IServicePresentation>)parentViewHolder.DataContext).IsTitleVisible)
            {
                // Gone plus zero height makes a hidden title take no space in the list.
                parentViewHolder.ItemView.Visibility = Android.Views.ViewStates.Gone;
                if (parentViewHolder.ItemView.LayoutParameters != null)
                {
                    parentViewHolder.ItemView.LayoutParameters.Height = 0;
                }
            }
            else
            {
                // Resets visibility and height because a recycled holder may have been hidden for
                // an earlier group.
                parentViewHolder.ItemView.Visibility = Android.Views.ViewStates.Visible;
                if (parentViewHolder.ItemView.LayoutParameters != null)
                {
                    parentViewHolder.ItemView.LayoutParameters.Height = Android.Views.ViewGroup.LayoutParams.WrapContent;
                }
            }
        }

        public override void OnBindChildViewHolder(ServicesSelectableViewHolder childViewHolder, int position, object childListItem)
        {
            childViewHolder.DataContext = childListItem;
        }

        protected override void JavaFinalize()
        {
            // Clears the adapter's own bindings if a binding context is still present.
            BindingContext?.ClearAllBindings();

            if (_parentViewHolder != null)
            {
                // Only the stored parent holder is cleaned up here; earlier parent holders are not
                // tracked.
                _parentViewHolder.BindingContext.ClearAllBindings();
                _parentViewHolder.Dispose();
            }

            // Runs the base finalization last, after the managed bindings are released.
            base.JavaFinalize();
        }
    }
}
