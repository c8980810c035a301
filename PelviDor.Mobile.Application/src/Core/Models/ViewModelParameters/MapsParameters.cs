/*
 * Holds a services id string and one flag that defaults to false.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class MapsParameters
    {
        public string ServicesIds { get; set; }

        public bool NavigateFromMain { get; set; }
    }
}
