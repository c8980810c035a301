/*
 * A bindable record for a receiver type that stores an identifier, a description, a sync record
 * id, a row version, an execution mode and a flag for picking the receiver from a combo. Each
 * property setter stores the new value and raises a property-changed notification through the
 * inherited Model only when the value differs, so bound views refresh once per real change.
 */
using JalvaNex.Libraries.Core.Models;
using System;

namespace PelviDor.Mobile.Business.Entities.Operation.ReceiverTypes
{
    /// <summary>
    /// Every setter below follows one rule: compare with the stored value, and assign and notify
    /// only on a difference.
    /// </summary>
    public class ReceiverType : Model
    {
        private String _id;
        public String Id
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged(() => Id);
                }
            }
        }

        private String _description;
        public String Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        private Guid _recordUID;
        public Guid RecordUID
        {
            get => _recordUID;
            set
            {
                if (_recordUID != value)
                {
                    _recordUID = value;
                    RaisePropertyChanged(() => RecordUID);
                }
            }
        }

        /// <summary>
        /// Arrays compare by reference here, so assigning a new array with the same bytes still
        /// notifies, while changing bytes inside the current array does not.
        /// </summary>
        private byte[] _rowVersion;
        public byte[] RowVersion
        {
            get => _rowVersion;
            set
            {
                if (_rowVersion != value)
                {
                    _rowVersion = value;
                    RaisePropertyChanged(() => RowVersion);
                }
            }
        }

        /// <summary>
        /// Any enum value can be stored, including undefined numeric values; the setter checks only
        /// inequality.
        /// </summary>
        private ReceiverTypeExecutionModeEnum _executionMode;
        public ReceiverTypeExecutionModeEnum ExecutionMode
        {
            get => _executionMode;
            set
            {
                if (_executionMode != value)
                {
                    _executionMode = value;
                    RaisePropertyChanged(() => ExecutionMode);
                }
            }
        }

        private Boolean _allowReceiverSelectionFromCombo;
        public Boolean AllowReceiverSelectionFromCombo
        {
            get => _allowReceiverSelectionFromCombo;
            set
            {
                if (_allowReceiverSelectionFromCombo != value)
                {
                    _allowReceiverSelectionFromCombo = value;
                    RaisePropertyChanged(() => AllowReceiverSelectionFromCombo);
                }
            }
        }
    }
}
