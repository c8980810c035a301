using PelviDor.Mobile.Business.Entities.UserManagement;
using System;

namespace PelviDor.Mobile.Business.Logic.UserManagement.MenuOptions
{
    /// <summary>
    /// Binds a <see cref="ProfileMenuOptionBase"/> subclass to the profile parameter that switches it
    /// on; <see cref="MenuOptionsProviderService"/> builds one option for each attributed type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ProfileParameterMenuOptionAttribute : Attribute
    {
        /// <summary>
        /// The profile parameter whose name becomes the option's parameter.
        /// </summary>
        public ProfileParameterEnum ProfileParameter { get; }

        public ProfileParameterMenuOptionAttribute(ProfileParameterEnum profileParameter)
        {
            ProfileParameter = profileParameter;
        }
    }
}
