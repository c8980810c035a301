/*
 * One checklist item as a screen shows it: its id, order, text and type, whether it is ticked,
 * optional anomaly notes with a state parameter id, and the assistant instruction it belongs to.
 */
using PelviDor.Mobile.Business.Entities.Operation.Assistants;

namespace PelviDor.Mobile.Presentation.Logic.Common.Assistants {
    public interface ICheckListItemPresentation {
        int Id { get; set; }
        int Order { get; set; }
        string Description { get; set; }
        bool IsSelected { get; set; }
        CheckListItemTypeEnum Type { get; set; }
        string G3Code { get; set; }
        string AnomalyObservations { get; set; }
        string AnomalyObservationsStateParameterId { get; set; }
        AssistantInstruction ParentInstruction { get; set; }
    }
}
