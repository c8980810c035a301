/*
 * A bindable latitude and longitude pair for a route way point, where each setter raises a change
 * notification only when the stored value actually differs.
 */
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.ViewModels.PlanRoute
{
    public class WayPoint : Model
    {
        #region Variables

        private double _latitud;
        private double _longitud;

        #endregion

        #region Properties

        public double Latitud
        {
            get
            {
                return _latitud;
            }
            set
            {
                // Exact double comparison: reassigning an equal value raises nothing, but NaN
                // never equals itself, so setting NaN raises every time.
                if (_latitud != value)
                {
                    _latitud = value;
                    RaisePropertyChanged(() => Latitud);
                }
            }
        }

        public double Longitud
        {
            get
            {
                return _longitud;
            }
            set
            {
                if (_longitud != value)
                {
                    _longitud = value;
                    RaisePropertyChanged(() => Longitud);
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both coordinates start at 0 until set.
        /// </summary>
        public WayPoint()
        {
        }

        #endregion
    }
}
