/*
 * Menu option for the ExpectedPackagesQueryCourier profile parameter that counts expected-package
 * messages. UpdateAsync sets the title, loads the messages of that type from the shared
 * MessagesList, stores their count in Counter, and then explicitly notifies IsCounterVisible.
 */
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Logic.Messaging;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.ExpectedPackagesQueryCourier)]
    public class ProfilePendingConfirmationsMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.Services;

        /// <summary>
        /// 6 sits between mark-services at 5 and regression states at 7 in Services.
        /// </summary>
        public override int Order { get; } = 6;

        public ProfilePendingConfirmationsMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override async Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_PendingConfirmations_Title");

            var messages = await (await MessagesList.Instance).GetMessagesAsync(MessageTypeEnum.ExpectedPackages);

            // Unlike the internal-messages option, the result is used without a null fallback
            // before Count is read.
            this.Counter = messages.Count;

            // IsCounterVisible is raised here too, to show or hide the badge.
            await this.RaisePropertyChanged(() => IsCounterVisible);
        }
    }
}
