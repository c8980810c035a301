/*
 * Bit flags naming document kinds that can be digitized, combined with bitwise OR.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    [Flags]
    public enum DigitizableDocumentsEnum
    {
        None = 0x1, 
        VatA = 0x2,
        VatB = 0x4,
        Albaran = 0x8,
    }
}
