namespace JalvaNex.Plugins.Device.Core
{
    /// <summary>
    /// The sounds the app plays as feedback. OK is another name of Ok.
    /// </summary>
    public enum SoundTypeEnum
    {
        Ok,
        OK = Ok,
        Success,
        Correct,
        New,
        Tap,
        Feedback,
        Sentence,
        ServiceLoad,
        AlternativeReading,
        BarcodeOrNfcPassed,
        Repetition,
        RepeatBarcode,
        Warning,
        Error,
        Fail,
        Incorrect,
        NotValid,
        Reject,
        Delete,
        BarcodeReadKo,
        BarcodeOrNfcFailed,
        NormalMessage,
        UrgentWarning,
        System07,
        DeviceVibration
    }
}
