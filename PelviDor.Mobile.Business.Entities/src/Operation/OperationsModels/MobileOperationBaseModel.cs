/*
 * Root type that many records here derive from directly. It holds User, Franchise, TmTime and
 * TmTimeZone, all as plain strings.
 */
using JalvaNex.Libraries.Utilities.CustomAttributes;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationBaseModel
    {
        public string User { get; set; }

        public string Franchise { get; set; }

        public string TmTime { get; set; }

        public string TmTimeZone { get; set; }
    }
}
