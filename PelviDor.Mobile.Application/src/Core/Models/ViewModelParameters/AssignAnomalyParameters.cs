/*
 * A plain settable bag holding a delivery flag, service number text and a volume count, none of
 * them validated.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class AssignAnomalyParameters
    {
        #region Properties

        public bool IsDelivery { get; set; }

        public string ServicesNumbers { get; set; }

        public int CountVolumes { get; set; }

        public string ServiceNumber { get; set; }

        #endregion
    }
}
