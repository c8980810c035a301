namespace JalvaNex.Plugins.Notification.Messages.TwoWay.Question
{
    /// <summary>
    /// The set of answers a question offers. Yes_No is another name of YesNo.
    /// </summary>
    public enum NotificationTwoWayAnswersGroupEnum
    {
        YesNo,
        Yes_No = YesNo,
        OkCancel,
        MBYesNoCancel,
        YesNoSave
    }
}
