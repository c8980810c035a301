/*
 * Text fields and file locations used when processing an image, all held as strings.
 */
namespace PelviDor.Mobile.Resources.Configuration
{
    public class ProcessImageInfo
    {
        /// <summary>
        /// Sets every property to an empty string, so none is null until a caller assigns one, and
        /// readers can concatenate or test lengths without null checks.
        /// </summary>
        public ProcessImageInfo()
        {
            Header = "";
            Date = "";
            FullDeliveryText = "";
            PartialDeliveryText = "";
            FileLocation = "";
            TempFileLocation = "";
            FileType = "";
            WatermarkFile = "";
            Log = "";
        }

        public string Header { get; set; }
        public string Date { get; set; }
        public string FullDeliveryText { get; set; }
        public string PartialDeliveryText { get; set; }
        public string FileLocation { get; set; }
        public string TempFileLocation { get; set; }
        public string FileType { get; set; }
        public string WatermarkFile { get; set; }
        public string Log { get; set; }
    }
}
