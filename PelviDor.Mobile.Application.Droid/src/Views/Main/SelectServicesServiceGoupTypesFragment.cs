/*
 * Builds a dialog for choosing service group types and binds it to a
 * PlanRouteSelectServicesViewModel. OnCreateDialog sets the binding context, inflates a bound
 * layout holding a selectable recycler list, and wraps it in an AlertDialog whose Accept and
 * Cancel buttons run the view model's confirm and cancel commands. OnClick sends clicks to the
 * same two commands and then dismisses the dialog. The ViewModel must be a
 * PlanRouteSelectServicesViewModel before the dialog is created, because every handler casts it to
 * that type, and a context must have been passed to the constructor, or no dialog is built.
 */
namespace PelviDor.Mobile.Application.Droid.Views.Main
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using Android.Runtime;
    using Android.Support.V7.App;
    using Android.Support.V7.Widget;
    using Android.Text;
    using Android.Text.Method;
    using Android.Views;
    using Android.Views.InputMethods;
    using Android.Widget;
    using PelviDor.Mobile.Application.Droid.Controls.Utilities;
    using PelviDor.Mobile.Application.Core.ViewModels.PlanRoute;
    using MvvmCross.Droid.Support.V4;
    using MvvmCross.Platforms.Android.Binding.BindingContext;
    using JalvaNex.Libraries.Core.ViewModels;
    using PelviDor.Mobile.Application.Core.ViewModels;
    using JalvaNex.Libraries.Droid.Support.V7.Components.Controls;

    /// <summary>
    /// Fragment to handle loaded servicegroups and services
    /// </summary>
    [Activity(Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateVisible)]
    public class SelectServicesServiceGoupTypesFragment : MvxDialogFragment, View.IOnClickListener
    {
        /// <summary>
        /// Set only by the constructor that takes a context; OnCreateDialog uses it for the layout
        /// manager and the dialog builder, and builds nothing while it is null.
        /// </summary>
        private readonly Context _context;

        /// <summary>
        /// Leaves _context null, so a fragment built this way gets null back from OnCreateDialog.
        /// </summary>
        public SelectServicesServiceGoupTypesFragment() { }

        public SelectServicesServiceGoupTypesFragment(Context context)
        {
            _context = context;
        }

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // Must come before BindingInflate so the bindings declared in the layout attach to
            // this fragment's ViewModel.
            this.EnsureBindingContextIsSet();

            if (this._context != null)
            {
                // Inflated with no parent because the AlertDialog becomes the view's container
                // through SetView.
                var view = this.BindingInflate(Resource.Layout.DialogSelectServicesServicegrouptypesFragment, null);

                //RecyclerView
                var mvxSelectableRecyclerView = view.FindViewById<SelectableRecyclerView>(Resource.Id.Recycler);

                // If the layout has no Recycler view, the list keeps its default setup and the
                // dialog is still built.
                if (mvxSelectableRecyclerView != null)
                {
                    // False lets the list's size follow its contents as bound items change.
                    mvxSelectableRecyclerView.HasFixedSize = false;
                    mvxSelectableRecyclerView.SetLayoutManager(new WrappingLinearLayoutManager(_context));
                }

                //AlertDialog
                var alert = new Android.Support.V7.App.AlertDialog.Builder(_context);
                alert.SetView(view);

                if (alert != null)
                {
                    // Button captions come from the view model's text source by key, so the
                    // ViewModel must already be assigned and of this type when the dialog is
                    // created.
                    alert.SetNegativeButton(((PlanRouteSelectServicesViewModel)this.ViewModel).TextSource.GetText("Common_Cancel"), (sender, e) =>
                    {
                        this.ClickNegativeButton();
                    });
                    alert.SetPositiveButton(((PlanRouteSelectServicesViewModel)this.ViewModel).TextSource.GetText("Label_Button_Accept"), (sender, e) =>
                    {
                        this.ClickPositiveButton();
                    });
                }

                // Each button handler only runs its command; the dialog itself closes the
                // AlertDialog after a button is pressed.
                return alert.Create();
            }

            // Returned when no context was passed to the constructor.
            return null;
        }

        public void ClickNegativeButton()
        {
            ((PlanRouteSelectServicesViewModel)this.ViewModel).CancelServicesGroupTypesCommand.Execute();
        }

        public void ClickPositiveButton()
        {
            ((PlanRouteSelectServicesViewModel)this.ViewModel).ConfirmServicesGrouptypesCommand.Execute();
        }

        public void OnClick(View v)
        {
            // Only a non-null view whose id is buttonCancel cancels; a null view or any other id
            // confirms.
            if (v != null && v.Id == Resource.Id.buttonCancel)
            {
                ((PlanRouteSelectServicesViewModel)this.ViewModel).CancelServicesGroupTypesCommand.Execute();
            }
            else
            {
                ((PlanRouteSelectServicesViewModel)this.ViewModel).ConfirmServicesGrouptypesCommand.Execute();
            }
            // Runs after either command, so the dialog closes whichever path was taken.
            this.Dismiss();
        }
    }
}
