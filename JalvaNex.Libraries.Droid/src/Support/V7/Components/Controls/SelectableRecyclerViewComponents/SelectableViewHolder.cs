// JalvaNex.Libraries.Droid, written for this project from its callers: the holders of lists whose
// items can be selected, and the manager that makes them.
using System;
using Android.Runtime;
using Android.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace JalvaNex.Libraries.Droid.Support.V7.Components.Controls.SelectableRecyclerViewComponents
{
    /// <summary>The holder of an item that can be selected (its view shows the selection; a checkable view is checked).</summary>
    public class SelectableViewHolder : MvxRecyclerViewHolder
    {
        private bool _isSelected;

        public SelectableViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }

        protected SelectableViewHolder(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                if (ItemView != null)
                {
                    ItemView.Selected = value;
                    if (ItemView is Android.Widget.ICheckable checkable)
                    {
                        checkable.Checked = value;
                    }
                }
            }
        }

        public override void OnViewRecycled()
        {
            IsSelected = false;
            base.OnViewRecycled();
        }
    }

    /// <summary>Makes the holders of a selectable list (an app's manager makes its own holder type).</summary>
    public class SelectableViewHolderManager
    {
        public virtual SelectableViewHolder CreateNewHolder(View itemView, IMvxAndroidBindingContext context)
        {
            return new SelectableViewHolder(itemView, context);
        }
    }
}
