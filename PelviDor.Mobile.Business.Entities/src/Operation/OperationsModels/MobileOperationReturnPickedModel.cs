/*
 * Return-picked payload that adds only a ReturnNumber string to ServiceMobileOperationModel.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationReturnPickedModel : ServiceMobileOperationModel
    {
        public string ReturnNumber { get; set; }
    }
}
