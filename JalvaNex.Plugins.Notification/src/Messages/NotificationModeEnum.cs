/*
 * Lists the ways a generic message can be presented; NotificationGenericMessage takes Default when
 * no mode is given.
 */
namespace JalvaNex.Plugins.Notification.Messages
{
    /// <summary>
    /// How the view that shows a generic message presents it.
    /// </summary>
    public enum NotificationModeEnum
    {
        /// <summary>
        /// Default is the first member and so has the value zero, which an unset mode field holds.
        /// </summary>
        Default,
        Base,
        Toast,
        SnackBar,
        FloatingMessage,
        BottomOfScreen,
        Screen,
        Dialog,
        Modal,
        Alert,
        Confirmation,
        ErrorMessage,
        Warning,
        OK,
        YesNo,
        Both,
        Sound,
        AutoClose,
        ClosePopup,
        HideAutomaticallyAndAllowContinue,
        Immediate,
        Instant,
        Longest,
        NonBlocking,
        Persistent
    }
}
