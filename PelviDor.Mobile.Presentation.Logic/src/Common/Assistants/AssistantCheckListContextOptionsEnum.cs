/*
 * Two checklist context options with fixed values 1 and -1. Neither is zero, so an unset value
 * matches no option.
 */
namespace PelviDor.Mobile.Presentation.Logic.Common.Assistants {
    public enum AssistantCheckListContextOptionsEnum {
        AddPhotos = 1,
        CancelAndExit = -1,
    }
}
