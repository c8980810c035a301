/*
 * Drives the Citibox box-opening page and three dialogs that its view model raises through
 * messages. Each open-box, problem-package or technical-support message creates a new dialog
 * fragment, hands it the page's view model and shows it on the child fragment manager. A
 * cancel-problem message dismisses the problem dialog. The dialog fragments cast their ViewModel
 * to OpenCitiboxBoxViewModel, so it must be assigned before Show. A busy dialog is built with the
 * view, dropped with it, and shown, hidden and relabeled as DepositParcelBusyMessage changes.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.ViewModels.Base;
using PelviDor.Mobile.Application.Core.ViewModels.Citibox;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using PelviDor.Mobile.Application.Droid.Views.Base;

using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Presenters.Attributes;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views.Citibox
{
    /// <summary>
    /// Asks whether to call technical support; accepting or cancelling first dismisses the dialog
    /// and then tells the view model which was chosen.
    /// </summary>
    public class CitiboxTechnicalSupportFragment : MvxDialogFragment, View.IOnClickListener, Android.Content.IDialogInterfaceOnKeyListener
    {
        private readonly Context _context;
        public CitiboxTechnicalSupportFragment(Context context)
        {
            this._context = context;
        }
        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // The binding context must exist before BindingInflate, so the layout binds to the
            // ViewModel the caller assigned.
            this.EnsureBindingContextIsSet();
            View view = this.BindingInflate(Resource.Layout.CitiboxTecSupport, null);
            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(_context);
            alertDialogBuilder.SetView(view);

            if (alertDialogBuilder != null)
            {
                alertDialogBuilder.SetPositiveButton(((OpenCitiboxBoxViewModel)this.ViewModel).TextSource.GetText("Label_Button_Accept"), (sender, e) => { this.ClickPositiveButton(); });
                alertDialogBuilder.SetNegativeButton(((OpenCitiboxBoxViewModel)this.ViewModel).TextSource.GetText("Label_Button_Cancel"), (sender, e) => { this.ClickNegativeButton(); });
            }

            AlertDialog myDialog = alertDialogBuilder.Create();
            // The key listener takes over the back key, and outside taps are blocked, so the
            // dialog closes only through its buttons or the view model.
            myDialog.SetOnKeyListener(this);
            myDialog.SetCanceledOnTouchOutside(false);
            return myDialog;
        }
        public void OnClick(View v)
        {
        }
        public void ClickPositiveButton()
        {
            this.Dismiss();
            ((OpenCitiboxBoxViewModel)this.ViewModel).CallTechnicalSupport();
        }
        public void ClickNegativeButton()
        {
            this.Dismiss();
            ((OpenCitiboxBoxViewModel)this.ViewModel).OnCancelTechnicallSupport();
        }
        /// <summary>
        /// Returns true for every key, so all key events are consumed. Only the release of the back
        /// key acts, asking the view model to close the current page once per press.
        /// </summary>
        public bool OnKey(IDialogInterface dialog, [GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back && e.Action == KeyEventActions.Up)
            {
                ((OpenCitiboxBoxViewModel)this.ViewModel).CloseCurrent();
            }
            return true;
        }
    }

    /// <summary>
    /// Shows a progress layout while the box reports a package problem. It has no buttons, and
    /// OpenCitiboxBoxView dismisses it on the cancel-problem message. Outside taps do not close it,
    /// but cancelable is left at its default.
    /// </summary>
    public class BoxProblemFragment : MvxDialogFragment
    {
        private readonly Context _context;
        public BoxProblemFragment(Context context)
        {
            this._context = context;
        }
        public override Dialog OnCreateDialog(Bundle savedState)
        {
            this.EnsureBindingContextIsSet();
            View view = this.BindingInflate(Resource.Layout.custom_progress_box_problem, null);
            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(_context);
            alertDialogBuilder.SetView(view);
            AlertDialog myDialog = alertDialogBuilder.Create();
            myDialog.SetCanceledOnTouchOutside(false);
            return myDialog;
        }
    }
    /// <summary>
    /// Tells the user the box is locked; its accept button only dismisses it and leaves the view
    /// model untouched.
    /// </summary>
    public class BoxLockFragment : MvxDialogFragment, View.IOnClickListener
    {
        private readonly Context _context;
        public BoxLockFragment(Context context)
        {
            this._context = context;
        }
        public override Dialog OnCreateDialog(Bundle savedState)
        {
            this.EnsureBindingContextIsSet();
            View view = this.BindingInflate(Resource.Layout.custom_progress_lock_box, null);
            AlertDialog.Builder alertDialogBuilder = new AlertDialog.Builder(_context);
            alertDialogBuilder.SetView(view);

            if (alertDialogBuilder != null)
                alertDialogBuilder.SetPositiveButton(((OpenCitiboxBoxViewModel)this.ViewModel).TextSource.GetText("Label_Button_Accept"), (sender, e) => { this.ClickPositiveButton(); });

            AlertDialog myDialog = alertDialogBuilder.Create();
            myDialog.SetCanceledOnTouchOutside(false);
            return myDialog;
        }
        public void OnClick(View v)
        {
            this.Dismiss();
        }
        public void ClickPositiveButton()
        {
            this.Dismiss();
        }
    }

    [MvxFragmentPresentation(
        typeof(PelviDor.Mobile.Application.ViewModels.HostViewModel),
        Resource.Id.fragment_hosted_host,
        true)]
    [Register("pelvidor.mobile.application.droid.views.Citibox.OpenCitiboxBoxView")]
    public class OpenCitiboxBoxView : PelviDorHostedFragmentView<OpenCitiboxBoxViewModel>
    {
        /// <summary>
        /// Label of the current busy dialog, kept so OnPropertyChanged can switch its text; each
        /// CreateProgressDialog call replaces it.
        /// </summary>
        private TextView _label;
        Dialog _depositParcelBusyIndicator;
        protected Dialog DepositParcelBusyIndicator => _depositParcelBusyIndicator;
        /// <summary>
        /// Each field holds the most recently created dialog fragment of its kind; each new message
        /// replaces the reference with a new instance.
        /// </summary>
        private BoxLockFragment _boxLockFragment;
        private BoxProblemFragment _boxProblemFragment;
        private CitiboxTechnicalSupportFragment _citiboxTechnicalSupportFragment;
        public ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

        public Dialog CreateProgressDialog()
        {
            View layout = LayoutInflater.From(Activity).Inflate(Resource.Layout.custom_progress_dialog, null);

            var progressView = layout.FindViewById<ProgressBar>(Resource.Id.progressView);
            progressView.SetBackgroundColor(Color.Transparent);

            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);

            builder.SetTitle("");
            builder.SetView(layout);
            // Not cancelable, so back and outside taps leave it open; the cancel button asks the
            // view model to cancel the deposit.
            builder.SetCancelable(false);
            builder.SetNegativeButton(TextSource.GetText("Label_Button_Cancel"), ButtonCancelDialogClick);

            _label = layout.FindViewById<TextView>(Resource.Id.txtCustomProgress);
            if (_label is object)
                _label.Text = TextSource.GetText("Label_item_RequestNewMailBox");

            var dialog = builder.Create();
            return dialog;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Built once per view; OnDestroyView dismisses and clears it, so the next view builds
            // its own.
            if (_depositParcelBusyIndicator == null)
                _depositParcelBusyIndicator = CreateProgressDialog();

            return view;
        }

        public override void OnDestroyView()
        {
            _depositParcelBusyIndicator?.Dismiss();
            _depositParcelBusyIndicator = null;
            base.OnDestroyView();
        }

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            // The cancel message is subscribed within the view model's context, while the Citibox
            // messages below are not.
            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, TypedViewModel.ViewModelContext);

            SubscribeEvent<NotificationCitiboxOpenBoxMessage>(OnOpenBox);
            SubscribeEvent<NotificationCitiboxProblemPackage>(OnBoxProblemPackage);
            SubscribeEvent<NotificationCitiboxTechnicalSupport>(OnCitiboxTechnicalSupport);

            SubscribeEvent<NotificationCancelCitiboxProblemPackageMessage>(OnCancelCitiboxProblemPackageAsync);
        }

        Task OnCitiboxTechnicalSupport(NotificationCitiboxTechnicalSupport msg)

        {
            // Created with this fragment's Context and view model, and shown as a child so it
            // belongs to this page.
            _citiboxTechnicalSupportFragment = new CitiboxTechnicalSupportFragment(this.Context);
            _citiboxTechnicalSupportFragment.ViewModel = TypedViewModel;
            _citiboxTechnicalSupportFragment.Show(ChildFragmentManager, "Support");
            // Task.FromResult gives an already completed task, since showing the dialog is
            // synchronous.
            return Task.FromResult(true);
        }

        Task OnOpenBox(NotificationCitiboxOpenBoxMessage msg)

        {
            _boxLockFragment = new BoxLockFragment(this.Context);
            _boxLockFragment.ViewModel = TypedViewModel;
            _boxLockFragment.Show(ChildFragmentManager, "BoxLock");
            return Task.FromResult(true);
        }

        Task OnBoxProblemPackage(NotificationCitiboxProblemPackage msg)

        {
            _boxProblemFragment = new BoxProblemFragment(this.Context);
            _boxProblemFragment.ViewModel = TypedViewModel;
            _boxProblemFragment.Show(ChildFragmentManager, "BoxProblem");
            return Task.FromResult(true);
        }
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            if (e.PropertyName == nameof(CourierBaseViewModel.DepositParcelBusyMessage))
            {
                if (_label is object)
                {
                    // This one message value switches the label to the processing text; every
                    // other value, the empty string included, restores the request text.
                    if (TypedViewModel.DepositParcelBusyMessage == "DepositParcelCLosedDoorProblem")
                    {
                        _label.Text = TextSource.GetText("Message_Busy_Processing");
                    }
                    else
                    {
                        _label.Text = TextSource.GetText("Label_item_RequestNewMailBox");
                    }
                }

                // After the label is set, the dialog is shown for any message other than the empty
                // string and hidden otherwise, unless the activity is finishing.
                if (!Activity.IsFinishing)
                {
                    if (DepositParcelBusyIndicator != null && TypedViewModel.DepositParcelBusyMessage != string.Empty)
                        DepositParcelBusyIndicator.Show();
                    else
                        DepositParcelBusyIndicator?.Hide();
                }
            }
        }

        void ButtonCancelDialogClick(object sender, EventArgs e)
        {
            TypedViewModel.CancelDepositParcel();
        }

        Task OnCancelCitiboxProblemPackageAsync(NotificationCancelCitiboxProblemPackageMessage msg)
        {
            // Only the most recently created problem dialog is dismissed; nothing happens when
            // none has been shown.
            if (_boxProblemFragment is object)
                _boxProblemFragment.Dismiss();
            return Task.FromResult(true);
        }
    }
}
