namespace JalvaNex.Plugins.Barcode.Scanners
{
    /// <summary>
    /// Specifies features supported by a Reader.
    /// </summary>
    [System.Flags]
    public enum ScannerFeaturesEnum
    {
        /// <summary>
        /// Specifies that a barcode reader supports software triggering.
        /// </summary>
        SoftTrigger = 0x01,

        /// <summary>
        /// Specifies that a scanner supports <c>Passive Scan</c>. It is used to scan data continuously.
        /// </summary>
        PassiveScan = 0x02,

        /// <summary>
        /// Specifies that a Scanner supports <c>Consecutive Scan</c>. It is used to scan data burstly.
        /// </summary>
        ContinuousScan = 0x04,
        /// <summary>
        /// Specifies that a barcode reader supports illumination controls.
        /// </summary>
        ControlsIlluminationMode = 0X08
    }
}
