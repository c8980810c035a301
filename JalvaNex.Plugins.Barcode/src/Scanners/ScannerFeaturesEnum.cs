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
        ControlsIlluminationMode = 0X08,

        /// <summary>
        /// Same as <see cref="ContinuousScan"/>.
        /// </summary>
        ContinuousScanning = ContinuousScan,

        /// <summary>
        /// Specifies that a scanner reads one code per press of its trigger.
        /// </summary>
        ManualScanning = 0x10,

        /// <summary>
        /// Specifies that a scanner has a scan trigger (a hardware key) that starts the reading.
        /// </summary>
        ScanTrigger = 0x20,

        /// <summary>
        /// Specifies that the delay between two scans of a continuous reading can be set.
        /// </summary>
        DelayBetweenScans = 0x40,

        /// <summary>
        /// Specifies that the time a reading waits for a barcode can be set.
        /// </summary>
        BarcodeTimeout = 0x80
    }
}
