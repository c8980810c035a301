namespace JalvaNex.Plugins.Notification.Messages.TwoWay.Question
{
    /// <summary>
    /// The answer chosen for a question: the first (left) or the second (right) of its answers.
    /// The names of the first answer (Yes, Ok, ...) are the same value as AFirstLeft and No is the
    /// same value as BSecondRight, so a view that answers by position and a caller that reads the
    /// answer by name agree.
    /// </summary>
    public enum NotificationTwoWayAnswersEnum
    {
        AFirstLeft = 0,
        Yes = AFirstLeft,
        YES = AFirstLeft,
        YesOption = AFirstLeft,
        Affirmative = AFirstLeft,
        Positive = AFirstLeft,
        Ok = AFirstLeft,

        BSecondRight = 1,
        No = BSecondRight
    }
}
