using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Both StringValue texts are the same one-letter code. Photo is "S" and Signature is "N".
    /// Unknown is -1, and the members after it count from 0.
    /// </summary>
    public enum SignatureCaptureTypeEnum
    {
        [StringValue("-1", "-1")]
        Unknown = -1,
        [StringValue("S", "S")]
        Photo, // FLC_SIGNATURECAPTURETYPE = 0
        [StringValue("N", "N")]
        Signature, // FLC_SIGNATURECAPTURETYPE = 1
        [StringValue("B", "B")]
        Mail, // FLC_SIGNATURECAPTURETYPE = 0
        [StringValue("X", "X")]
        NoSignature, // FLC_SIGNATURECAPTURETYPE = 1
        [StringValue("C", "C")]
        Citibox,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        StampPhoto = 5,
        MailBoxPhoto = 6,
        OnBehalfSignature = 7,
        SIL = 8,
        Camera = 9,
        CameraWithQR = 10,
        Captured = 11,
        Email = 12,
        Print = 13,
        LEGEND = 14,
        SINGLE_LABEL_ASSOCIATION = 15,
        SINGLE_LABEL_EQUAL = 16,
        SINGLE_LABEL_VOLUME = 17,
        HAMMER_SIGNATURE = 18,
        COMPLETE = 19,
        SignatureOnly = 20,
        SignatureAndPhoto = 21,
        PhotoOnly = 22,
        FreeSignature = 23,
        SignatureConfirmation = 24,
        Locker = 25,
        None = 26,
        Image = 27,
        Drawing = 28,
        SignaturePad = 29,
        Additional = 30,
        Manual = 31,
        Paper = 32,
        Electronic = 33,
        Phone = 34,
        Pallet = 35,
        CompanySignature = 36,
        Scanner = 37,
        Both = 38,
        Buro = 39,
        Tablet = 40,
        Signing = 41,
    }
}
