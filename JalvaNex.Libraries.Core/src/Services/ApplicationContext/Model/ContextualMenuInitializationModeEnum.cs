namespace JalvaNex.Libraries.Core.Services.ApplicationContext.Model
{
    /// <summary>
    /// How a view model sets up its contextual menu.
    /// </summary>
    public enum ContextualMenuInitializationModeEnum
    {
        /// <summary>The view model has no contextual menu of its own.</summary>
        None,

        /// <summary>The menu is built when the view model is initialized.</summary>
        Auto,

        /// <summary>The menu is built when the view model is navigated to.</summary>
        OnNavigation,

        /// <summary>The menu of the current application context is reused.</summary>
        ReuseExisting,

        /// <summary>The menu of the current application context is cleared.</summary>
        Clear,

        /// <summary>The view model builds its menu itself, when it decides to.</summary>
        Controlled,

        /// <summary>A new menu is built each time, replacing the current one.</summary>
        AlwaysUseAnewThatCurrentOrDefault,

        /// <summary>The menu is built at initialization and its commands are updated when the barcode text changes.</summary>
        UpdateCommandsOnTextBarcodeChanged
    }
}
