/*
 * Origin of an issue, delivery or picking, each with a short code and a Spanish label in
 * StringValue. Unknown uses the code UNK.
 */
using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    public enum IssueTypeSourceEnum
    {
        // "E" -> Entrega, "R" -> Recogida
        [StringValue("IE", "Entrega")]
        Delivery = 0,
        [StringValue("IR", "Recogida")]
        Picking = 1,
        [StringValue("UNK", "")]
        Unknown = 2
    }
}
