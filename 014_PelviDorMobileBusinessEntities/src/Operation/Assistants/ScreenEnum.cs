namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
    /// <summary>
    /// Values are fixed integers from 1 to 11.
    /// </summary>
    public enum ScreenEnum
    {
        PreCheckList = 1,
        DigitizeDocuments = 2,
        Signature = 3,
        PostCheckList = 4,
        Valorization = 5,
        Payment = 6,
        PhotoSignature = 7,
        MailSignature = 8,
        AuthorizedSignature = 9,
        Returns = 10,
        Citibox = 11
    }
}
