/*
 * Holds the session's configuration state: a root object with attributes, the device configuration
 * and the logged user, and a user object with an id and its own attributes. Both attribute holders
 * expose SafeAttributes, which creates and stores an empty AttributeList on first read when none
 * is set, so callers can use it without null checks.
 */
using JalvaNex.Libraries.Utilities.Collections;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Configuration;
using System;

namespace PelviDor.Mobile.Business.Logic.Configuration
{
    public sealed class PelviDorConfiguration
    {
        #region Public Properties

        /// <summary>
        /// Attributes
        /// </summary>
        public AttributeList Attributes { set; get; }

        /// <summary>
        /// On the first read with Attributes null, this assigns a new list and returns it, so later
        /// reads of Attributes see the same list; an existing list is returned as is.
        /// </summary>
        public AttributeList SafeAttributes => Attributes ?? (Attributes = new AttributeList());

        /// <summary>
        /// Current device configuration
        /// </summary>
        public DeviceConfiguration Configuration { set; get; }

        /// <summary>
        /// Logged user
        /// </summary>
        public UserConfiguration User { set; get; }

        #endregion
    }

    /// <summary>
    /// Logged user class
    /// </summary>
    public sealed class UserConfiguration
    {
        #region Public Properties

        /// <summary>
        /// User Id
        /// </summary>
        public string Id { set; get; }

        /// <summary>
        /// Attributes
        /// </summary>
        public AttributeList Attributes { set; get; }

        /// <summary>
        /// Works like the root's SafeAttributes: the list created on first access is stored back
        /// into Attributes.
        /// </summary>
        public AttributeList SafeAttributes => Attributes ?? (Attributes = new AttributeList());

        #endregion

        #region Constructors


        /// <summary>
        /// Default constructor
        /// </summary>
        public UserConfiguration()
        {
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public UserConfiguration(string userId)
        {
            // Throws ArgumentNullException for any id that IsNullOrEmpty flags; the parameterless
            // constructor instead leaves Id null.
            if (userId.IsNullOrEmpty())
                throw new ArgumentNullException(nameof(userId));

            Id = userId;
        }

        #endregion
    }
}
