/*
 * Supplies scanner providers; LoadProviders takes them as types, and GetAvailableProvidersAsync
 * returns them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalvaNex.Plugins.Barcode.Scanners
{
    public interface IScannersRepository
    {
        Task<IEnumerable<ScannerProvider>> GetAvailableProvidersAsync();

        void LoadProviders(IEnumerable<Type> providersTypes);
    }
}
