/*
 * Barcode symbologies a ScanResult can carry. Values 0x00 to 0x13 are distinct, two names alias
 * existing members, and OTHER marks a symbology that is not known.
 */
namespace JalvaNex.Plugins.Barcode.Common
{
    //See http://www.barcode-coder.com/en/information-tutorial/codes-list/
    public enum SymbologyEnum
    {
        EAN8 = 0x00,
        EAN13 = 0x01,

        CODABAR = 0x02,
        CODE39 = 0x03,
        D2OF5 = 0x04,
        I2OF5 = 0x05,

        CODE11 = 0x06,
        CODE93 = 0x07,
        CODE128 = 0x08,
        EAN128 = 0x09,

        PDF417 = 0x0A,
        DATAMATRIX = 0x0B,
        QRCODE = 0x0C,

        RSS14 = 0x0D,
        RSSLIM = 0x0E,
        RSSEXP = 0x0F,

        UPCA = 0x10,

        AZTEC = 0x11,
        MAXICODE = 0x12,
        UPCE = 0x13,

        /// <summary>
        /// Shares CODABAR's value, so a switch cannot have cases for both, and formatting the value
        /// may yield either name.
        /// </summary>
        Codabar = CODABAR,

        /// <summary>
        /// Industrial 2 of 5, also named Discrete 2 of 5.
        /// </summary>
        Industrial25 = D2OF5,

        OTHER = 0xFF
    }
}
