/*
 * Holds one service assignment's editable state for code that listens for property changes: the
 * type, pick and operation enums, service number, franchise, barcode list, volume counts, notes
 * and a GUID. Each setter stores a new value and calls the base Model's RaisePropertyChanged only
 * when the value actually differs. The constructor seeds text and list defaults through those same
 * setters. Clone builds a copy whose barcode list is separate from the original's.
 */
namespace PelviDor.Mobile.Business.Entities.Operation
{
    using System;
    using System.Collections.Generic;
    using JalvaNex.Libraries.Core.Models;

    public class ServiceAssignment : Model
    {
        #region Miembros privados

        private ServiceAssignmentTypeEnum _assignmentType;
        private ServicePickTypeEnum _pickType;
        private ServiceAssignmentOperationEnum _assingmentOperation;
        private string _serviceNumber;
        private string _franchise;
        /// <summary>
        /// Backing list for Barcodes; the setter only sees whole-list replacement, so adding or
        /// removing items in place raises no notification.
        /// </summary>
        private List<string> _barcodes;
        private int _assignedVolumes;
        private int _totalVolumes;
        private string _notes;
        private Guid _id;

        #endregion

        #region Miembros públicos

        public ServiceAssignmentTypeEnum AssignmentType
        {
            get
            {
                return this._assignmentType;
            }
            set
            {
                // The equality guard keeps a repeat assignment of the current value silent, so
                // listeners are not re-notified when nothing changed.
                if (this._assignmentType != value)
                {
                    this._assignmentType = value;

                    this.RaisePropertyChanged(() => this.AssignmentType);
                }
            }
        }

        public ServicePickTypeEnum PickType
        {
            get
            {
                return this._pickType;
            }
            set
            {
                if (this._pickType != value)
                {
                    this._pickType = value;

                    this.RaisePropertyChanged(() => this.PickType);
                }
            }
        } 

        public ServiceAssignmentOperationEnum AssingmentOperation
        {
            get
            {
                return this._assingmentOperation;
            }
            set
            {
                if (this._assingmentOperation != value)
                {
                    this._assingmentOperation = value;

                    this.RaisePropertyChanged(() => this.AssingmentOperation);
                }
            }
        }

        public string ServiceNumber
        {
            get
            {
                return this._serviceNumber;
            }
            set
            {
                // String != compares text, so setting an equal but distinct string instance raises
                // nothing.
                if (this._serviceNumber != value)
                {
                    this._serviceNumber = value;

                    this.RaisePropertyChanged(() => this.ServiceNumber);
                }
            }
        }

        public string Franchise
        {
            get
            {
                return this._franchise;
            }
            set
            {
                if (this._franchise != value)
                {
                    this._franchise = value;

                    this.RaisePropertyChanged(() => this.Franchise);
                }
            }
        }

        public List<string> Barcodes
        {
            get
            {
                return this._barcodes;
            }
            set
            {
                // List comparison is by reference: a different list with identical contents still
                // counts as a change and raises.
                if (this._barcodes != value)
                {
                    this._barcodes = value;

                    this.RaisePropertyChanged(() => this.Barcodes);
                }
            }
        }

        public int AssignedVolumes
        {
            get
            {
                return this._assignedVolumes;
            }
            set
            {
                if (this._assignedVolumes != value)
                {
                    this._assignedVolumes = value;

                    this.RaisePropertyChanged(() => this.AssignedVolumes);
                }
            }
        }

        public int TotalVolumes
        {
            get
            {
                return this._totalVolumes;
            }
            set
            {
                if (this._totalVolumes != value)
                {
                    this._totalVolumes = value;

                    this.RaisePropertyChanged(() => this.TotalVolumes);
                }
            }
        }

        public string Notes
        {
            get
            {
                return this._notes;
            }
            set
            {
                if (this._notes != value)
                {
                    this._notes = value;

                    this.RaisePropertyChanged(() => this.Notes);
                }
            }
        }

        public Guid Id
        {
            get
            {
                return this._id;
            }
            set
            {
                if (this._id != value)
                {
                    this._id = value;

                    this.RaisePropertyChanged(() => this.Id);
                }
            }
        }

        #endregion

        #region Constructores públicos

        /// <summary>
        /// Defaults go through the setters, so Notes, ServiceNumber, Franchise and Barcodes each
        /// raise a notification during construction, while AssignedVolumes = 0 matches the int
        /// default and stays silent. TotalVolumes, Id and the enums keep their type defaults of 0,
        /// Guid.Empty and the zero enum value.
        /// </summary>
        public ServiceAssignment()
        {
            this.Notes = "";
            this.ServiceNumber = "";
            this.Franchise = "00000";
            this.AssignedVolumes = 0;
            // Clone copies this list with the List<string> constructor, which rejects null, so
            // Barcodes must still hold a list when Clone runs.
            this.Barcodes = new List<string>();
        }

        #endregion

        #region Métodos públicos

        public ServiceAssignment Clone()
        {
            // Copies every property, including Id, so the clone carries the same identity. Only
            // Barcodes gets a fresh list, while the strings are immutable and can be shared. The
            // initializer runs after the constructor, so it overwrites the constructor's defaults.
            ServiceAssignment clone = new ServiceAssignment()

            {
                AssignedVolumes = this.AssignedVolumes,
                AssignmentType = this.AssignmentType,
                AssingmentOperation = this.AssingmentOperation,
                Barcodes = new List<string>(this.Barcodes),
                Franchise = this.Franchise,
                Id = this.Id,
                Notes = this.Notes,
                PickType = this.PickType,
                ServiceNumber = this.ServiceNumber,
                TotalVolumes = this.TotalVolumes,
            };

            return clone;
        }

        #endregion
    }
}
