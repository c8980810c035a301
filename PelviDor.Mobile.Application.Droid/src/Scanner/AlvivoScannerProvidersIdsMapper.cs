/*
 * Maps a lowercase scanner engine key, such as "camera.zxing", to the full type name of the
 * provider class that handles it. The lookup is case-insensitive only because the input is
 * lowercased and every key is added in lowercase.
 */
using JalvaNex.Plugins.Barcode.Droid.Bluetooth;
using JalvaNex.Plugins.Barcode.Droid.Datawedge;
using JalvaNex.Plugins.Barcode.Droid.Dorrora;
using JalvaNex.Plugins.Barcode.Droid.Zxing;
using PelviDor.Mobile.Application.Droid.Scanner.Datalogic;
using PelviDor.Mobile.Application.Droid.Scanner.Unitech;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Scanner
{
    public class AlvivoScannerProvidersIdsMapper : IScannerProvidersIdsMapper
    {
        /// <summary>
        /// Keys are lowercase engine names and values are provider type full names; the table is
        /// filled once in the constructor and never changed afterwards.
        /// </summary>
        private readonly Dictionary<string, string> _providersIdsMapper;

        public Task<string> GetProviderIdAsync(string barcodeReaderEngine)
        {
            string providerId = "";

            // On a miss, TryGetValue sets providerId to null, so unknown engines yield null. A
            // null engine is looked up as an empty string, which matches none of the keys added.
            _providersIdsMapper.TryGetValue(barcodeReaderEngine?.ToLower() ?? "", out providerId);

            return Task.FromResult(providerId);
        }

        public AlvivoScannerProvidersIdsMapper()
        {
            _providersIdsMapper = new Dictionary<string, string>();

            // Dictionary.Add throws on a duplicate key, so each engine key here must stay unique.
            _providersIdsMapper.Add("moto.datawedge", typeof(DatawedgeScannerProvider).FullName);
            _providersIdsMapper.Add("bluetooth.spp", typeof(BluetoothSppScannerProvider).FullName);
            _providersIdsMapper.Add("camera.zxing", typeof(ZxingScannerProvider).FullName);
            _providersIdsMapper.Add("honeywell.sdk", typeof(HoneywellSdkProvider).FullName);
            _providersIdsMapper.Add("dorrora.intent", typeof(DorroraProvider).FullName);
            _providersIdsMapper.Add("unitech.intent", typeof(UnitechScannerProvider).FullName);
            _providersIdsMapper.Add("datalogic.intent", typeof(DatalogicScannerProvider).FullName);
        }
    }
}
