using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
    /// <summary>
    /// An enum containing the different anomalies detail item types
    /// </summary>
    public enum ALVIVODetailItemTypeEnum
    {
        /// <summary>
        /// Text input
        /// </summary>
        Text,

        /// <summary>
        /// Boolean input
        /// </summary>
        Bool,

        /// <summary>
        /// Image input list
        /// </summary>
        PhotoList,

        /// <summary>
        /// Integer input
        /// </summary>
        Int,

        /// <summary>
        /// Date and Time input
        /// </summary>
        Date,

        /// <summary>
        /// List input
        /// </summary>
        List,

        /// <summary>
        /// Choose Signatures input
        /// </summary>
        Proof,

        /// <summary>
        /// Action selection input
        /// </summary>
        Behaviour,

        /// <summary>
        /// Barcode input
        /// </summary>
        BarcodeList,

        /// <summary>
        /// Point selection input
        /// </summary>
        PointList,

        /// <summary>
        /// PackageList input
        /// </summary>
        PackageList,

        /// <summary>
        /// MultiselectList input
        /// </summary>
        MultiSelectList,

        /// <summary>
        /// Hyperlink input
        /// </summary>
        Hyperlink,

        /// <summary>
        /// Coordinates input
        /// </summary>
        Coordinates,

        /// <summary>
        /// Barcode input (a single code)
        /// </summary>
        Barcode,

        /// <summary>
        /// Received volumes input: the package list
        /// </summary>
        VolumesReceived = PackageList,

        /// <summary>
        /// Date and Time input
        /// </summary>
        Datetime = Date,

        /// <summary>
        /// Text input
        /// </summary>
        String = Text,

        /// <summary>
        /// Boolean input
        /// </summary>
        Boolean = Bool
    }
}
