/*
 * Declares receiver types chosen by forDeliveryType, either all matching types or one default, and
 * is IAsyncLoadable.
 */
using PelviDor.Mobile.Business.Entities.Operation.ReceiverTypes;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public interface IReceiverTypes : IAsyncLoadable
    {
        ReceiverType GetDefaultReceiverType(bool forDeliveryType);

        IEnumerable<ReceiverType> GetReceiverTypes(bool forDeliveryType);
    }
}
