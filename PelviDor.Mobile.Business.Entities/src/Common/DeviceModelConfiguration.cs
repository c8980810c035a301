/*
 * Carries a manufacturer and model pair with a barcode reader engine name, its parameters and
 * custom keys, all plain strings, plus a RecordUID and a RowVersion byte array.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Common
{
    public class DeviceModelConfiguration
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string BarcodeReaderEngine { get; set; }
        public string BarcodeReaderEngineParameters { get; set; }
        public string CustomKeys { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
    }
}
