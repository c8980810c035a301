using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;

namespace PelviDor.Mobile.Business.Logic.Sync
{
    /// <summary>
    /// Gives the address of the server the synchronization talks to: the URL of the server channel
    /// currently selected in the configuration, over plain HTTP (the channels' URLs carry no
    /// scheme). Which machine answers it is the network's business (its proxy setting).
    /// </summary>
    public class ServerAddress
    {
        private readonly IGeneralConfiguration _generalConfiguration;

        public ServerAddress(IGeneralConfiguration generalConfiguration)
        {
            _generalConfiguration = generalConfiguration ?? throw new ArgumentNullException(nameof(generalConfiguration));
        }

        /// <summary>
        /// The channel is read on every call, so a channel changed in the configuration is used
        /// from the next request on. Every channel has a single URL, so the last download result
        /// leaves it as it is.
        /// </summary>
        public async Task<string> Get(SyncResultEnum lastDownloadResult)
        {
            return "http://" + (await _generalConfiguration.GetCurrentServerChannelAsync()).URL;
        }
    }
}
