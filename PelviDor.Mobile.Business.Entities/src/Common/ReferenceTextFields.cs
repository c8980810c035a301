using System;
using System.Globalization;

namespace PelviDor.Mobile.Business.Entities.Common
{
    /// <summary>
    /// Reads the '|' separated fields of a reference record text, as UsualExpression.Parse and
    /// ServiceReturnType.Parse do: a missing field reads as empty, flags are integers where nonzero
    /// is true and dates are "yyyyMMdd HHmm" or "yyyyMMdd".
    /// </summary>
    internal sealed class ReferenceTextFields
    {
        private static readonly string[] DateFormats = { "yyyyMMdd HHmm", "yyyyMMdd HHmmss", "yyyyMMdd" };
        private readonly string[] _fields;

        public ReferenceTextFields(string text)
        {
            _fields = text?.Split('|') ?? new string[0];
        }

        public int Count => _fields.Length;

        public string Text(int index)
        {
            return index < _fields.Length ? _fields[index] : string.Empty;
        }

        public bool Flag(int index)
        {
            return int.TryParse(Text(index), out int value) && value != 0;
        }

        public int Int(int index)
        {
            return int.TryParse(Text(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : 0;
        }

        public double Double(int index)
        {
            return double.TryParse(Text(index), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0;
        }

        public DateTime Date(int index)
        {
            return DateTime.TryParseExact(Text(index).Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime value)
                ? value
                : DateTime.MinValue;
        }
    }
}
