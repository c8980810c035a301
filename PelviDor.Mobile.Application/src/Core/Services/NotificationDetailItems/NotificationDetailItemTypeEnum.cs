using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.Services.NotificationDetailItems
{
    /// <summary>
    /// An enum containing the different notifications detail item types
    /// </summary>
    public enum NotificationDetailItemTypeEnum
    {
        /// <summary>
        /// Text input
        /// </summary>
        Text,

        /// <summary>
        /// List input
        /// </summary>
        List,

        /// <summary>
        /// Boolean input
        /// </summary>
        Bool,

        /// <summary>
        /// Contract terms input
        /// </summary>
        ContractTerms,

        /// <summary>
        /// Signature pad input
        /// </summary>
        SignaturePad,

        /// <summary>
        /// Capture image input
        /// </summary>
        CaptureImage
    }
}
