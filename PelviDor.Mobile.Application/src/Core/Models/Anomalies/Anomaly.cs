/*
 * Bindable model for an anomaly entry holding a description, a States value and a short order
 * number. Each setter compares against the stored value first and raises a change notification
 * only when the value actually differs, so assigning the same value again stays silent.
 */
using JalvaNex.Libraries.Core.Models;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;

namespace PelviDor.Mobile.Application.Core.Models.Anomalies
{
    public class Anomaly : Model
    {
        #region Fields

        private string _description;
        private States _state;
        private short _order;

        #endregion

        #region Properties

        public string Description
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

        public States State
        {
            get => _state;
            set
            {
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChanged(() => State);
                }
            }
        }

        public short Order
        {
            get => _order;
            set
            {
                if (_order != value)
                {
                    _order = value;
                    RaisePropertyChanged(() => Order);
                }
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves all fields at their defaults: a null description, the default States value and an
        /// order of zero.
        /// </summary>
        public Anomaly()
        {
        }

        #endregion
    }
}
