/*
 * Menu option for the MessageMobileView profile parameter that shows how many internal messages
 * exist. UpdateAsync sets the title first, then awaits the shared MessagesList instance and its
 * message query, and stores the count in Counter.
 */
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;
using PelviDor.Mobile.Business.Logic.Messaging;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions.Items
{
    [ProfileParameterMenuOption(ProfileParameterEnum.MessageMobileView)]
    public class ProfileInternalMessagesMenuOption : ProfileMenuOptionBase
    {
        public override ProfileParameterCategoryEnum Category { get; } = ProfileParameterCategoryEnum.InternalMessages;

        /// <summary>
        /// 1 comes before the new-messages option at 2 in the InternalMessages category.
        /// </summary>
        public override int Order { get; } = 1;

        public ProfileInternalMessagesMenuOption(string parameter)
            : base(parameter)
        {
        }

        public override async Task UpdateAsync()
        {
            Text = this.TextSource.GetText("MainMenuItemPresentation_InternalMessages_Title");

            // The outer await obtains the shared MessagesList; the inner await fetches the
            // internal-message list.
            var messages = await (await MessagesList.Instance).GetMessagesAsync(MessageTypeEnum.InternalMessages);

            // A null list gives 0, e.g. null yields Counter 0 and a hidden badge, and 4 messages
            // yield 4.
            this.Counter = messages?.Count ?? 0;
        }
    }
}
