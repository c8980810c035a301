/*
 * Converts between assistant instructions from the business layer and the check-list items shown
 * on screen, in both directions. GetCheckListItem builds a display item from an instruction and
 * uses GetCheckListItemType to sort the instruction's step into a check-list category.
 * GetInstructions turns displayed items back into instructions that carry only the id and the
 * selection state.
 */
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using MvvmCross;

namespace PelviDor.Mobile.Presentation.Logic.Common.Assistants
{
    public static class AssistantsExtensions
    {
        public static IEnumerable<AssistantInstruction> GetInstructions(this IEnumerable<ICheckListItemPresentation> checkListItems)
        {
            // A null sequence gives an empty list rather than null, so callers can enumerate the
            // result without a check.
            if (checkListItems == null)
            {
                return new List<AssistantInstruction>();
            }

            List<AssistantInstruction> instructions = new List<AssistantInstruction>();

            foreach (ICheckListItemPresentation item in checkListItems)
            {
                // Only Id and IsSelected are copied, and description, order and the other fields
                // stay at their defaults, so the result describes a selection and nothing more.
                instructions.Add(new AssistantInstruction()
                {
                    Id = item.Id,
                    IsSelected = item.IsSelected
                });
            }

            return instructions;
        }

        public static ICheckListItemPresentation GetCheckListItem(this AssistantInstruction instruction)
        {
            // The item comes from the MvvmCross container, so its concrete type is whatever is
            // registered for ICheckListItemPresentation.
            var checkListItem = Mvx.IoCProvider.Resolve<ICheckListItemPresentation>();

            checkListItem.Id = instruction.Id;
            checkListItem.Description = instruction.Description;
            checkListItem.Order = instruction.Order;
            checkListItem.IsSelected = instruction.IsSelected;
            checkListItem.G3Code = instruction.G3Code;
            checkListItem.AnomalyObservations = instruction.AnomalyObservations;
            checkListItem.AnomalyObservationsStateParameterId = instruction.AnomalyObservationsStateParameterId;
            // Keeps a reference back to the source instruction, so the item can still reach it
            // after the copied values are edited.
            checkListItem.ParentInstruction = instruction;
            checkListItem.Type = GetCheckListItemType(instruction.Step);

            return checkListItem;
        }

        /// <summary>
        /// Several steps share one category: for example, ScanDocument, Signing and Summary all
        /// give BeforeDocCapture, and the three printing and capture steps all give
        /// AfterDocCapture.
        /// </summary>
        public static CheckListItemTypeEnum GetCheckListItemType(this StepEnum step)
        {
            switch (step)
            {
                case StepEnum.Any:
                    return CheckListItemTypeEnum.Any;

                case StepEnum.List:
                    return CheckListItemTypeEnum.List;

                case StepEnum.ScanDocument:
                case StepEnum.Signing:
                case StepEnum.Summary:
                    return CheckListItemTypeEnum.BeforeDocCapture;

                case StepEnum.PrintingSomeDocuments:
                case StepEnum.PrintingAllDocuments:
                case StepEnum.CaptureDocument:
                    return CheckListItemTypeEnum.AfterDocCapture;

                case StepEnum.ScanDNI:
                    return CheckListItemTypeEnum.AfterDNI;

                case StepEnum.ReturnsAndExpenses:
                    return CheckListItemTypeEnum.AfterSigning;

                case StepEnum.Totals:
                    return CheckListItemTypeEnum.BeforeTotals;

                case StepEnum.Payment:
                    return CheckListItemTypeEnum.BeforePayment;

                case StepEnum.AdvanceShippingBankDraftReported:
                    return CheckListItemTypeEnum.AfterReturns;
                // Any step not listed above falls into AfterSigning, the same category as
                // ReturnsAndExpenses.
                default:
                    return CheckListItemTypeEnum.AfterSigning;
            }
        }

    }
}
