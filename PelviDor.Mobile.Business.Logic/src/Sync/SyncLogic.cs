/*
 * Runs one synchronization cycle for an entity type and leaves the fetching and storing of data to
 * subclasses. The public entry point can first reset the tables of Type and give the request a
 * fresh SessionID. The core overload then fills the request with the last snapshot and GPS data,
 * fetches a response, processes it, clears the processed-item records between the old and new
 * snapshot, and advances State.SnapshotID. It calls itself again while the server reports
 * MaxNrRecordsHit. Fetch errors become ConnectionError and processing errors become
 * PersistenceError, and neither is rethrown. The sync state is saved to SyncStateList once per
 * call.
 */
using System;
using System.Threading.Tasks;

using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Sync;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Resources.Remote;

using JalvaNex.Libraries.Core.PluginServices;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;

using MvvmCross;

using PelviDor.Mobile.Libraries.CustomExceptions;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Remote;
using PelviDor.Plugins.GpsStatus.Core;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	/// <summary>Clase base para la implementación de la lógica de sincronización de cada tipo de entidad.</summary>
	public abstract class SyncLogic
	{
		/// <summary>
		/// Subclasses fetch the batch from Service here. Any exception thrown is caught by
		/// SynchronizeAsync and turned into ConnectionError.
		/// </summary>
		protected abstract Task<SyncResponseBaseClass> GetResponseAsync<T>(T request) where T : SyncRequestBaseClass;
		/// <summary>
		/// Called only when a response arrived. State.SnapshotID still holds the previous snapshot
		/// at this point, which UpdateProcessedItemsAsync relies on.
		/// </summary>
		protected abstract Task ProcessResponseAsync(SyncResponseBaseClass response);

		/// <summary>
		/// Progress marker. SynchronizeAsync sets it to 0, then 1 before fetching and 10 before a
		/// follow-up batch; subclasses set the steps in between.
		/// </summary>
		protected int CurrentStep { get; set; } = 0;

		/// <summary>
		/// Supplies the LastSnapshotID for each request, is advanced after successful processing
		/// and carries LastSyncMessage when an error occurs.
		/// </summary>
		protected SyncState State { get; set; }
		/// <summary>
		/// Subclasses must set this in their constructor; it selects which tables are reset and
		/// which processed-item records are touched.
		/// </summary>
		protected SyncTypeEnum Type { get; set; }

		protected IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory { get; }

		protected IRemoteStore Service { get; }

		protected INotificationService NotificationService { get; }

		protected ITerminalValidationService TerminalValidationService { get; }

		/// <summary>Información sobre el usuario que inicia sesión.</summary>
		protected ILoggedUser LoggedUser { get; }

		/// <summary>Configuración general de autenticación.</summary>
		protected IGeneralConfiguration GeneralConfiguration { get; }

		/// <summary>GPS Manager for get data.</summary>
		protected IGpsManager GpsManager { get; }

		/// <summary>Información sobre la Aplicación</summary>
		protected IAppInfo AppInfo { get; }




		/// <summary>Inicializa una nueva instancia de esta clase.</summary>
		public SyncLogic(SyncState state, IRemoteStore serv)
		{
			// Only serv is null-checked; a null state fails later, on the first State access.
			this.State = state;
			this.Service = serv ?? throw new ArgumentNullException(nameof(serv));

			// These services come from the MvvmCross container, so they must be registered before
			// any sync logic is created.
			this.AppInfo = Mvx.IoCProvider.Resolve<IAppInfo>();

			this.CredentialsListFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<ICredentialsList>>();

			this.TerminalValidationService = Mvx.IoCProvider.Resolve<ITerminalValidationService>();

			this.NotificationService = Mvx.IoCProvider.Resolve<INotificationService>();
			this.LoggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>();
			this.GeneralConfiguration = Mvx.IoCProvider.Resolve<IGeneralConfiguration>();
			this.GpsManager = Mvx.IoCProvider.Resolve<IGpsManager>();

		}


		/// <summary>Ejecuta la sincronización.</summary>
		public virtual async Task<SyncResult> SynchronizeAsync<T>(bool resetTables, T request) where T : SyncRequestBaseClass
		{
			if (resetTables)
			{
				await SyncReset.ResetAsync(Type);
			}

			// Only this overload assigns a SessionID, so every batch fetched through the recursive
			// calls shares the same session.
			request.SessionID = Guid.NewGuid();

			return await this.SynchronizeAsync<T>(request);
		}


		/// <summary>Ejecuta la sincronización.</summary>
		public virtual async Task<SyncResult> SynchronizeAsync<T>(T request) where T : SyncRequestBaseClass
		{
			this.CurrentStep = 0;

			MethodLog logMethod = new MethodLog("Synchronize");
			await logMethod.LogEnterAsync($"InternetURL: {this.Service.ServiceUrl}");

			SyncResult syncResult = new SyncResult();
			bool syncStateUpdated = false;

			SyncResponseBaseClass response = null;

			try
			{
				this.CurrentStep = 1;

				// Se rellena la parte originalmente rellenada en el constructor, pero que
				// ahora permite multiples llamadas a SynchronizeAsync
				request.LastSnapshotID = this.State.SnapshotID;
				// Both values are refilled on every call, so a follow-up batch sends the snapshot
				// that the previous batch advanced to.
				request.GpsInformation = this.GpsManager.GetCurrentGpsInfo();

				response = await this.GetResponseAsync(request).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				// The error is absorbed here: response stays null, so processing is skipped and
				// the result carries ConnectionError.
				await HandleGetResponseErrorAsync(logMethod, syncResult, ex);
			}

			// Cálculo de sincronizacion/reconciliacion de snapshots
			SyncStateList syncStateList = await SyncStateList.Instance;
			Exception processResponseException = null;
			try
			{

				if (response != null)
				{
					syncResult.TransferedItems = response.TransferedItems;

					// Si se actualizaron los datos, eliminar los SyncProcessedItems antiguos
					await this.ProcessResponseAsync(response);

					// Must run before SnapshotID is advanced, because it pairs the old snapshot
					// still in State with the new one.
					await SyncProcessedItems.DeleteAsync(this.State.SnapshotID, response.NewSnapshotUID, this.Type);

					this.State.SnapshotID = response.NewSnapshotUID;
					// Assigned rather than combined, so a successful batch starts from Success
					// alone.
					syncResult.Result = SyncResultEnum.Success;
					await logMethod.LogPointAsync($"Max Number of Records Hit: {response.MaxNrRecordsHit}");

					// En caso de que se hayan devuelto MaxNrRecordsHit resultados, se vuelve a sincronizar
					if (response.MaxNrRecordsHit)
					{
						// The state is saved as successful before recursing, and the nested call
						// saves its own state as well. Its Result replaces this one, while item
						// counts add up: batches of 100 and 40 give TransferedItems 140.
						this.CurrentStep = 10;
						await syncStateList.UpdateSyncStateAsync(this.State, true);
						syncStateUpdated = true;
						SyncResult nextBatchResult = new SyncResult();
						nextBatchResult = await SynchronizeAsync(request);

						syncResult.Result = nextBatchResult.Result;
						syncResult.TransferedItems += nextBatchResult.TransferedItems;
					}
				}
			}
			catch( SyncPersistenceException ex)
			{
				processResponseException = ex;
				// Combined with any flag already set. If saving the state for the follow-up batch
				// fails after Success was assigned, both Success and PersistenceError are set.
				syncResult.Result |= SyncResultEnum.PersistenceError;
			}
			catch(Exception ex)
			{
				processResponseException = ex;
				syncResult.Result |= SyncResultEnum.PersistenceError;
			}

			// Passing false means processing errors are only logged and recorded, and
			// SynchronizeAsync still returns normally.
			await HandleProcessResponseErrorAsync(logMethod, processResponseException, throwProcessException: false);

			
			if (!syncStateUpdated)
			{
				// The state counts as successful only when the Success flag is present, so a
				// result holding only ConnectionError or PersistenceError is saved as failed.
				await syncStateList.UpdateSyncStateAsync(this.State, syncResult.Result.Has(SyncResultEnum.Success));
			}

			await logMethod.LogExitAsync();
			return syncResult;
		}


		/// <summary>Actualiza SyncProcessedItems con los elementos recién insertados o actualizados con éxito</summary>
		protected Task UpdateProcessedItemsAsync(Guid newSnapshotID, System.Collections.Generic.Dictionary<Guid, byte[]> processedItems)
		{
			// Intended for use inside ProcessResponseAsync, while State.SnapshotID is still the
			// old snapshot; after SynchronizeAsync advances it, the old/new pair would be wrong.
			return SyncProcessedItems.UpdateAsync(this.State.SnapshotID, newSnapshotID, processedItems, this.Type);
		}

		#region HELPERS
		private async Task HandleGetResponseErrorAsync(MethodLog logMethod, SyncResult syncResult, Exception ex)
		{
			// Unauthorized clears the stored password of the logged user and publishes an
			// unauthorized notice. Forbidden marks the terminal as having no vehicle assigned.
			// Other exceptions are not logged through logMethod but are still recorded as a sync
			// error operation.
			if (ex is UnauthorizedException)
			{
				await this.CredentialsListFactory.ResetUserPasswordAsync(LoggedUser.User.Username);
				await NotificationService.PublishAsync(new NotificationUnauthorizedUserMessage(String.Empty), "DEFAULT");
				await logMethod.LogErrorAsync(ex);
			}
			else if (ex is ForbiddenException)
            {
				await this.TerminalValidationService.SetTerminalValidationAsync(TerminalValidationEnum.VehicleNotAssigned, LoggedUser);
				await logMethod.LogErrorAsync(ex);
			}
			
			syncResult.Result |= SyncResultEnum.ConnectionError;
			this.State.LastSyncMessage = "Synchronization Error: Exception";
			await MobileOperationsList.Instance.AddSyncErrorOperationAsync(ex);
		}
		private async Task HandleProcessResponseErrorAsync(MethodLog logMethod, Exception processResponseException, bool throwProcessException)
		{
			if (processResponseException != null)
			{
				await logMethod.LogErrorAsync(processResponseException);

				string stackTrace = processResponseException.StackTrace;
				// Records only the exception type name, for example "Synchronization Error:
				// SyncPersistenceException".
				this.State.LastSyncMessage = $"Synchronization Error: {processResponseException.GetType().Name}";
				await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(processResponseException);

				if (throwProcessException)
                {
					throw processResponseException;
                }
			}
		}
		#endregion
	}

}
