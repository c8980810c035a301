/*
 * Holds device-wide attributes and a per-user configuration map, creating missing containers on
 * demand so readers get usable objects even when nothing was set.
 */
using System.Collections.Generic;
using JalvaNex.Libraries.Utilities.Collections;

namespace PelviDor.Mobile.Business.Logic.Configuration
{
    public sealed class DeviceConfiguration
    {
        #region Attributes

        public AttributeList Attributes { get; set; }
        /// <summary>
        /// Unlike Attributes, never yields null: the first read stores a new empty list in
        /// Attributes.
        /// </summary>
        public AttributeList SafeAttributes
        {
            get
            {
                if (Attributes == null)
                    Attributes = new AttributeList();

                return Attributes;
            }
        }

        public IDictionary<string, UserConfiguration> Users { get; set; }

        #endregion Attributes

        #region Methods

        /// <summary>
        /// The result is never null: a missing map, a missing key or a stored null entry each gets
        /// a new UserConfiguration for userId.
        /// </summary>
        public UserConfiguration OpenUserKey(string userId)
        {
            if (Users == null)
                Users = new Dictionary<string, UserConfiguration>();

            if (!Users.ContainsKey(userId))
                Users.Add(userId, new UserConfiguration(userId));

            if (Users[userId] == null)
                Users[userId] = new UserConfiguration(userId);

            return Users[userId];
        }

        #endregion Methods
    }
}
