/*
 * Record with no fields of its own; it carries only MobileOperationBaseModel's members.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationInvalidESNModel : MobileOperationBaseModel
    {
    }
}
