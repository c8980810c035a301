/*
 * A holder for the expandable routes list. A tap on the view tagged ServiceInfoLinearLayout runs
 * the mark-as-read command, with the row's data context as the argument.
 */
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.SelectableRecyclerViewComponents;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Droid.Controls.ViewHolders
{
    public class RoutesExpandableRecyclerViewHolder : SelectableViewHolder, View.IOnClickListener
    {
        /// <summary>
        /// The constructor does not set this. Taps are ignored until it is assigned from outside.
        /// </summary>
        public ICommand MarkAsReadCommand { get; set; }

        public RoutesExpandableRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            LinearLayout serviceInfoLinearLayout = itemView.FindViewWithTag("ServiceInfoLinearLayout") as LinearLayout;
            // Without the tagged layout, the holder never receives clicks.
            if (serviceInfoLinearLayout != null)
            {
                serviceInfoLinearLayout.SetOnClickListener(this);
            }
        }

        public void OnClick(View v)
        {
            // Runs the command only when an item is bound and CanExecute accepts it.
            if (MarkAsReadCommand == null)
                return;
            var data = this.DataContext;
            if (data == null)
                return;
            if (!MarkAsReadCommand.CanExecute(data))
                return;
            MarkAsReadCommand.Execute(data);
        }
    }
}
