using System;

namespace JalvaNex.Libraries.Core.Services.ApplicationContext.Model
{
    /// <summary>
    /// Parts of the contextual menu that an update concerns; values combine.
    /// </summary>
    [Flags]
    public enum ContextualMenuTypeEnum
    {
        /// <summary>No part.</summary>
        None = 0,

        /// <summary>The main menu.</summary>
        MainMenu = 1 << 0,

        /// <summary>The upper right (overflow) menu.</summary>
        UpperRight = 1 << 1,

        /// <summary>The navigation options.</summary>
        Navigation = 1 << 2,

        /// <summary>The options of the context.</summary>
        ContextOptions = 1 << 3,

        /// <summary>The advance option.</summary>
        OptionsAdvance = 1 << 4,

        /// <summary>The messages options.</summary>
        Messages = 1 << 5,

        /// <summary>The photo actions.</summary>
        PhotosActionsMenu = 1 << 6,

        /// <summary>Only the view's own contextual menu.</summary>
        ViewContextMenuOnly = 1 << 7,

        /// <summary>Only the barcode options.</summary>
        BarcodeMenuOnly = 1 << 8,

        /// <summary>The options while editing.</summary>
        ConstantEditionMode = 1 << 9,

        /// <summary>Options and commands that change while the view is shown.</summary>
        DynamicOptionsAndCommands = 1 << 10,

        /// <summary>The generic contextual menu.</summary>
        GenericContextualMenu = 1 << 11,

        /// <summary>An update the view model makes on its own.</summary>
        Implicit = 1 << 12,

        /// <summary>The options of the information data.</summary>
        InformationDataOptions = 1 << 13,

        /// <summary>The options of a long list.</summary>
        LongList = 1 << 14,

        /// <summary>The menu was shown or hidden.</summary>
        VisibilityChanged = 1 << 15,

        /// <summary>Every part.</summary>
        All = ~0
    }
}
