/*
 * Same shape as the correct-directions holder: a services id string and two boolean flags that
 * default to false.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class SolveDirectionsParameters
    {
        public string ServicesIds { get; set; }

        public bool NavigateFromPlanRoute { get; set; }

        public bool NavigateFromSignature { get; set; }
    }
}
