/*
 * Derives display values for a return picking row from its IReturnPickingPresentation. One value
 * is a 0/1 picked-state image index. The other is the associated service number, or a localized
 * prompt to enter it when that number is missing or malformed.
 */
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using System.Text.RegularExpressions;

namespace PelviDor.Mobile.Presentation.Logic.Views.ReturnPicking
{
    public static class ReturnPickingExtensions
    {
        /// <summary>
        /// Returns the resource to the represented image on associated service picked according to IReturnPickingPresentation.AssociatedServicePicked.
        /// </summary>
        public static int GetAssociatedServicePickedImage(this IReturnPickingPresentation presentation)
        {
            return presentation.AssociatedServicePicked ? 1 : 0;
        }

        public static string GetFormattedAssociatedServiceNumber(this IReturnPickingPresentation presentation, ITextLanguageBinder textSource)
        {
            // Accepts exactly 13 ASCII letters or digits, grouped 5+3+3+2. The groups only
            // constrain the length: a matching value is returned unchanged, not regrouped.
            var regex = "^([0-9a-zA-Z]{5})([0-9a-zA-Z]{3})([0-9a-zA-Z]{3})([0-9a-zA-Z]{2})$";
            // A null number skips the regex and falls through to the prompt. textSource must also
            // implement IMvxLanguageBinder, because the explicit cast throws InvalidCastException
            // otherwise.
            if (presentation.AssociatedServiceNumber != null && Regex.IsMatch(presentation.AssociatedServiceNumber, regex)) return presentation.AssociatedServiceNumber;

            else return ((MvvmCross.Localization.IMvxLanguageBinder)textSource).GetText("ReturnPickingView_IntroduceServiceNumber");
        }
    }
}
