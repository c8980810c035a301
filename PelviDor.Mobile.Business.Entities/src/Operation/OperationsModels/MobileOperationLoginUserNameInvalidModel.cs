/*
 * Empty subtype of ServiceMobileOperationModel; it carries only inherited members and serves as a
 * distinct type.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationLoginUserNameInvalidModel : ServiceMobileOperationModel
    {
    }
}
