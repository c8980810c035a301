/*
 * Holds a services id string and two boolean flags, both false unless the caller sets them.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class CorrectDirectionsParameters
    {
        public string ServicesIds { get; set; }

        public bool NavigateFromPlanRoute { get; set; }

        public bool NavigateFromSignature { get; set; }
    }
}
