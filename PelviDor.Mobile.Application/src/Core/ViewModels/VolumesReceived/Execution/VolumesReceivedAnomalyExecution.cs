/*
 * Anomaly variant of the current-execution strategy. It keeps the inherited volume handling but
 * takes the hint, page title and barcode pattern from the navigation parameters instead of from
 * fixed texts and ServiceBarcodeLogic.
 */
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Business.Logic.Operation;
using JalvaNex.Libraries.Utilities.Extensions;
using System.Text.RegularExpressions;

namespace PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived.Execution
{
    public class VolumesReceivedAnomalyExecution : VolumesReceivedCurrentExecution
    {
        public VolumesReceivedAnomalyExecution(VolumesReceivedParameters navParameters)
            : base(navParameters) { }

        public override string GetHint()
        {
            return NavParameters.Hint;
        }

        public override string GetPageTitle()
        {
            return NavParameters.Title;
        }

        public override bool ValidateBarcode(string barcode)
        {
            // A null or empty barcode fails before the regex runs. Regex.IsMatch succeeds on a
            // match anywhere in the string unless the pattern is anchored.
            if (barcode.IsNullOrEmpty())
                return false;
            else
                return Regex.IsMatch(barcode, NavParameters.Regex);
        }
    }
}
