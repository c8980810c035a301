using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Business.Entities.UserManagement;

namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// A messenger of the franchise that can sign a manifest, as the messenger picker lists it.
    /// The empty one stands for "no messenger chosen" and carries the picker's hint as its text.
    /// </summary>
    public class ManifestUser
    {
        /// <summary>
        /// The messenger's user id: the five characters after the franchise's five in the user
        /// name ("12345" in "0001012345").
        /// </summary>
        public string UserId { get; }

        public string Description { get; set; }

        public ManifestUser()
        {
            UserId = string.Empty;
            Description = Mvx.IoCProvider.Resolve<ITextLanguageBinder>().GetText("Label_item_ChooseMessenger");
        }

        public ManifestUser(Credentials credentials)
        {
            string username = credentials.Username ?? string.Empty;
            UserId = username.Length >= 10 ? username.Substring(5, 5) : username;
            Description = credentials.Names;
        }

        public override string ToString() => Description;
    }
}
