/*
 * Extends a return picking with inline editing of the service number linked to it. Selecting
 * starts an edit by copying AssociatedServiceNumber into a separate buffer, EditableServiceNumber.
 * Accept validates and saves through PresentationContainer.ReturnPickings, then moves the buffer
 * into AssociatedServiceNumber. Cancel or losing focus discards the buffer, and delete removes the
 * stored link keyed by ServiceNumber. CanDeleteServiceNumber depends on both the edit flag and the
 * associated number, so it is re-raised whenever either one changes.
 */
using JalvaNex.Libraries.Utilities.Extensions;

using System;
using System.Linq.Expressions;
using System.Windows.Input;

using MvvmCross.Commands;

using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking;

namespace PelviDor.Mobile.Application.ViewModels.ReturnPickings
{
    public class ReturnPickingModel : ReturnPickingPresentation
    {
        // Private members
        bool _isServiceNumberEditable;
        /// <summary>
        /// Edits go here instead of AssociatedServiceNumber, so a cancelled edit never alters the
        /// saved value.
        /// </summary>
        string _editableServiceNumber;

        readonly ICommand _serviceNumberSelectedCommand;
        readonly ICommand _serviceNumberLostFocusCommand;
        readonly IMvxCommand _cancelServiceNumberCommand;
        readonly ICommand _acceptServiceNumberCommand;
        readonly ICommand _deleteServiceNumberCommand;

        // Public members
        public bool IsServiceNumberEditable
        {
            get { return _isServiceNumberEditable; }
            set
            {
                if (_isServiceNumberEditable != value)
                {
                    _isServiceNumberEditable = value;
                    RaisePropertyChanged(() => IsServiceNumberEditable);
                    // CanDeleteServiceNumber reads this flag, so its binding must be notified as
                    // well.
                    RaisePropertyChanged(() => CanDeleteServiceNumber);
                }
            }
        }

        public bool IsValidServiceNumber
        {
            // Validity is recomputed from the container on every read; the buffer setter raises it
            // so bound controls re-query.
            get { return PresentationContainer.ReturnPickings.IsValidServiceNumber(EditableServiceNumber); }
        }

        public string EditableServiceNumber
        {
            get { return _editableServiceNumber; }
            set
            {
                if (_editableServiceNumber != value)
                {
                    _editableServiceNumber = value;
                    RaisePropertyChanged(() => EditableServiceNumber);
                    RaisePropertyChanged(() => IsValidServiceNumber);
                }
            }
        }

        /// <summary>
        /// Not editing with an empty associated number gives false; starting an edit gives true
        /// even before anything is typed.
        /// </summary>
        public bool CanDeleteServiceNumber => IsServiceNumberEditable || !AssociatedServiceNumber.IsNullOrEmpty();

        /* Commands */
        public ICommand ServiceNumberSelectedCommand => _serviceNumberSelectedCommand;
        public ICommand ServiceNumberLostFocusCommand => _serviceNumberLostFocusCommand;
        public IMvxCommand CancelServiceNumberCommand => _cancelServiceNumberCommand;
        public ICommand AcceptServiceNumberCommand => _acceptServiceNumberCommand;
        public ICommand DeleteServiceNumberCommand => _deleteServiceNumberCommand;

        // Constructor
        public ReturnPickingModel()
        {
            // Each command is created once here and exposed through a read-only property.
            _serviceNumberSelectedCommand = new MvxCommand(OnServiceNumberSelected);
            _serviceNumberLostFocusCommand = new MvxCommand(OnServiceNumberLostFocus);
            _cancelServiceNumberCommand = new MvxCommand(OnCancelServiceNummber);
            _acceptServiceNumberCommand = new MvxCommand(OnAcceptServiceNumber);
            _deleteServiceNumberCommand = new MvxCommand(OnDeleteServiceNumber);
        }

        // Command handlers
        void OnServiceNumberSelected()
        {
            IsServiceNumberEditable = true;
            EditableServiceNumber = AssociatedServiceNumber;
        }

        void OnServiceNumberLostFocus()
        {
            // Losing focus behaves exactly like cancel, so typed text that was not accepted is
            // dropped.
            OnCancelServiceNummber();
        }

        void OnCancelServiceNummber()
        {
            EditableServiceNumber = "";
            IsServiceNumberEditable = false;
        }

        async void OnAcceptServiceNumber()
        {
            // Invalid input skips saving, leaves the associated number unchanged and only ends
            // editing.
            if (IsValidServiceNumber)
            {
                // The pick is saved before the associated number is updated, so the displayed
                // value changes only after the await completes.
                await PresentationContainer.ReturnPickings.AddReturnPickingAsync(ServiceNumber, EditableServiceNumber);
                AssociatedServiceNumber = EditableServiceNumber;
                // Raised explicitly because CanDeleteServiceNumber depends on the associated
                // number that was just set.
                await RaisePropertyChanged(() => CanDeleteServiceNumber);
                EditableServiceNumber = "";
            }

            IsServiceNumberEditable = false;
        }

        async void OnDeleteServiceNumber()
        {
            // Deletion is keyed by ServiceNumber; the local buffer, edit flag and associated
            // number are cleared after it completes.
            await PresentationContainer.ReturnPickings.DeletePickedReturnAsync(ServiceNumber);
            EditableServiceNumber = "";
            IsServiceNumberEditable = false;
            AssociatedServiceNumber = "";
            await RaisePropertyChanged(() => CanDeleteServiceNumber);
        }
    }
}
