/*
 * Shuts the application down in a fixed order: GPS is stopped and disposed, SMS notifications end,
 * an application-close operation carrying the app version is sent, synchronization stops, and the
 * local store is disposed last. Only the close operation is guarded, and its failure is recorded
 * as an application error operation while shutdown goes on. A failure in any other step propagates
 * and skips the steps after it.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Resources.Local;
using PelviDor.Plugins.GpsStatus.Core;
using JalvaNex.Plugins.Sms.Core;

namespace PelviDor.Mobile.Business.Logic.Common
{
    public sealed class TerminateLogic : ITerminateLogic
    {
        #region Properties
        private IAppInfo AppInfo { get; }

        public IGpsManager GpsManager { get; }

        private ISmsManager SmsManager { get; }

        private PelviDor.Mobile.Resources.Local.Store LocalStore { get; }
        #endregion

        #region Constructors
        public TerminateLogic(IAppInfo appInfo, IGpsManager gpsManager, ISmsManager smsManager, Resources.Local.Store localStore)
        {
            AppInfo = appInfo ?? throw new System.ArgumentNullException(nameof(appInfo));
            GpsManager = gpsManager ?? throw new System.ArgumentNullException(nameof(gpsManager));
            SmsManager = smsManager ?? throw new System.ArgumentNullException(nameof(smsManager));
            LocalStore = localStore ?? throw new System.ArgumentNullException(nameof(localStore));
        }
        #endregion

        #region Stop
        public async Task TerminateAsync()
        {
            // Stop GPS plugin
            await GpsManager.StopAsync();
            // Disposal comes after StopAsync has completed, so the plugin is stopped before its
            // resources are released.
            GpsManager.Dispose();

            // Stop SMS plugin
            await SmsManager.TerminateNotificationsAsync();

            //
            // Enviar operación OperationApplicationClose
            //
            try
            {
                string version = AppInfo.AppVersion;
                // Memory is sent as an empty string; only the version carries data.
                var closeAppOperationModel = new MobileOperationApplicationClosedModel()
                {
                    Version = version,
                    Memory = ""
                };

                await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.OperationApplicationClose, closeAppOperationModel);
            }
            catch(Exception ex)
            {
                // Recording the error here lets shutdown continue to stop synchronization and
                // dispose the store.
                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(ex);
            }

            // Stop Sync process
            await (await Synchronization.Instance).StopAsync(false);

            // Dispose local store
            LocalStore.Dispose();
        }
        #endregion
    }
}
