/*
 * Represents one filter field for services. It carries the filter kind, fixed at construction, a
 * bindable Value, a Label looked up from the text source using the kind's string value, and an
 * IsDateType flag that is set when the kind is OpeningTime.
 */
using System.Linq.Expressions;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.Main
{
    public class ServiceFieldFilter:Model
    {
        #region Fields
        private string _value;
        private readonly ServiceFieldFilterEnum _fieldFilterType;
        private bool _isDateType;
        #endregion

        #region Properties

        public string Value
        {
            get => _value;
            set
            {
                if(_value != value)
                {
                    _value = value;
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        /// <summary>
        /// Computed on each read and never raised as changed, so it follows the text source only
        /// when a binding reads it again.
        /// </summary>
        public string Label => TextSource.GetText(_fieldFilterType.GetStringVal());

        public ServiceFieldFilterEnum FieldFilterType => _fieldFilterType;

        public bool IsDateType
        {
            get => _isDateType;
            set
            {
                if (_isDateType != value)
                {
                    _isDateType = value;
                    RaisePropertyChanged(()=>IsDateType);
                }
            }
        }
        #endregion

        #region Constructor
        public ServiceFieldFilter(ServiceFieldFilterEnum fieldFilterType)
        {
            // Set through the property, so a change event fires during construction only for
            // OpeningTime, because the flag starts false and every other kind leaves it false.
            IsDateType = fieldFilterType == ServiceFieldFilterEnum.OpeningTime;
            _fieldFilterType = fieldFilterType;
        }
        #endregion
    }
}
