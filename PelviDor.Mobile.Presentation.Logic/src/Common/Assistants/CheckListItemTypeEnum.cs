/*
 * Kinds of checklist item, by the step of the flow where each one applies. Any is 0, List is 1,
 * and BeforeDocCapture through AfterReturns number on from 2 to 8.
 */
namespace PelviDor.Mobile.Presentation.Logic.Common.Assistants {
    public enum CheckListItemTypeEnum {
        Any = 0,
        List = 1,
        BeforeDocCapture,
        AfterDocCapture,
        AfterDNI,
        AfterSigning,
        BeforeTotals,
        BeforePayment,
        AfterReturns,
        // Names the screens use for the types above.
        BeforeCapturing = BeforeDocCapture,
        /// <summary>
        /// Each alias has the same value as its target, so AfterCapturing equals AfterDocCapture,
        /// and a switch cannot list both as separate cases.
        /// </summary>
        AfterCapturing = AfterDocCapture,
        AfterCAPTURECustomer = AfterSigning,
        Payment = BeforePayment,
        ServiceReturnedCheck = AfterReturns,
    }
}
