/*
 * Shared base for picking assignments. Empty services default to Paquete, the barcode shows the
 * picking label, and known service numbers are checked against the allowed service types.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using ServiceTypeEnum = PelviDor.Mobile.Business.Entities.Operation.ServiceTypeEnum;

namespace PelviDor.Mobile.Business.Logic.Assignment.Pickings
{
    public abstract class AssignmentTypeBasePicking : AssignmentTypeBase
    {
        public override ServiceTypeEnum ServiceTypeForEmptyService => ServiceTypeEnum.Paquete;
        public override string BarcodeLabel => TextSource.GetText("ServiceAssignmentView_DetailviewBarcode_Label_Picking");

        public override async Task<bool> ValidateServiceTypeAsync(string serviceNumber)
        {
            var allServices = await AllServices.Instance;

            // Only a known service is type-checked, and it must be ServicioRecogidaLogistica or
            // Paquete; an unknown number returns true.
            if (allServices.Contains(serviceNumber))
            {
                var service = await allServices.GetServiceAsync(serviceNumber);
                return service.ServiceType == ServiceTypeEnum.ServicioRecogidaLogistica ||
                       service.ServiceType == ServiceTypeEnum.Paquete;
            }

            return true;
        }

    }
}
