using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Logic.Messaging;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ToDoListMobileView)]
    public class ProfilePendingTasksMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Tasks;

        /// <summary>
        /// 1 is first in Tasks, ahead of the late-tasks option at 2.
        /// </summary>
        public override int Order { get; } = 1;

        public ProfilePendingTasksMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override async Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_Tasks_Title");

            // The whole unfinished-task list is fetched and only its Count is kept, e.g. 5 tasks
            // gives Counter 5.
            this.Counter = (await (await MessagesList.Instance).GetUnfinishedTasksAsync()).Count;
        }
    }
}
