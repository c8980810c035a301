/*
 * Holds service-related constants: one int order value, string codes that pair V_RECEPTOR values
 * with G3CODE strings, and final states and read-type contexts. Being const, these values are
 * compiled into callers.
 */
namespace PelviDor.Mobile.Business.Logic.Operation.Services
{
    public static class ServicesConstants
    {
        public const int NewServicesOrder = -1;

        public const string DEPOSITED_IN_FRANCHISE_V_RECEPTOR = "62";

        public const string DEPOSITED_IN_FRANCHISE_G3CODE = "OE0062";

        public const string EDP_DEPOSITED_IN_POINTCORNER_V_RECEPTOR = "70";

        public const string EDP_DEPOSITED_IN_POINTCORNER_G3CODE = "OE0102";

        /// <summary>
        /// EDP and EAP share the V_RECEPTOR value 70 but differ in G3CODE, so 70 alone cannot tell
        /// them apart.
        /// </summary>
        public const string EAP_DEPOSITED_IN_POINTCORNER_V_RECEPTOR = "70";

        public const string EAP_DEPOSITED_IN_POINTCORNER_G3CODE = "OE0601";

        public const string RAP_DEPOSITED_IN_POINTCORNER_V_RECEPTOR = "48";

        public const string RAP_DEPOSITED_IN_POINTCORNER_G3CODE = "OR0601";

        public const string PickedInPlatformFinalState = "72";

        public const string AutoAssignedDeliveryFinalState = "16";

        public const string PARTIAL_DELIVERY_G3CODE = "AE0599";

        public const string READ_TYPE_NOTIFICATION_CONTEXT = "TN";

        public const string READ_TYPE_ITEM_CONTEXT = "TI";
    }
}
