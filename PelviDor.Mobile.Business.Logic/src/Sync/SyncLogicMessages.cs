/*
 * Synchronizes user messages from the remote store into local messages, statistics and schedules.
 * GetResponseAsync adds the current sync culture to the request and calls GetUserMessagesAsync.
 * ProcessResponseAsync reconciles the new and updated items against the processed-item records,
 * then deletes, inserts and updates in that order. Each UserMessage is routed by its MessageType
 * to the statistics store, the schedules store or the messages store. It records what was
 * persisted for the new snapshot, publishes change notifications, and raises
 * SyncPersistenceException when the counts call for it; the base class turns that into
 * PersistenceError.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Libraries.CustomExceptions;

using JalvaNex.Libraries.Core.PluginServices;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;

using MvvmCross;

using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Interfaces.Operation.VehiclesManagement;
using PelviDor.Mobile.Business.Logic.Sync.Converters;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Resources.Remote;
using JalvaNex.Plugins.Device.Core;
using PelviDor.Mobile.Libraries.Interfaces.PushNotifications;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	/// <summary>Implementación de la lógica de sincronización de los mensajes.</summary>
	public class SyncLogicMessages : SyncLogic
	{
		/// <summary>
		/// Resolved from the container on every access rather than stored once.
		/// </summary>
		protected IPushNotificationsBuilderService NotificationsBuilderService => Mvx.IoCProvider.Resolve<IPushNotificationsBuilderService>();
		/// <summary>
		/// Stateless converters that turn a received UserMessage into a Message, a Statistic or a
		/// Schedule.
		/// </summary>
		private readonly UserMessageTypeConverter _userMsgParser = new UserMessageTypeConverter();
		private readonly UserMessageToStatisticConverter _statisticConverter = new UserMessageToStatisticConverter();
		private readonly UserMessageToScheduleConverter _scheduleConverter = new UserMessageToScheduleConverter();


		/// <summary>
		/// Obtained by casting the registered ISchedulesList; it handles schedule inserts, updates
		/// and deletions.
		/// </summary>
		private readonly ISyncable<Schedule> _schedulesList;

		private readonly IDevice _deviceService;

		public IDevice DeviceService => _deviceService;


		/// <summary>Inicializa una nueva instancia de esta clase.</summary>
		public SyncLogicMessages(SyncState state, IRemoteStore serv) : base(state, serv)
		{
			// Makes the base class reset and track processed items under the Messages type.
			this.Type = SyncTypeEnum.Messages;
			_deviceService = Mvx.IoCProvider.Resolve<IDevice>();
			_schedulesList = Mvx.IoCProvider.Resolve<ISchedulesList>() as ISyncable<Schedule>;
		}


		protected override async Task<SyncResponseBaseClass> GetResponseAsync<T>(T request)
		{
			MethodLog logMethod = new MethodLog("SyncLogicMessages GetResponse");
			await logMethod.LogEnterAsync();

			// The request is cast with as, so callers must pass a UserMessagesRequest.
			UserMessagesRequest userMsgRequest = request as UserMessagesRequest;
			// Fetched again for each batch, including the follow-up batches that the base class
			// requests.
			userMsgRequest.Culture = await this.GeneralConfiguration.GetCurrentSyncCultureAsync();
			this.CurrentStep = 2;

			await logMethod.LogPointAsync($"UserId: {userMsgRequest.UserID}, DeviceId: {userMsgRequest.DeviceID}, FranchiseId: {userMsgRequest.FranchiseID}, Snapshot id: {userMsgRequest.LastSnapshotID.ToString()}");
			// Exceptions are not caught here; they propagate to the base class, which records
			// ConnectionError.
			UserMessagesResponse response = await this.Service.GetUserMessagesAsync(userMsgRequest);
			await logMethod.LogExitAsync();
			return response;
		}

		protected override async Task ProcessResponseAsync(SyncResponseBaseClass response)
		{
			MethodLog logMethod = new MethodLog("SyncLogicMessages ProcessResponse");
			UserMessagesResponse mResponse = response as UserMessagesResponse;

			await logMethod.LogPointAsync("Reconciling snapshots (new messages)");
			// The reconciled lists are what gets persisted. Both the received and the reconciled
			// counts go into syncExParam so MustCreateException can compare them with what was
			// stored.
			List<UserMessage> newMessages = await SyncProcessedItems.ReconcileSnapshotsAsync(mResponse.NewMessages);

			await logMethod.LogPointAsync("Reconciling snapshots (updated messages)");
			List<UserMessage> updatedMessages = await SyncProcessedItems.ReconcileSnapshotsAsync(mResponse.UpdatedMessages);

			SyncPersistenceExceptionParams syncExParam = new SyncPersistenceExceptionParams();
			syncExParam.SyncInserts = mResponse.NewMessages.Count;
			syncExParam.SyncUpdates = mResponse.UpdatedMessages.Count;
			syncExParam.ReconciledInserts = newMessages.Count;
			syncExParam.ReconciledUpdates = updatedMessages.Count;

			// Deletions are counted from the raw response, while inserts and updates are counted
			// after reconciliation. When nothing qualifies, no store is touched, no notification
			// is sent and no persistence check runs.
			bool hasUpdates = mResponse.DeletedMessages.Count > 0 || newMessages.Count > 0 || updatedMessages.Count > 0;
			await logMethod.LogPointAsync($"Updates exist: {hasUpdates}");
			if (hasUpdates)
			{
				this.CurrentStep = 3;

				await logMethod.LogPointAsync("Deleting messages");
				var deleteResponse = await DeleteMessagesAsync(mResponse.DeletedMessages);

				this.CurrentStep = 4;

				// Ejecutar las nuevas acciones del mensaje
				await logMethod.LogPointAsync("Inserting messages");
				var insertResponse = await InsertMessagesAsync(newMessages);
				syncExParam.PersistedInserts = insertResponse.Item1.ChangedEntities;
				syncExParam.ExcludedInserts = insertResponse.Item1.ExcludedEntities;
				// Only persisted inserts are recorded under the new snapshot; excluded ones are
				// left out of the processed-item records.
				await UpdateProcessedItemsAsync(response.NewSnapshotUID, syncExParam.PersistedInserts);

				this.CurrentStep = 5;

				// Ejecutar las actualizaciones de los mensajes
				await logMethod.LogPointAsync("Updating messages");
				var updateResponse = await UpdateMessagesAsync(updatedMessages);
				syncExParam.PersistedUpdates = updateResponse.Item1.ChangedEntities;
				syncExParam.ExcludedUpdates = updateResponse.Item1.ExcludedEntities;
				await UpdateProcessedItemsAsync(response.NewSnapshotUID, syncExParam.PersistedUpdates);

				// Notificar que se ha cambiado la lista de mensajes
				await this.NotificationService.PublishAsync(new NotificationMessagesDownloadedMessage(), "DEFAULT");

				// Notificar si se ha cambiado la agenda
				if (deleteResponse.Item2 || insertResponse.Item2 || updateResponse.Item2)
				{
					await this.NotificationService.DelayedPublishAsync(new NotificationSchedulesChangedMessage(this), "DEFAULT", true);
					this.DeviceService.PlaySound(SoundTypeEnum.System07);
				}

				await this.NotificationsBuilderService.UpdateTasksUnreadCounterAsync();

				// Checked after the notifications, so partial changes are still announced before
				// the exception reaches the base class.
				if (syncExParam.MustCreateException())
				{
					await logMethod.LogPointAsync("Persistence error detected");
					throw new SyncPersistenceException("Messages", syncExParam);
				}
			}

			await logMethod.LogExitAsync();
		}

		/// <summary>
		/// Updates items one at a time. A successful update adds RecordUID and RowVersion to the
		/// persisted set, and a failed update adds RecordUID to the excluded list. The flag becomes
		/// true when any schedule item is present, even if its update failed. A duplicate RecordUID
		/// makes Dictionary.Add throw, which the base class records as PersistenceError.
		/// </summary>
		private async Task<Tuple<AddOrUpdateEntitiesResponse, bool>> UpdateMessagesAsync(List<UserMessage> list)
		{
			Dictionary<Guid, byte[]> persistedItems = new Dictionary<Guid, byte[]>();
			List<Guid> excludedItems = new List<Guid>();

			bool hasSchedules = false;
			foreach (UserMessage um in list)
			{
				// Any parsed type other than Statistics or Schedule is treated as a plain message.
				MessageTypeEnum type = um.MessageType.Parse2Enum<MessageTypeEnum>();
				if (type == MessageTypeEnum.Statistics)
				{
					Statistic stat = _statisticConverter.Parse(um);
					// Stamped with the device's current local time on every update.
					stat.LastUpdate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);

					if (await (await StatisticsList.Instance).UpdateEntityAsync(stat))
					{
						persistedItems.Add(stat.RecordUID, stat.RowVersion);
					}
					else
					{
						excludedItems.Add(stat.RecordUID);
					}
				}
				else if (type == MessageTypeEnum.Schedule)
				{
					hasSchedules = true;

					Schedule schedule = this._scheduleConverter.Parse(um);
					if (await _schedulesList.UpdateEntityAsync(schedule))
					{
						persistedItems.Add(schedule.RecordUID, schedule.RowVersion);
					}
					else
					{
						excludedItems.Add(schedule.RecordUID);
					}
				}
				else
				{
					Message msg = _userMsgParser.Parse(um);
					if (await (await MessagesList.Instance).UpdateEntityAsync(msg))
					{
						persistedItems.Add(msg.RecordUID, msg.RowVersion);
					}
					else
					{
						excludedItems.Add(msg.RecordUID);
					}

				}
			}

			return new Tuple<AddOrUpdateEntitiesResponse, bool>(new AddOrUpdateEntitiesResponse(persistedItems, excludedItems), hasSchedules);
		}

		/// <summary>
		/// Groups items by type, then bulk-adds messages, statistics and schedules in that order,
		/// merging each store's changed and excluded ids. The returned flag is true when any
		/// schedule was parsed, whether or not it was stored.
		/// </summary>
		private async Task<Tuple<AddOrUpdateEntitiesResponse, bool>> InsertMessagesAsync(List<UserMessage> list)
		{
			List<Guid> excludedItems = new List<Guid>();
			Dictionary<Guid, byte[]> persistedItems = new Dictionary<Guid, byte[]>();

			List<Message> listOfMessages = new List<Message>();
			List<Statistic> listOfStatistics = new List<Statistic>();
			List<Schedule> listOfSchedules = new List<Schedule>();

			foreach (UserMessage um in list)
			{
				MessageTypeEnum type = um.MessageType.Parse2Enum<MessageTypeEnum>();
				if (type == MessageTypeEnum.Statistics)
				{
					Statistic stat = _statisticConverter.Parse(um);
					stat.LastUpdate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);
					listOfStatistics.Add(stat);
				}
				else if (type == MessageTypeEnum.Schedule)
				{
					Schedule schedule = _scheduleConverter.Parse(um);
					listOfSchedules.Add(schedule);
				}
				else
				{
					Message msg = _userMsgParser.Parse(um);
					// Only the insert path marks messages as coming from the service; updates keep
					// whatever Source the converter sets.
					msg.Source = MessageSourceEnum.Service;
					listOfMessages.Add(msg);
				}
			}


			// Empty groups skip their store call entirely.
			if (listOfMessages.Count > 0)
			{
				AddOrUpdateEntitiesResponse listMsgResp = await (await MessagesList.Instance).AddListOfEntitiesAsync(listOfMessages);
				foreach (KeyValuePair<Guid, byte[]> ch in listMsgResp.ChangedEntities)
				{
					persistedItems.Add(ch.Key, ch.Value);
				}
				excludedItems.AddRange(listMsgResp.ExcludedEntities);
			}

			if (listOfStatistics.Count > 0)
			{
				AddOrUpdateEntitiesResponse listStatResp = await (await StatisticsList.Instance).AddListOfEntitiesAsync(listOfStatistics);
				foreach (KeyValuePair<Guid, byte[]> sch in listStatResp.ChangedEntities)
				{
					persistedItems.Add(sch.Key, sch.Value);
				}
				excludedItems.AddRange(listStatResp.ExcludedEntities);
			}

			if (listOfSchedules.Count > 0)
			{
				// Persistencia de schedules
				AddOrUpdateEntitiesResponse listSchedResp = await this._schedulesList.AddListOfEntitiesAsync(listOfSchedules);
				foreach (KeyValuePair<Guid, byte[]> ch in listSchedResp.ChangedEntities)
				{
					persistedItems.Add(ch.Key, ch.Value);
				}
				excludedItems.AddRange(listSchedResp.ExcludedEntities);
			}
			
			AddOrUpdateEntitiesResponse addResp = new AddOrUpdateEntitiesResponse(persistedItems, excludedItems);
			return new Tuple<AddOrUpdateEntitiesResponse, bool>(addResp, listOfSchedules?.Any() ?? false);
		}

		private async Task<Tuple<DeleteEntitiesResponse, bool>> DeleteMessagesAsync(List<Guid> list)
		{
			// An empty deletion list returns an empty response and false without touching any
			// store.
			if (list.Count == 0)
			{
				return new Tuple<DeleteEntitiesResponse, bool>(new DeleteEntitiesResponse(Enumerable.Empty<Guid>(), Enumerable.Empty<Guid>()), false);
			}

			// Deleted ids carry no type, so the same list goes to both the messages and schedules
			// stores, and each removes the ids it holds.
			DeleteEntitiesResponse messagesListResponse = await (await MessagesList.Instance).RemoveListOfEntitiesAsync(list);
			DeleteEntitiesResponse schedListResp = await this._schedulesList.RemoveListOfEntitiesAsync(list);
			DeleteEntitiesResponse deleteResp = new DeleteEntitiesResponse();
			deleteResp.DeletedEntities.AddRange(messagesListResponse.DeletedEntities);
			deleteResp.DeletedEntities.AddRange(schedListResp.DeletedEntities);

			// True only when the schedules store actually removed something.
			return new Tuple<DeleteEntitiesResponse, bool>(deleteResp, schedListResp.DeletedEntities.Any());
		}
	}
}
