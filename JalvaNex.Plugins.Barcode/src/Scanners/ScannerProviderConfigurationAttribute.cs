using System;

namespace JalvaNex.Plugins.Barcode.Scanners
{
    /// <summary>
    /// Supports marking of Scanner provider classes fields that will be editable
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ScannerProviderConfigurationAttribute : Attribute
    {
    }
}
