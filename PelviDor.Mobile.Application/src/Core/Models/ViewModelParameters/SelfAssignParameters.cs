/*
 * Carries an initialize mode, a service assignment type, and barcodes kept as one string rather
 * than as a list.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class SelfAssignParameters
    {
        public InitializeModeEnum Mode { get; set; }

        public ServiceAssignmentTypeEnum AssignmentType { get; set; }

        public string Barcodes { get; set; }
    }
}
