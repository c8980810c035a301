/*
 * Picks scanner providers: one for a given source, one for a scan without a source, or the usable
 * ones.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Barcode.Scanners
{
    public interface IScannerSelector
    {
        Task<ScannerProvider> SelectProviderForScanAsync(ScannerSourceEnum source);
        Task<ScannerProvider> SelectProviderForScanAsync();
        Task<IEnumerable<ScannerProvider>> SelectUsableProvidersAsync();
        Task<ScannerProvider> SelectUsableProviderAsync(ScannerSourceEnum source);
    }
}
