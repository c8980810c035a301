/*
 * Formatting helpers for the amounts and totals presentations. They turn totals into two-decimal
 * euro strings and choose localized titles or templates by service type or reimbursement type.
 * They also map shipping-cost and selection flags to an image index and a service type to a volume
 * cap. Each method reads only its receiver and the text binder passed in, and keeps no state.
 */
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Presentation.Logic.Views.Amounts
{
    internal static class ServiceAmountsExtensions
    {
        public static string GetFormattedTotalAmount(this ITotalsPresentation totalsPresentation)
        {
            // "0.00" always gives two decimals, so 12.5 becomes "12.50€". No format provider is
            // passed, so the decimal separator follows the current culture.
            return string.Format("{0:0.00}€", totalsPresentation.TotalAmount);
        }

        public static string GetFormattedTotalReembursement(this ITotalsPresentation totalsPresentation)
        {
			return string.Format("{0:0.00}€", totalsPresentation.TotalReembursement);
        }

		public static string GetFormattedTotalPayment(this ITotalsPresentation totalsPresentation)
		{
			return string.Format("{0:0.00}€", totalsPresentation.TotalPayment);
		}

		public static string GetFormattedSelectedServicesVolumes(this ITotalsPresentation totalsPresentation)
		{
			// SelectedServices comes first, then SelectedVolumes: 3 services and 7 volumes give
			// "3/7".
			return totalsPresentation.SelectedServices + "/" + totalsPresentation.SelectedVolumes;
		}

        public static string GetReembursementDescription(this ITotalsPresentation totalsPresentation, ITextLanguageBinder textSource)
        {
			// Delevery and Reexpedition share the delivery title; every other service type falls
			// through to the picking title.
			switch (totalsPresentation.ServiceType)
			{
				case ServiceTypeEnum.Delevery:
				case ServiceTypeEnum.Reexpedition:

					return textSource.GetText("ServiceAmountsView_DetailviewTotals_Title_Delivery");
			}

	        return textSource.GetText("ServiceAmountsView_DetailviewTotals_Title_Picking");;
        }


		public static string GetFormattedReembursement(this IAmountsPresentation amountsPresentation, ITextLanguageBinder textSource)
		{
			switch (amountsPresentation.ReembursementType)
			{
				case ServiceReimbursementTypeEnum.Advances:
					return string.Format(textSource.GetText("ServiceAmountsModel_AmountsPresentation_Advance"), amountsPresentation.ReembursementAbs);

				case ServiceReimbursementTypeEnum.Cash:

					// Cash is shown for every service type except Archive, which returns an empty
					// string like Unknown and unlisted types.
					if (amountsPresentation.ServiceType != ServiceTypeEnum.Archive)
						return string.Format(textSource.GetText("ServiceAmountsModel_AmountsPresentation_Reembursement"), amountsPresentation.ReembursementAbs);

					return "";

				case ServiceReimbursementTypeEnum.Unknown:

					return "";
			}

		    return "";
		}


		public static string GetFormattedServiceAmount(this IAmountsPresentation amountsPresentation, ITextLanguageBinder textSource)
		{
			if (!amountsPresentation.ShippingCostSelectable)
				return "";

			return string.Format(textSource.GetText("ServiceAmountsModel_AmountsPresentation_Portes"), amountsPresentation.ShippingCost);
		}


		public static int GetSelectedImageIndex(this IAmountsPresentation amountsPresentation)
		{
			// A row without a selectable shipping cost gets -1 whatever its Selected value.
			if (!amountsPresentation.ShippingCostSelectable)
				return -1;

			if (!amountsPresentation.Selected)
				return 0;

            return 1;
		}


		public static int GetMaxVolumesAllowed(this IAmountsPresentation amountsPresentation)
		{
			switch (amountsPresentation.ServiceType)
			{
				case ServiceTypeEnum.Delevery:
					return amountsPresentation.Volumes;

				default:
					return 999;
			}
		}
    }
}
