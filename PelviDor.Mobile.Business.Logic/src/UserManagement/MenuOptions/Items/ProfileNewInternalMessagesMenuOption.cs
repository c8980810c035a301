/*
 * Menu option for the MessageMobileViewNew profile parameter that shows the count of unread
 * internal messages. UpdateAsync sets the title, then awaits the shared MessagesList and its
 * unread count and stores the result in Counter.
 */
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Logic.Messaging;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.MessageMobileViewNew)]
    public class ProfileNewInternalMessagesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.InternalMessages;

        /// <summary>
        /// 2 follows the all-messages option at 1 in InternalMessages.
        /// </summary>
        public override int Order { get; } = 2;

        public ProfileNewInternalMessagesMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override async Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_NewInternalMessages_Title");

            // Counter's setter notifies only on change, so the same unread count on repeated
            // refreshes, e.g. 3 then 3, raises nothing.
            this.Counter = await (await MessagesList.Instance).GetUnreadCountAsync(MessageTypeEnum.InternalMessages);
        }
    }
}
