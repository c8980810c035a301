/*
 * Menu option for the WorkTracking profile parameter that counts overdue tasks. UpdateAsync sets
 * the title, then asks the shared MessagesList for the number of tasks overdue at the current
 * time.
 */
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Libraries.Utilities;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.WorkTracking)]
    public class ProfileLateTasksMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Tasks;

        /// <summary>
        /// 2 places it after the pending-tasks option at 1 in the Tasks category.
        /// </summary>
        public override int Order { get; } = 2;

        public ProfileLateTasksMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override async Task UpdateAsync()
        {
            // Set before the awaits, so the title is already in place if the count query fails.
            Text = this.TextSource.GetText("MainMenuItemPresentation_LateTasks_Title");

            // The time comes from the GetCurrentDateTime extension on DateTime.Now and is passed
            // as the reference point; the returned count goes straight into Counter.
            this.Counter = await (await MessagesList.Instance).GetOverdueTasksCountAsync(DateTime.Now.GetCurrentDateTime());
        }
    }
}
