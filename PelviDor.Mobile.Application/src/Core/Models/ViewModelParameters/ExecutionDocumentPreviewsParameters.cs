/*
 * Holds a single capture enum value, which stays at the enum's default when not assigned.
 */
using PelviDor.Mobile.Business.Entities.Operation.Assistants;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class ExecutionDocumentPreviewsParameters
    {
        public AssistantCaptureEnum Capture { get; set; }
    }
}
