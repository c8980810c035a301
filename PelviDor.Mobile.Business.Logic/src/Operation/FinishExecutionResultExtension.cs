/*
 * Maps a finish-execution result to one display string by checking its members in a fixed
 * priority: the service outcomes first, then the delivery outcomes, then the case where some
 * deliveries were not done. Within each pair, the signed form wins over the photo form.
 */
using PelviDor.Mobile.Business.Entities.Operation;

using JalvaNex.Libraries.Utilities.Extensions;

using PelviDor.Mobile.Libraries.Utilities;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public static class FinishExecutionResultExtension
    {
        public static string GetText(this FinishExecutionResultEnum value)
        {
            // Example: a value carrying both FinishedWithAllServicesPhoto and
            // FinishedWithAllDeliveriesSigned returns the services photo text, because this branch
            // is tested before the delivery one.
            if (value.Has(FinishExecutionResultEnum.FinishedWithAllServicesSigned) ||
                value.Has(FinishExecutionResultEnum.FinishedWithAllServicesPhoto))

            {
                // When both signed and photo are present, the signed text is returned.
                if (value.Has(FinishExecutionResultEnum.FinishedWithAllServicesSigned))
                {
                    return FinishExecutionResultEnum.FinishedWithAllServicesSigned.GetStringVal();
                }

                return FinishExecutionResultEnum.FinishedWithAllServicesPhoto.GetStringVal();
            }

            if (value.Has(FinishExecutionResultEnum.FinishedWithAllDeliveriesSigned) ||
                value.Has(FinishExecutionResultEnum.FinishedWithAllDeliveriesPhoto))
            {
                if (value.Has(FinishExecutionResultEnum.FinishedWithAllDeliveriesSigned))
                {
                    return FinishExecutionResultEnum.FinishedWithAllDeliveriesSigned.GetStringVal();
                }
                return FinishExecutionResultEnum.FinishedWithAllDeliveriesPhoto.GetStringVal();
            }

            if (value.Has(FinishExecutionResultEnum.FinishedWithSomeDeliveriesNotDone))
                return FinishExecutionResultEnum.FinishedWithSomeDeliveriesNotDone.GetStringVal();

            // This empty string is returned when none of the five checked members is present.
            return "";
        }
    }
}
