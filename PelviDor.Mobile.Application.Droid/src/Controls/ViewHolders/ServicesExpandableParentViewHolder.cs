using Android.Views;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Droid.Controls.ViewHolders
{
    /// <summary>
    /// Header row of a services group. A tap on the child tagged GoogleNavigationImageView runs
    /// GoogleNavigationCommand with the row's DataContext (the group); a tap elsewhere on the row
    /// expands or collapses the group.
    /// </summary>
    public class ServicesExpandableParentViewHolder : ParentViewHolder, View.IOnClickListener
    {
        public ICommand GoogleNavigationCommand { get; set; }

        public ServicesExpandableParentViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            View googleNavigationView = itemView?.FindViewWithTag("GoogleNavigationImageView");
            if (googleNavigationView != null)
            {
                googleNavigationView.SetOnClickListener(this);
            }
        }

        public void OnClick(View v)
        {
            // Nothing runs without a command, without data, or when CanExecute refuses.
            if (GoogleNavigationCommand == null)
                return;
            var data = this.DataContext;
            if (data == null)
                return;
            if (!GoogleNavigationCommand.CanExecute(data))
                return;
            GoogleNavigationCommand.Execute(data);
        }
    }
}
