/*
 * A bindable volume of a service: its service number and volume number, franchise, messenger,
 * state and receptor as strings, a date, row version, dimensions, weight and a reference. Stored
 * properties raise a change notification through the inherited Model only when the new value
 * differs. DepositState and IsAddedOutsideCourierContext are plain auto-properties without
 * notification. ServiceExecution counts a volume as deposited from DepositState alone.
 */
using PelviDor.Mobile.Business.Entities.Operation.Volumes;
using JalvaNex.Libraries.Core.Models;
using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Every setter with a backing field compares the incoming value with the stored one and only
    /// then assigns and notifies.
    /// </summary>
    public class Volume : Model
    {
        private string _serviceNumber;
        private int _number;
        private string _franchise;
        private string _messenger;
        private string _state;
        private string _receptor;
        private DateTime _date;
        private byte[] _rowVersion;
        private double _depth;
        private double _height;
        private string _reference;
        private double _weight;
        private double _width;        

        /// <summary>
        /// Links the volume to a service by number; no code here checks it against the owning
        /// ServiceExecution.
        /// </summary>
        public string ServiceNumber
        {
            get
            {
                return _serviceNumber;
            }

            set
            {
                if (_serviceNumber != value)
                {
                    _serviceNumber = value;
                    RaisePropertyChanged(() => ServiceNumber);
                }
            }
        }

        /// <summary>
        /// The volume number within its service; any integer is accepted.
        /// </summary>
        public int Number
        {
            get
            {
                return _number;
            }

            set
            {
                if (_number != value)
                {
                    _number = value;
                    RaisePropertyChanged(() => Number);
                }
            }
        }

        public string Franchise
        {
            get
            {
                return _franchise;
            }

            set
            {
                if (_franchise != value)
                {
                    _franchise = value;
                    RaisePropertyChanged(() => Franchise);
                }
            }
        }

        public string Messenger
        {
            get
            {
                return _messenger;
            }

            set
            {
                if (_messenger != value)
                {
                    _messenger = value;
                    RaisePropertyChanged(() => Messenger);
                }
            }
        }

        /// <summary>
        /// A free string, separate from DepositState; changing one never changes the other.
        /// </summary>
        public string State
        {
            get
            {
                return _state;
            }

            set
            {
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChanged(() => State);
                }
            }
        }

        public string Receptor
        {
            get
            {
                return _receptor;
            }

            set
            {
                if (_receptor != value)
                {
                    _receptor = value;
                    RaisePropertyChanged(() => Receptor);
                }
            }
        }

        /// <summary>
        /// Compared with DateTime inequality, so a value differing only in Kind notifies or not
        /// according to DateTime's own equality rules.
        /// </summary>
        public DateTime Date
        {
            get
            {
                return _date;
            }

            set
            {
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged(() => Date);
                }
            }
        }

        /// <summary>
        /// Compared by reference: a new array with equal bytes still notifies, and edits inside the
        /// current array do not.
        /// </summary>
        public byte[] RowVersion
        {
            get
            {
                return _rowVersion;
            }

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
        /// Depth, Height, Weight and Width compare doubles exactly, so any tiny difference
        /// notifies; a NaN never equals itself, so assigning NaN notifies on every assignment.
        /// </summary>
        public double Depth
        {
            get
            {
                return _depth;
            }

            set
            {
                if (_depth != value)
                {
                    _depth = value;
                    RaisePropertyChanged(() => Depth);
                }
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }

            set
            {
                if (_height != value)
                {
                    _height = value;
                    RaisePropertyChanged(() => Height);
                }
            }
        }

        /// <summary>
        /// The reference text, stored and notified like the other strings.
        /// </summary>
        public string Reference
        {
            get
            {
                return _reference;
            }

            set
            {
                if (_reference != value)
                {
                    _reference = value;
                    RaisePropertyChanged(() => Reference);
                }
            }
        }

        public double Weight
        {
            get
            {
                return _weight;
            }

            set
            {
                if (_weight != value)
                {
                    _weight = value;
                    RaisePropertyChanged(() => Weight);
                }
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }

            set
            {
                if (_width != value)
                {
                    _width = value;
                    RaisePropertyChanged(() => Width);
                }
            }
        }        

        /// <summary>
        /// Read by ServiceExecution.DepositedVolumes, where Deposited and DepositFinalized count as
        /// deposited; changing it raises no notification.
        /// </summary>
        public VolumeDepositStateEnum DepositState { get; set; }

        #region Custom properties
        /// <summary>
        /// Starts as true for every new volume unless the creator sets it to false.
        /// </summary>
        public bool IsAddedOutsideCourierContext { get; set; } = true;

        #endregion

    }
}
