using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Photo signatures differ only by code, "49SELLO" for pickings and "00SELLO" for deliveries,
    /// and both have the label "SELLO".
    /// </summary>
    public enum SignerNameEnum
    {
        [StringValue("49SELLO", "SELLO")]
        PickingPhotoSignature = 1,
        [StringValue("00SELLO", "SELLO")]
        DeliveryPhotoSignature,
        [StringValue("BUZON", "BUZON")]
        MailSignature,
        [StringValue("AUTORIZADO", "AUTORIZADO")]
        NoSignature,
        [StringValue("BUZON CITIBOX", "BUZON CITIBOX")]
        CitiBox,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names).
        [StringValue("00SELLO", "SELLO")]
        DestinationAuthorized = DeliveryPhotoSignature,
        [StringValue("49SELLO", "SELLO")]
        Customer = PickingPhotoSignature,
        [StringValue("BUZON", "BUZON")]
        EnvelopeValidator = MailSignature,
        [StringValue("AUTORIZADO", "AUTORIZADO")]
        NotSign = NoSignature,
    }
}
