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
        Citibox
    }
}
