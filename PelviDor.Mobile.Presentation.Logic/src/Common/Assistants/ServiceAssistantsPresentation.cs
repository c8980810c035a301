/*
 * Base for assistant screens that show a check list. InitializeAsync loads the instructions for
 * the screen type given to the constructor and turns each one into a check-list item. On submit,
 * TrySubmitAsync wraps the user's list as the single parameter of the base submit.
 * AcceptChangesAsync unpacks that parameter, hands the selection to the current execution's
 * assistant and persists the execution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Operation;
using JalvaNex.Libraries.Utilities.Results;

namespace PelviDor.Mobile.Presentation.Logic.Common.Assistants
{
    public abstract class ServiceAssistantsPresentation : PresentationBase
    {
        protected string CurrentServiceTypeName
        {
            // Any service type other than Delivery shows the picking text.
            get => this.CurrentServiceType != Business.Entities.Operation.ServiceTypeEnum.Delivery ? this.TextSource.GetText("ServiceTypeEnum_Picking") : this.TextSource.GetText("ServiceTypeEnum_Delivery");
        }

        private List<ICheckListItemPresentation> _checkListItems = new List<ICheckListItemPresentation>();
        public List<ICheckListItemPresentation> CheckListItems
        {
            get => this._checkListItems;
            private set
            {
                this._checkListItems = value;
            }
        }

        private readonly ScreenEnum _screenType;
        protected ScreenEnum ScreenType
        {
            get => this._screenType;
        }

        public ServiceAssistantsPresentation(string context, ScreenEnum screenType) : base(context)
        {
            this._screenType = screenType;
        }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            var instructions = await CurrentExecution.Instance.Assistant.GetInstructionsAsync(this.ScreenType);

            List<ICheckListItemPresentation> checkListItems = new List<ICheckListItemPresentation>();

            foreach (var instruction in instructions)
            {
                ICheckListItemPresentation checkListItem = instruction.GetCheckListItem();
                checkListItems.Add(checkListItem);
            }

            // The list is swapped in whole after it is built, so the property never holds a partly
            // filled list.
            this.CheckListItems = new List<ICheckListItemPresentation>(checkListItems);
        }

        public Task TrySubmitAsync(IList<ICheckListItemPresentation> checkListItems)
        {
            // The list becomes the first and only element of the parameter array, which is the
            // shape AcceptChangesAsync reads.
            List<object> parameters = new List<object> { checkListItems };
            return this.TrySubmitAsync(parameters.ToArray());
        }

        public override async Task AcceptChangesAsync(params object[] parameters)
        {
            // parameters[0] must be a non-null IList of check-list items. Otherwise the as-cast
            // yields null and Cast throws, or enumeration fails on an element of another type.
            var checkListItems = (parameters[0] as System.Collections.IList).Cast<ICheckListItemPresentation>();

            // The selection is applied before persisting, so the saved execution includes the new
            // choices.
            CurrentExecution.Instance.Assistant.ChangeInstructionsSelection(checkListItems.GetInstructions());
            await this.PersistExecutionAsync();
        }
    }
}
