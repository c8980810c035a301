/*
 * Keeps the program's named settings in a dictionary that starts from built-in defaults and is
 * merged with stored rows by LoadAsync. Single and batch add, update and remove calls, from sync
 * or elsewhere, change the dictionary, write through DataAccess.Parameters and then report one
 * change per parameter, keyed by name, to ParameterChangedDispatcher. Reads through ExistsAsync,
 * GetTypedValueAsync and IsParameterValidAsync look only at the dictionary, so until LoadAsync
 * runs they see the defaults alone. Store failures are logged through LoggingManager and rethrown.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Plugins.Courier;
using PelviDor.Mobile.Resources.Local;
using PelviDor.Plugins.GpsStatus.Core;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Common
{

    /// <summary>
    /// Both the sync entry points and the read methods share the single Parameters dictionary.
    /// Nothing here locks it, so calls that change it need to be kept from overlapping.
    /// </summary>
    public class ParametersManager : ISyncable<Parameter>, IParametersManager
    {
        /// <summary>
        /// Keyed by parameter name, which is ParametersEnum.ToString(). For an enum that is the
        /// same text as ToString("G"), so the keys built in SetDefaultValues match the lookups in
        /// the read methods.
        /// </summary>
        public Dictionary<string, Parameter> Parameters { get; private set; }
        protected ICourierService CourierService { get; }
        protected Store DataAccess { get; }
        protected IGpsManager GpsManager { get; }
        public IParameterChangedDispatcher ParameterChangedDispatcher { get; }
        protected ITextSource TextSource { get; }

        /// <summary>
        /// Holds the Parameter properties that every update copies from an incoming entity onto the
        /// held one. Format is left out, so a Format set in the defaults or in a first stored row
        /// is kept when later updates arrive.
        /// </summary>
        private readonly IEnumerable<PropertyInfo> _propertyList;

        public ParametersManager(ICourierService courierService, Store dataAccess, IGpsManager gpsManager, IParameterChangedDispatcher parameterChangedDispatcher, ITextSource textSource)
        {
            // ToArray fixes the reflected list once here, so each later update reuses the same
            // array instead of running the query again.
            _propertyList = typeof(Parameter).GetProperties(false, false).Where(p => p.Name != nameof(Parameter.Format)).ToArray();
            CourierService = courierService ?? throw new ArgumentNullException(nameof(courierService));
            DataAccess = dataAccess ?? throw new ArgumentNullException(nameof(dataAccess));
            GpsManager = gpsManager ?? throw new ArgumentNullException(nameof(gpsManager));
            ParameterChangedDispatcher = parameterChangedDispatcher ?? throw new ArgumentNullException(nameof(parameterChangedDispatcher));
            TextSource = textSource ?? throw new ArgumentNullException(nameof(textSource));

            // SetDefaultValues replaces this empty dictionary straight away. TextSource and
            // GpsManager are assigned above because SetDefaultValues reads both of them.
            Parameters = new Dictionary<string, Parameter>();
            SetDefaultValues();
        }

        /// <summary>
        /// Merges stored rows into the defaults. It adds to the dictionary but never removes from
        /// it, and it raises no change notifications.
        /// </summary>
        public async Task LoadAsync()
        {
            try
            {
                var parameters = await DataAccess.Parameters.SelectAsync();
                foreach (var p in parameters.ToList())
                {
                    // A known name keeps the default object, and with it its Format, but takes the
                    // stored RecordUID and Value. This is how a default gains a non-empty
                    // RecordUID.
                    if (Parameters.ContainsKey(p.Name))
                    {
                        Parameters[p.Name].RecordUID = p.RecordUID;
                        Parameters[p.Name].Value = p.Value;
                    }
                    else
                    {
                        // A name that has no default is held as the stored object itself. A later
                        // row with the same name then lands in the branch above.
                        Parameters.Add(p.Name, p);
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown. Rows merged before the failure stay in the
                // dictionary.
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds a new dictionary instead of clearing the current one, so a snapshot or reference
        /// taken from the old Parameters is not affected. Every default has RecordUID Guid.Empty,
        /// and among the defaults only PARAM_MINIMUM_REQUIRED_VERSION has a Format.
        /// </summary>
        private void SetDefaultValues()
        {
            var defaultParameters = new Dictionary<string, Parameter>
            {
                { ParametersEnum.PARAM_NUMERO_EMISION.ToString(), new Parameter{ Name = ParametersEnum.PARAM_NUMERO_EMISION.ToString(), RecordUID = Guid.Empty, Value = "10" } },
                { ParametersEnum.PARAM_INTERVAL_MENSAJES_GPS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_INTERVAL_MENSAJES_GPS.ToString(), RecordUID = Guid.Empty, Value = "30" } },
                { ParametersEnum.PARAM_MAXIM_LECTURAS_PER_EMISION.ToString(), new Parameter{ Name = ParametersEnum.PARAM_MAXIM_LECTURAS_PER_EMISION.ToString(), RecordUID = Guid.Empty, Value = "20" } },
                { ParametersEnum.PARAM_CONTADOR_EMISIONES_PER_MX.ToString(), new Parameter{ Name = ParametersEnum.PARAM_CONTADOR_EMISIONES_PER_MX.ToString(), RecordUID = Guid.Empty, Value = "5" } },
                { ParametersEnum.PARAM_CONTADOR_TIEMPO_EMISION_MX.ToString(), new Parameter{ Name = ParametersEnum.PARAM_CONTADOR_TIEMPO_EMISION_MX.ToString(), RecordUID = Guid.Empty, Value = "5" } },
                { ParametersEnum.PARAM_CONTADOR_TIEMPO_ESPERA_POST_MX.ToString(), new Parameter{ Name = ParametersEnum.PARAM_CONTADOR_TIEMPO_ESPERA_POST_MX.ToString(), RecordUID = Guid.Empty, Value = "5" } },
                { ParametersEnum.PARAM_KMS_UMBRAL_INICIO_TRACKING.ToString(), new Parameter{ Name = ParametersEnum.PARAM_KMS_UMBRAL_INICIO_TRACKING.ToString(), RecordUID = Guid.Empty, Value = "10" } },
                { ParametersEnum.PARAM_REENTREGA_INTERVAL_PERSONA.ToString(), new Parameter{ Name = ParametersEnum.PARAM_REENTREGA_INTERVAL_PERSONA.ToString(), RecordUID = Guid.Empty, Value = "50" } },
                { ParametersEnum.PARAM_HORAS_VALIDEZ_MENSAJES.ToString(), new Parameter{ Name = ParametersEnum.PARAM_HORAS_VALIDEZ_MENSAJES.ToString(), RecordUID = Guid.Empty, Value = "180" } },
                { ParametersEnum.PARAM_INTERVALO_PING_PDA.ToString(), new Parameter{ Name = ParametersEnum.PARAM_INTERVALO_PING_PDA.ToString(), RecordUID = Guid.Empty, Value = "30" } },
                { ParametersEnum.PARAM_LOCAL_IMAGENES.ToString(), new Parameter{ Name = ParametersEnum.PARAM_LOCAL_IMAGENES.ToString(), RecordUID = Guid.Empty, Value = "\\Application\\Imagenes" } },
                { ParametersEnum.PARAM_SD_IMAGENES.ToString(), new Parameter{ Name = ParametersEnum.PARAM_SD_IMAGENES.ToString(), RecordUID = Guid.Empty, Value = @"\Storage Card\Imagenes" } },
                { ParametersEnum.PARAM_CODIGO_PRODUCTO_PROTOCOLO_TRANSPORTE.ToString(), new Parameter{ Name = ParametersEnum.PARAM_CODIGO_PRODUCTO_PROTOCOLO_TRANSPORTE.ToString(), RecordUID = Guid.Empty, Value = "900300401" } },
                { ParametersEnum.PARAM_PESO_MAXIMO_MENSAJE.ToString(), new Parameter{ Name = ParametersEnum.PARAM_PESO_MAXIMO_MENSAJE.ToString(), RecordUID = Guid.Empty, Value = "10" } },
                { ParametersEnum.PARAM_LOCAL_FIRMAS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_LOCAL_FIRMAS.ToString(), RecordUID = Guid.Empty, Value = "\\Application\\Firmas" } },
                { ParametersEnum.PARAM_SD_FIRMAS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_SD_FIRMAS.ToString(), RecordUID = Guid.Empty, Value = @"\Storage Card\Firmas" } },
                { ParametersEnum.PARAM_RAIZ_DEL_PGB.ToString(), new Parameter{ Name = ParametersEnum.PARAM_RAIZ_DEL_PGB.ToString(), RecordUID = Guid.Empty, Value = "\\Storage Card" } },
                { ParametersEnum.PARAM_MUNDO_KEYSTORE.ToString(), new Parameter{ Name = ParametersEnum.PARAM_MUNDO_KEYSTORE.ToString(), RecordUID = Guid.Empty, Value = "3" } },
                { ParametersEnum.PARAM_ORIGEN_KEYSTORE.ToString(), new Parameter{ Name = ParametersEnum.PARAM_ORIGEN_KEYSTORE.ToString(), RecordUID = Guid.Empty, Value = "1" } },
                { ParametersEnum.PARAM_ITEMS_NO_ENTREGADOS_REINTENTO.ToString(), new Parameter{ Name = ParametersEnum.PARAM_ITEMS_NO_ENTREGADOS_REINTENTO.ToString(), RecordUID = Guid.Empty, Value = "false" } },
                { ParametersEnum.PARAM_DESBLOQUEO_KEYSTORE.ToString(), new Parameter{ Name = ParametersEnum.PARAM_DESBLOQUEO_KEYSTORE.ToString(), RecordUID = Guid.Empty, Value = "15" } },
                { ParametersEnum.PARAM_CENTROS_ORIGEN_CITIBOXES.ToString(), new Parameter{ Name = ParametersEnum.PARAM_CENTROS_ORIGEN_CITIBOXES.ToString(), RecordUID = Guid.Empty, Value = "SNBX" } },
                { ParametersEnum.PARAM_THREAD_SLEEP.ToString(), new Parameter{ Name = ParametersEnum.PARAM_THREAD_SLEEP.ToString(), RecordUID = Guid.Empty, Value = "5000" } },
                { ParametersEnum.PARAM_REGULACION_ENVIOS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_REGULACION_ENVIOS.ToString(), RecordUID = Guid.Empty, Value = "60" } },
                { ParametersEnum.PARAM_CASILLERO_DIMENSION_DESACTIVADOS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_CASILLERO_DIMENSION_DESACTIVADOS.ToString(), RecordUID = Guid.Empty, Value = "C" } },
                { ParametersEnum.PARAM_APERTURA_DIFERIDA_DIAS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_APERTURA_DIFERIDA_DIAS.ToString(), RecordUID = Guid.Empty, Value = "7" } },
                { ParametersEnum.PARAM_LOCAL_BACKUP.ToString(), new Parameter{ Name = ParametersEnum.PARAM_LOCAL_BACKUP.ToString(), RecordUID = Guid.Empty, Value = "\\Storage Card\\MOBackup" } },
                { ParametersEnum.PARAM_SD_BACKUP.ToString(), new Parameter{ Name = ParametersEnum.PARAM_SD_BACKUP.ToString(), RecordUID = Guid.Empty, Value = "\\Application\\MOBackup" } },
                { ParametersEnum.PARAM_BORRADO_BACKUP_DIAS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_BORRADO_BACKUP_DIAS.ToString(), RecordUID = Guid.Empty, Value = "10" } },
                { ParametersEnum.PARAM_PGB_MOBILE_FOLDER.ToString(), new Parameter{ Name = ParametersEnum.PARAM_PGB_MOBILE_FOLDER.ToString(), RecordUID = Guid.Empty, Value = @"\Application\SD"} },
                { ParametersEnum.PARAM_LOG_TIPOS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_LOG_TIPOS.ToString(), RecordUID = Guid.Empty, Value = "dfim"} },
                { ParametersEnum.PARAM_DIAS_SINCRONIZACION.ToString(), new Parameter{ Name = ParametersEnum.PARAM_DIAS_SINCRONIZACION.ToString(), RecordUID = Guid.Empty, Value = "7"} },
                { ParametersEnum.PARAM_MAXIMO_ITEMS_ULLTIMAS_SYNC.ToString(), new Parameter{ Name = ParametersEnum.PARAM_MAXIMO_ITEMS_ULLTIMAS_SYNC.ToString(), RecordUID = Guid.Empty, Value = "100"} },
                { ParametersEnum.PARAM_MINIMUM_REQUIRED_VERSION.ToString(), new Parameter{ Name = ParametersEnum.PARAM_MINIMUM_REQUIRED_VERSION.ToString(), RecordUID = Guid.Empty, Value = TextSource.GetText("ParametersManager_MinimumRequiredVersion_DefaultParam"), Format = @"\|+"} },
                { ParametersEnum.PARAM_SHOW_MSG_DIFFERENCES.ToString(), new Parameter{ Name = ParametersEnum.PARAM_SHOW_MSG_DIFFERENCES.ToString(), RecordUID = Guid.Empty, Value = "true"} },
                { ParametersEnum.PARAM_CONF_VISUALES_COMPLETARCASILLEROS_TIEMPO.ToString(), new Parameter{ Name = ParametersEnum.PARAM_CONF_VISUALES_COMPLETARCASILLEROS_TIEMPO.ToString(), RecordUID = Guid.Empty, Value = "60"} },
                { ParametersEnum.PARAM_LOCAL_DOCUMENTOS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_LOCAL_DOCUMENTOS.ToString(), RecordUID = Guid.Empty, Value = "\\Application\\Documentos"} },
                { ParametersEnum.PARAM_SD_DOCUMENTOS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_SD_DOCUMENTOS.ToString(), RecordUID = Guid.Empty, Value = @"\Storage Card\Documentos"} },
                { ParametersEnum.PARAM_BORRADO_DOCUMENTOS_DIAS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_BORRADO_DOCUMENTOS_DIAS.ToString(), RecordUID = Guid.Empty, Value = "600"} },
                { ParametersEnum.PARAM_MIN_SPACE_FOR_PICTURES.ToString(), new Parameter{ Name = ParametersEnum.PARAM_MIN_SPACE_FOR_PICTURES.ToString(), RecordUID = Guid.Empty, Value = "10000"} },
                { ParametersEnum.PARAM_MIN_SPACE_FOR_BACKUPS.ToString(), new Parameter{ Name = ParametersEnum.PARAM_MIN_SPACE_FOR_BACKUPS.ToString(), RecordUID = Guid.Empty, Value = "10000"} },
            };

            // Replaces the whole collection. Parameters loaded or added earlier are dropped from
            // memory here.
            Parameters = defaultParameters;

            // This is set again each time defaults are restored, which happens in the constructor
            // and in RemoveAllEntitiesAsync.
            GpsManager.PositionObsoletePeriod = 60;
        }

        /// <summary>
        /// Returns true only when the parameter exists, has a non-empty Format, and its Value
        /// matches that Format as a regular expression. A parameter with no Format therefore counts
        /// as invalid.
        /// </summary>
        public async Task<bool> IsParameterValidAsync(ParametersEnum param)
        {
            var exists = await ExistsAsync(param);

            if (!exists)
            {
                return false;
            }

            if (string.IsNullOrEmpty(Parameters[param.ToString("G")].Format))
            {
                return false;
            }

            var value = Parameters[param.ToString("G")].Value;
            var expression = Parameters[param.ToString("G")].Format;

            // IsMatch looks for a match anywhere in the value. With Format "\|+", the value "a|b"
            // passes and "ab" fails. A null Value is tested as an empty string.
            return Regex.IsMatch(value ?? "", expression);
        }

        /// <summary>
        /// Returns an empty string for an unknown name. Otherwise it returns the Value as stored,
        /// and that may be null.
        /// </summary>
        private string GetValue(ParametersEnum param)
        {
            return !Parameters.ContainsKey(param.ToString("G")) ? string.Empty : Parameters[param.ToString("G")].Value;
        }

        /// <summary>
        /// An unknown name gives defaultValue. A known name whose Value is null or empty throws,
        /// even though the message says the parameter does not exist.
        /// </summary>
        public async Task<T> GetTypedValueAsync<T>(ParametersEnum param, T defaultValue = default(T))
        {
            var exists = await ExistsAsync(param);

            if (!exists)
            {
                return defaultValue;
            }

            var value = GetValue(param);

            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidOperationException($"The parameter {param.ToString("G")} doesn't exist.");
            }

            // The text is converted with the current culture. For example, "30" becomes the int 30
            // and "false" becomes the bool false. For string, the value comes back unchanged. Text
            // that cannot be converted makes ChangeType throw.
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Completes at once, because the lookup is only against the dictionary.
        /// </summary>
        public Task<bool> ExistsAsync(ParametersEnum param) => Task.FromResult(Parameters.ContainsKey(param.ToString("G")));

        private Task OnCollectionChangedAsync(IEnumerable<Parameter> parameters, ListItemOperationEnum operation)
        {
            var changes = GetListOfChanges(parameters, operation);
            return ParameterChangedDispatcher.DispatchChangesAsync(this, changes);
        }

        /// <summary>
        /// Each change is identified by Name, not RecordUID, and the type is always Parameter. An
        /// empty input gives an empty list, which is still dispatched.
        /// </summary>
        private List<ListItemChange> GetListOfChanges(IEnumerable<Parameter> parameters, ListItemOperationEnum operation)
        {
            var changes = new List<ListItemChange>();

            foreach (var parameter in parameters)
            {
                changes.Add(new ListItemChange()
                {
                    ID = parameter.Name,
                    Operation = operation,
                    Type = ListItemChangeTypeEnum.Parameter
                });
            }

            return changes;
        }

        /// <summary>
        /// Returns true only when the name is new. For a known name it runs UpdateEntityAsync and
        /// returns false, whether or not that update matched. A null Name throws from ContainsKey.
        /// </summary>
        public async Task<bool> AddNewEntityAsync(Parameter entity)
        {
            if (Parameters.ContainsKey(entity.Name))
            {
                await UpdateEntityAsync(entity);
                return false;
            }

            // The dictionary holds the caller's object, so later changes the caller makes to it
            // show through here.
            Parameters.Add(entity.Name, entity);
            await DataAccess.Parameters.InsertAsync(entity);
            await OnCollectionChangedAsync(new List<Parameter> { entity }, ListItemOperationEnum.Add);

            return true;
        }

        /// <summary>
        /// Matches by name first, then by a non-empty RecordUID, so an entity with an empty
        /// RecordUID and an unknown name updates nothing.
        /// </summary>
        public async Task<bool> UpdateEntityAsync(Parameter entity)
        {
            var parameter = entity.Name != null && Parameters.TryGetValue(entity.Name, out var byName)
                ? byName
                : Parameters.Values.FirstOrDefault(p => p.RecordUID != Guid.Empty && p.RecordUID == entity.RecordUID);

            if (parameter == null)
            {
                return false;
            }

            // Values are copied onto the held object so that references to it elsewhere see the
            // new values. The held object keeps its own Format.
            foreach (var prop in _propertyList)
            {
                var value = prop.GetValue(entity, null);
                prop.SetValue(parameter, value, null);
            }

            // The store write and the Update notification use the incoming entity, not the held
            // object that was just changed.
            await DataAccess.Parameters.UpdateOrInsertAsync(entity);
            await OnCollectionChangedAsync(new List<Parameter> { entity }, ListItemOperationEnum.Update);

            return true;
        }

        /// <summary>
        /// Matches the first parameter with this RecordUID. Passing Guid.Empty matches a default
        /// that has not yet taken a RecordUID from a stored row.
        /// </summary>
        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            var param = Parameters.Values.Where(p => p.RecordUID == recordUID).FirstOrDefault();

            if (param == null)
            {
                return false;
            }

            // The entry is removed by the parameter's Name, so only that one entry goes.
            Parameters.Remove(param.Name);
            await DataAccess.Parameters.DeleteAsync(param);
            await OnCollectionChangedAsync(new List<Parameter> { param }, ListItemOperationEnum.Delete);

            return true;
        }

        public async Task RemoveAllEntitiesAsync()
        {
            // The snapshot is taken before the reset so the Delete notification can name every
            // parameter that was held, defaults included.
            var currentParameters = Parameters.Values.ToArray();
            Parameters.Clear();
            SetDefaultValues();
            // This empties the stored table. The restored defaults are only in memory afterwards
            // until they are written again.
            await DataAccess.Parameters.DeleteAsync();
            await OnCollectionChangedAsync(currentParameters, ListItemOperationEnum.Delete);
        }

        /// <summary>
        /// Sorts the incoming items by trimmed name into new ones to insert and known ones to
        /// update. It returns RowVersion by RecordUID for both groups, plus the RecordUIDs the
        /// update step could not match.
        /// </summary>
        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<Parameter> list)
        {
            var excludedItems = new List<Guid>();

            if (list.Count <= 0)
            {
                return new AddOrUpdateEntitiesResponse(new Dictionary<Guid, byte[]>(), excludedItems);
            }

            var listToAdd = new List<Parameter>();
            var listToUpdate = new List<Parameter>();

            try
            {
                foreach (var item in list)
                {
                    // The trimmed name is used as the dictionary key, while the item keeps its
                    // untrimmed Name. A null Name throws here, and the exception is logged and
                    // rethrown.
                    var paramName = item.Name.Trim();
                    // A new item is put into Parameters during this loop, so a later item with the
                    // same trimmed name lands in the update list. With two new items both named X,
                    // the first is inserted and the second is applied to it as an update.
                    if (Parameters.ContainsKey(paramName))
                    {
                        // Only the first known item per name is kept for updating. Later
                        // duplicates are dropped from the batch.
                        if (!listToUpdate.Exists(p => p.Name == paramName))
                        {
                            listToUpdate.Add(item);
                        }
                        continue;
                    }

                    if (!listToAdd.Exists(p => p.Name == paramName))
                    {
                        listToAdd.Add(item);
                    }
                    Parameters.Add(paramName, item);
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }

            var itemsUpdated = new Dictionary<Guid, byte[]>();

            // Updates run before inserts, so they see the new items already in the dictionary.
            if (listToUpdate.Count > 0)
            {
                // This call rethrows any failure after logging it.
                var response = await UpdateListOfEntitiesAsync(listToUpdate);
                itemsUpdated = response.ChangedEntities;
                excludedItems.AddRange(response.ExcludedEntities);
            }

            if (listToAdd.Count > 0)
            {
                try
                {
                    await DataAccess.Parameters.InsertAsync(listToAdd);
                }
                catch (Exception ex)
                {
                    await LoggingManager.Instance.ErrorAsync(ex);
                    throw;
                }

                // Add notifications are sent only after the insert succeeds. Update notifications
                // were already sent inside UpdateListOfEntitiesAsync.
                await OnCollectionChangedAsync(listToAdd, ListItemOperationEnum.Add);
            }

            // RowVersion is read from the inserted objects after InsertAsync. A RecordUID repeated
            // across the inserted and updated items makes ToDictionary or Add throw.
            var changedEntities = listToAdd.ToDictionary(s => s.RecordUID, r => r.RowVersion);
            foreach (var updatedItem in itemsUpdated)
            {
                changedEntities.Add(updatedItem.Key, updatedItem.Value);
            }

            return new AddOrUpdateEntitiesResponse(changedEntities, excludedItems);
        }

        /// <summary>
        /// Matches by trimmed name. Names not found are returned as excluded. Any exception, a
        /// store failure included, is logged and then rethrown.
        /// </summary>
        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<Parameter> list)
        {
            try
            {
                var excludedItems = new List<Guid>();

                if (list.Count <= 0)
                {
                    return new AddOrUpdateEntitiesResponse(new Dictionary<Guid, byte[]>(), excludedItems);
                }

                var parametersToUpdate = new List<Parameter>();

                foreach (var entity in list)
                {
                    // A linear scan that compares trimmed names on both sides, so " X" in the
                    // batch finds "X" held here.
                    var objFound = Parameters.Values.FirstOrDefault(p => p.Name.Trim() == entity.Name.Trim());

                    if (objFound == null)
                    {
                        excludedItems.Add(entity.RecordUID);
                        continue;
                    }

                    // Copies onto the held object, and that held object, not the incoming one, is
                    // what gets stored and returned.
                    foreach (var prop in _propertyList)
                    {
                        var value = prop.GetValue(entity, null);
                        prop.SetValue(objFound, value, null);
                    }

                    parametersToUpdate.Add(objFound);
                }

                try
                {
                    // Even when nothing matched, this runs with an empty list, and the log types
                    // and notification below still follow.
                    await DataAccess.Parameters.UpdateOrInsertAsync(parametersToUpdate);
                }
                catch (Exception ex)
                {
                    // A store failure is logged here and then once more by the outer catch before
                    // it is rethrown.
                    await LoggingManager.Instance.ErrorAsync(ex);
                    throw;
                }

                // Log types are re-read after every batch update, whether or not PARAM_LOG_TIPOS
                // was in it; an empty value throws here and the exception is rethrown.
                var logTypesParam = await GetTypedValueAsync<string>(ParametersEnum.PARAM_LOG_TIPOS);
                LoggingManager.Instance.SetLogTypes(logTypesParam);
                await OnCollectionChangedAsync(parametersToUpdate, ListItemOperationEnum.Update);

                // Two updated parameters with the same RecordUID make ToDictionary throw, which
                // is also rethrown.
                return new AddOrUpdateEntitiesResponse(parametersToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes by RecordUID. It returns the RecordUIDs it deleted and the ones in the list that
        /// matched nothing.
        /// </summary>
        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            var excludedItems = new List<Guid>();

            if (list.Count <= 0)
            {
                return new DeleteEntitiesResponse(new List<Guid>(), excludedItems);
            }

            // The join pairs every held parameter with every equal id in the list. A RecordUID
            // given twice yields the same parameter twice in itemsToDelete and in the returned
            // ids.
            var itemsToDelete = Parameters.Values.Join(list, item => item.RecordUID, recordUid => recordUid,
                (item, recordUid) => item).ToList();

            // Except works on distinct values, so an unmatched id listed twice is reported once.
            excludedItems = list.Except(itemsToDelete.Select(s => s.RecordUID)).ToList();

            // Iterates a copy of the pairs, because removing entries while enumerating the
            // dictionary itself would throw. Guid.Empty in the list removes every default that has
            // no stored RecordUID.
            Parameters.ToList().Where(pair => list.Contains(pair.Value.RecordUID)).ToList().ForEach(pair =>
            {
                Parameters.Remove(pair.Key);
            });

            try
            {
                // The entries have already left the dictionary by this point, and they stay out of
                // it if the store delete fails.
                await DataAccess.Parameters.DeleteAsync(itemsToDelete);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }

            // Delete notifications name each removed parameter, once per entry in itemsToDelete.
            await OnCollectionChangedAsync(itemsToDelete, ListItemOperationEnum.Delete);
            return new DeleteEntitiesResponse(itemsToDelete.Select(s => s.RecordUID), excludedItems);
        }
    }
}
