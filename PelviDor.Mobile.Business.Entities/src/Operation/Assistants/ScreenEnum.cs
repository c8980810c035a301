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
        Citibox = 11,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        PostCheck = PostCheckList,
        After_Returns = Returns,
        After_Delivery = PostCheckList,
        ServicePostCheckList = PostCheckList,
        ServicePreCheckList = PreCheckList,
        Capture = 17,
        PostScheduling = PostCheckList,
        MailDelivery = MailSignature,
        NoSignatureScreen = 20,
        PhotoScreen = PhotoSignature,
        SignatureScreen = Signature,
        PRECHECKLIST = PreCheckList,
    }
}
