/*
 * Holds a named string value with a Format string, alongside a RecordUID and a RowVersion byte
 * array.
 */
using System;

namespace PelviDor.Mobile.Business.Entities.Common
{
    public class Parameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public Guid RecordUID { get; set; }
        public byte[] RowVersion { get; set; }
        public string Format { get; set; }
    }
}
