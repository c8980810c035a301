/*
 * Row view holder for a selectable services list that runs MarkAsReadCommand with the row's data
 * context when the row is tapped. Taps arrive three ways: a click on the tagged service info
 * layout, click and touch events on the nested recycler, and the item touch listener this holder
 * registers on that recycler. Every path ends in ExecuteCommand, which checks the command, the
 * data context and CanExecute before running.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.SelectableRecyclerViewComponents;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using System;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Droid.Controls.ViewHolders
{
    public class ServicesSelectableViewHolder : SelectableViewHolder, View.IOnClickListener, RecyclerView.IOnItemTouchListener
    {
        public ICommand MarkAsReadCommand { get; set; }

        public ServicesSelectableViewHolder(View itemView, IMvxAndroidBindingContext context)
                : base(itemView, context)
            {
                // Subscribe to Click event
                LinearLayout serviceLayout = itemView.FindViewWithTag("ServiceInfoLinearLayout") as LinearLayout;

                if (serviceLayout != null)
                {
                    serviceLayout.SetOnClickListener(this);
                }

                // Views are found by tag, so a layout without these tags simply gets no handlers.
                MvxRecyclerView mvxRecycler = itemView.FindViewWithTag("aditionalInfoListRecyclerView") as MvxRecyclerView;

                if (mvxRecycler != null)
                {
                    mvxRecycler.AddOnItemTouchListener(this);
                    // The recycler receives the command held at construction time; assigning
                    // MarkAsReadCommand later does not update these two properties.
                    mvxRecycler.ItemClick = MarkAsReadCommand;
                    mvxRecycler.ItemLongClick = MarkAsReadCommand;
                    mvxRecycler.Click += ServiceInfoRecyclerView_Click;
                    mvxRecycler.Touch += ServiceInfoRecyclerView_Touch;
                }
            }

            private void ServiceInfoRecyclerView_Touch(object sender, View.TouchEventArgs e)
            {
                if (e.Event != null && e.Event.ActionMasked == MotionEventActions.Up)
                {
                    ExecuteCommand();
                }
            }

            private void ServiceInfoRecyclerView_Click(object sender, EventArgs e)
            {
                ExecuteCommand();
            }

            public void OnClick(View v)
            {
                ExecuteCommand();
            }

            /// <summary>
            /// Returning true claims every touch sequence on the nested recycler, so its own items
            /// do not receive it and OnTouchEvent handles the gesture instead.
            /// </summary>
            public bool OnInterceptTouchEvent(RecyclerView recyclerView, MotionEvent @event)
            {
                return true;
            }

            public void OnRequestDisallowInterceptTouchEvent(bool disallow)
            {
            }

            public void OnTouchEvent(RecyclerView recyclerView, MotionEvent @event)
            {
                // Only the finger-up action counts, so a press and release triggers the command
                // once through this path.
                if (@event != null && @event.ActionMasked == MotionEventActions.Up)
                {
                    ExecuteCommand();
                }
            }

            public void ExecuteCommand()
            {
                // Each guard returns quietly, so a tap with no command, no bound item or a refused
                // CanExecute does nothing.
                if (MarkAsReadCommand == null) return;

                object dataContext = DataContext;
                if (dataContext == null) return;

                if (!MarkAsReadCommand.CanExecute(dataContext)) return;

                MarkAsReadCommand.Execute(dataContext);
            }
    }
}
