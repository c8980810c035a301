namespace JalvaNex.Libraries.Core.Services.Navigation
{
    /// <summary>
    /// How a navigation changes the stack of shown views. The value travels to the presenter in
    /// the presentation values under the key <see cref="NavigationStackModeExtensions.PresentationKey"/>.
    /// </summary>
    public enum NavigationStackModeEnum
    {
        /// <summary>
        /// The new view is pushed on top of the current ones.
        /// </summary>
        Add,

        /// <summary>
        /// The new view is shown as a child of the current one.
        /// </summary>
        Child,

        /// <summary>
        /// The stack is cleared and the new view is the only one.
        /// </summary>
        Clear,

        /// <summary>
        /// The stack is cleared before the new view is pushed.
        /// </summary>
        ClearBeforePush,

        /// <summary>
        /// Everything above the first view is cleared before the new view is pushed.
        /// </summary>
        ClearFirst,

        /// <summary>
        /// The whole stack is cleared.
        /// </summary>
        ClearStack,

        /// <summary>
        /// The new view is shown without changing the stack.
        /// </summary>
        DontModifyNavigationStack,

        /// <summary>
        /// The new view becomes the first one of the stack.
        /// </summary>
        First,

        /// <summary>
        /// The new view becomes a new root.
        /// </summary>
        NEW_ROOT,

        /// <summary>
        /// The stack goes back to its oldest root before the new view is shown.
        /// </summary>
        OLDEST_ROOT,

        /// <summary>
        /// The new view replaces the current one.
        /// </summary>
        Replace,

        /// <summary>
        /// The stack is reset to the new view.
        /// </summary>
        Reset,

        /// <summary>
        /// The new view becomes the root of the stack.
        /// </summary>
        Root,

        /// <summary>
        /// The new view is brought to the top if already shown, else pushed.
        /// </summary>
        SingleTop
    }
}
