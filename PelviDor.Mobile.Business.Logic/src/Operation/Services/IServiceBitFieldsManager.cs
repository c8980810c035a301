/*
 * Declares asynchronous reads of per-service settings: flags for one or several services,
 * disallowed signature types, volume management, multiple-service and document capture, and
 * assistant capture definitions.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation.Services
{
    public interface IServiceBitFieldsManager
    {
        /// <summary>
        /// The field parameter is typed System.Enum, so a value of any enum type compiles here and
        /// is boxed. GetFieldValue and HasDocumentCapture return tasks despite lacking Async, so
        /// they must be awaited to get their bool.
        /// </summary>
        Task<bool> GetFieldValue(System.Enum field, IEnumerable<ServiceEntity> services);

        Task<bool> GetFieldValue(System.Enum field, ServiceEntity service);

        Task<IEnumerable<SignatureCaptureTypeEnum>> GetSignatureTypesNotAllowedAsync(IEnumerable<ServiceEntity> services);

        Task<VolumesManagementEnum> GetVolumesManagementAsync(ServiceEntity service);

        Task<bool> AllowsMultipleServicesAsync(ServiceEntity service, IServiceReturnTypes serviceReturnTypesList);

        Task<IEnumerable<AssistantCapture>> GetAssistantCaptureDefinitionsAsync(ServiceEntity service, AssistantLogic assistantLogic);

        Task<bool> HasDocumentCapture (ServiceEntity service);

        Task<bool> AllowMultipleServiceWithDocumentCapture(ServiceEntity service);
    }
}
