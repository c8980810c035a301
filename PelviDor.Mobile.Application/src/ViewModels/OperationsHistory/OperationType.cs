/*
 * Bindable pair of an operation type value and its display description. Each property raises a
 * change notification only when the assigned value differs.
 */
using JalvaNex.Libraries.Core.Models;
using PelviDor.Mobile.Business.Entities.Sync;

namespace PelviDor.Mobile.Application.ViewModels.OperationsHistory
{
    public class OperationType : Model
    {
        private OperationTypeEnum _type;
        public OperationTypeEnum Type
        {
            get => _type;
            set
            {
                if(_type != value)
                {
                    _type = value;
                    RaisePropertyChanged(() => Type);
                }
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                // Strings compare by value here, so assigning equal text raises nothing.
                if(_description != value)
                {
                    _description = value;
                    RaisePropertyChanged(() => Description);
                }
            }
        }
    }
}
