/*
 * Keeps an in-memory cache of profile parameters keyed by ID, filled from the local store and kept
 * in step with it by the sync methods, which change the dictionary and then write the same change
 * to the store. Four built-in parameters under an internal profile marker are added after each
 * load and after a full clear, and are never written to the store. Lookups split the logged user's
 * profile string on ';' and return the parameters whose profile matches a segment, ignoring case,
 * plus the built-in ones. The boolean and list queries all read from that lookup result. An
 * AsyncLock serializes the lookup and every sync method. Until LoadAsync has run the dictionary is
 * empty, so lookups find nothing, not even the built-in parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Resources.Local;
using JalvaNex.Libraries.Utilities.Extensions;
using Nito.AsyncEx;

namespace PelviDor.Mobile.Business.Logic.UserManagement
{
    public class ProfileParametersList :
        ISyncable<ProfileParameter>,
        IProfileParametersList
    {
        #region Constants
        
        /// <summary>
        /// Profile value given to the built-in parameters; GetParametersAsync matches it exactly
        /// and returns these rows whatever the user's profile is.
        /// </summary>
        private const string InternalProfileKey = "#INTERNALPROFILEKEY#";
        
        #endregion

        #region Members

        /// <summary>
        /// Nito's AsyncLock can be held across awaits but is not reentrant, so code that holds it
        /// must not call GetParametersAsync or any other method that takes it.
        /// </summary>
        private readonly AsyncLock _listLock = new AsyncLock();
        /// <summary>
        /// Keyed by ProfileParameter.ID; Dictionary.Add throws on a repeated ID, which is what
        /// makes a duplicate stored ID or a clash with the built-in IDs 1002 to 1005 fail.
        /// </summary>
        private Dictionary<int, ProfileParameter> _parameters = new Dictionary<int, ProfileParameter>();
        /// <summary>
        /// ProfileParameter's property set, read once here and reused by both update methods to
        /// copy every value except ID onto the cached instance.
        /// </summary>
        private readonly IEnumerable<System.Reflection.PropertyInfo> _propertyList;
        
        #endregion

        #region Properties
        
        protected Store DataAccess { get; }
        protected ILoggedUser LoggedUser { get; }
        protected IAsyncLoadableFactory<ICredentialsList> CredentialsListFactory { get; }

        #endregion
        
        #region Constructors
        
        public ProfileParametersList(IAsyncLoadableFactory<ICredentialsList> credentialsListFactory, ILoggedUser loggedUser, Store dataAccess)
        {
            _propertyList = typeof(ProfileParameter).GetProperties(false, false);
            CredentialsListFactory = credentialsListFactory ?? throw new ArgumentNullException(nameof(credentialsListFactory));
            LoggedUser = loggedUser ?? throw new ArgumentNullException(nameof(loggedUser));
            DataAccess = dataAccess ?? throw new ArgumentNullException(nameof(dataAccess));
        }

        #endregion
        
        #region IAsyncLoadable

        /// <summary>
        /// Reads all stored rows, normalizes numeric profiles to enum names so lookups can compare
        /// by name, then adds the built-in parameters.
        /// </summary>
        public async Task LoadAsync()
        {
            var parameters = await DataAccess.ProfileParameters.SelectAsync();
            // A fresh dictionary replaces the old one rather than clearing it, so a list that was
            // already read from the old dictionary is left as it was.
            _parameters = new Dictionary<int, ProfileParameter>();
            foreach (var parameter in parameters.ToList())
            {
                // For example a stored profile "5" becomes the name of the UserProfileEnum member
                // with value 5, while a non-numeric profile is kept as is.
                parameter.Profile = GetProfileKey(parameter.Profile);
                _parameters.Add(parameter.ID, parameter);
            }

            // Runs after the stored rows are in, so a stored row with ID 1002, 1003, 1004 or 1005
            // makes this Add throw.
            AddDefaultProfileParams();
        }
        #endregion
        
        #region Private Methods

        /// <summary>
        /// Each call creates new instances with fresh RecordUIDs and a null RowVersion; Value holds
        /// the text "true" or "false", which GetParamValueAsync compares ignoring case.
        /// </summary>
        private void AddDefaultProfileParams()
        {

            var showBulkySiteInclusion = new ProfileParameter
            {
                ID = 1002,
                Parameter = ProfileParameterEnum.SHOWBULKSITEINCLUSION.ToString(),
                Profile = InternalProfileKey,
                RecordUID = Guid.NewGuid(),
                RowVersion = null,
                Value = "true"
            };
            _parameters.Add(showBulkySiteInclusion.ID ,showBulkySiteInclusion);
            
            var showWarningAtRetreatment = new ProfileParameter
            {
                ID = 1003,
                Parameter = ProfileParameterEnum.SHOWWARNINGATRETREATMENT.ToString(),
                Profile = InternalProfileKey,
                RecordUID = Guid.NewGuid(),
                RowVersion = null,
                Value = "false"
            };
            _parameters.Add(showWarningAtRetreatment.ID ,showWarningAtRetreatment);
           
            var showRouteOperationImages = new ProfileParameter
            {
                ID = 1004,
                Parameter = ProfileParameterEnum.TAKEROUTEOPERATIONIMAGE.ToString(),
                Profile = InternalProfileKey,
                RecordUID = Guid.NewGuid(),
                RowVersion = null,
                Value = "true"
            };
            _parameters.Add(showRouteOperationImages.ID ,showRouteOperationImages);
            
            var takePictureAtEmptyRoute = new ProfileParameter
            {
                ID = 1005,
                Parameter = ProfileParameterEnum.TAKEPICTUREATEMPTYROUTE.ToString(),
                Profile = InternalProfileKey,
                RecordUID = Guid.NewGuid(),
                RowVersion = null,
                Value = "true"
            };
            _parameters.Add(takePictureAtEmptyRoute.ID ,takePictureAtEmptyRoute);
        }
        
        /// <summary>
        /// The profile must not be null, since Split is called on it; "A;B" gives the segments "A"
        /// and "B", and an empty string gives one empty segment.
        /// </summary>
        private IEnumerable<string> GetProfiles(string userProfile)
        {
            // Separar el perfil en varios
            return userProfile.Split(';');
        }
        #endregion
        
        #region IProfileParametersList

        /// <summary>
        /// Returns false when either user has no credentials; if the first lookup is null the
        /// second is never made.
        /// </summary>
        public async Task<bool> CompareProfilesAsync(string userName1, string userName2)
        {
            var credentials1 = await CredentialsListFactory.GetCredentialsAsync(userName1);
            if (credentials1 == null)
            {
                return false;
            }
            
            var credentials2 = await CredentialsListFactory.GetCredentialsAsync(userName2);
            if (credentials2 == null)
            {
                return false;
            }
            
            var userProfiles1 = GetProfiles(credentials1.Profile);
            var userProfiles2 = GetProfiles(credentials2.Profile);

            // Segments are compared with case-sensitive Contains and the counts of the two lists
            // must be equal. For example "A;A" against "A;B" is false because "B" is missing from
            // the first, while "A;A;B" against "A;B;B" is true.
            return userProfiles1.Count() == userProfiles2.Count() && userProfiles1.All(p => userProfiles2.Contains(p)) && userProfiles2.All(p => userProfiles1.Contains(p));
        }
        
        /// <summary>
        /// Needs LoggedUser.User to be set, as do the other overloads that read the logged user's
        /// profile.
        /// </summary>
        public Task<List<ProfileParameter>> GetParametersAsync()
        {
            return GetParametersAsync(LoggedUser.User.Profile);
        }

        private async Task<List<ProfileParameter>> GetParametersAsync(string profile)
        {

            // Holding the lock here keeps a sync method from changing the dictionary while it is
            // being enumerated.
            using (await _listLock.LockAsync())
            {
                var userProfiles = GetProfiles(profile);

                // Obtener los parámetros propios del perfil y los internos
                var parameters = new List<ProfileParameter>();
                foreach (var item in userProfiles)
                {
                    // The internal rows match on every pass, so a profile with two segments
                    // returns them twice, and all matches for earlier segments come before those
                    // for later ones.
                    parameters.AddRange(_parameters.Values.Where(p => p.Profile.ToLower() == item.ToLower() || p.Profile == InternalProfileKey));
                }
                return parameters;
            }
        }
        
        public Task<ProfileParameter> GetParameterAsync(ProfileParameterEnum param)
        {
            return GetParameterAsync(param.ToString(), LoggedUser.User.Profile);
        }
        
        public Task<ProfileParameter> GetParameterAsync(string param)
        {
            return GetParameterAsync(param, LoggedUser.User.Profile);
        }
        
        /// <summary>
        /// Returns the first match in the list built by GetParametersAsync, or null when no row
        /// matches the name.
        /// </summary>
        private async Task<ProfileParameter> GetParameterAsync(string param, string profile)
        {
            var parameters = await GetParametersAsync(profile);
            return parameters.Where(p=> p.IsParamEqual(param)).FirstOrDefault();
        }
        
        /// <summary>
        /// True only when the parameter exists and its Value equals "true" in any letter case; a
        /// missing row, "1" or "yes" all give false.
        /// </summary>
        public async Task<bool> GetParamValueAsync(ProfileParameterEnum param)
        {
            var profileParamValue = await GetParameterAsync(param);
            return profileParamValue != null && profileParamValue.Value.GetValueIfNull().ToLower() == bool.TrueString.ToLower();
        }
        
        /// <summary>
        /// Merges the FREQUENTMENUS values of every matching row into one ordered list of enum
        /// members without repeats, then caps the list at maxNumberOfFrequentMenus.
        /// </summary>
        public async Task<IEnumerable<ProfileParameterEnum>> GetDefaultMenuOptionsAsync(int maxNumberOfFrequentMenus)
        {
            var parameters = await GetParametersAsync();
            // GetParametersAsync never returns null, so in practice only the empty-result check
            // below takes effect.
            var paramValue =  parameters?.Where(p => p.IsParamEqual(ProfileParameterEnum.FREQUENTMENUS));
            if (paramValue == null || paramValue.Count() == 0)
            {
                // No hay opciones definidas: devolver una lista vacía
                return Enumerable.Empty<ProfileParameterEnum>();
            }

            // Extraer todas los nombres de parámetros informados y parsearlos al valor equivalente del enum
            var defaultMenuOptions = new List<ProfileParameterEnum>();
            foreach (var menuOptions in paramValue)
            {
                if (menuOptions != null && !string.IsNullOrWhiteSpace(menuOptions.Value))
                {
                    // For example a Value of "A; B;;A" gives "A", " B", "" and "A"; the empty
                    // piece is skipped and " B" is trimmed before parsing.
                    foreach (var innerOption in menuOptions.Value.Split(';'))
                    {
                        if (string.IsNullOrWhiteSpace(innerOption))
                        {
                            continue;
                        }
                            
                        var parseOptionResult = innerOption.Trim().Parse2Enum<ProfileParameterEnum>();
                        // The first occurrence keeps its position, so the order of the first
                        // appearances decides which options survive the cap below.
                        if (!defaultMenuOptions.Contains(parseOptionResult))
                        {
                            defaultMenuOptions.Add(parseOptionResult);
                        } 
                    }
                }
            }

            // Take runs lazily over the list; a count of zero or below gives an empty sequence,
            // and a count above the list size returns every option.
            return defaultMenuOptions.Take(maxNumberOfFrequentMenus);
        }

        /// <summary>
        /// Same result as UserProfileAllowsServicesAsync; || stops at the first true check, so the
        /// later lookups are skipped.
        /// </summary>
        public async Task<bool> ProfileAllowsServicesListsAsync()
        {
            return await GetParamValueAsync(ProfileParameterEnum.HD) ||
                   await GetParamValueAsync(ProfileParameterEnum.PK) ||
                   await GetParamValueAsync(ProfileParameterEnum.ALLOWSERVICELISTS);
        }
        
        public async Task<bool> ProfileAllowsDeliveryAssignmentAsync()
        {
            return await GetParamValueAsync(ProfileParameterEnum.ALLOW_DELIVERY_ASSIGNMENT);
        }

        public async Task<bool> ProfileAllowsPickingAssignmentAsync()
        {
            return await GetParamValueAsync(ProfileParameterEnum.ALLOW_PICK_UP_ASSIGNMENT);
        }

        /// <summary>
        /// Only a string that parses as an int is changed; any other profile, null included, comes
        /// back unchanged.
        /// </summary>
        internal static string GetProfileKey(string profile)
        {
            var result = -1;
            if (int.TryParse(profile, out result))
            {
                var userProfile = UserProfileEnum.INVALID;
                // Enum.IsDefined is true only for a number equal to a named member, so any other
                // number keeps INVALID and the method returns the name "INVALID".
                if (Enum.IsDefined(typeof(UserProfileEnum), result))
                {
                    userProfile = (UserProfileEnum) result;
                    
                    // Si el usuario es de traspaso debe obtener el perfil del usuario "normal"
                    // Al ser enum con Flags el perfil del usuario con traspaso es la suma del perfil normal + el perfil de traspaso
                    userProfile = userProfile.Remove(UserProfileEnum.Crossing);
                }
                return userProfile.ToString();
            }
            return profile;
        }
        #endregion

        #region Read Profile Parameters

        /// <summary>
        /// Checks HD, then PK, then ALLOWSERVICELISTS and returns true at the first one whose Value
        /// is "true" in any case.
        /// </summary>
        public async Task<bool> UserProfileAllowsServicesAsync()
        {
            // Comprobar antes de nada si el usuario tiene puesto el parámetro de tipo de recogida a Servicio     HD PK
            var pickupHD = await GetParameterAsync(ProfileParameterEnum.HD);
            // As in GetParamValueAsync, a matching row with a null Value counts as false.
            if (pickupHD != null && pickupHD.Value.GetValueIfNull().ToLower() == bool.TrueString.ToLower())
            {
                return true;    
            }  
            
            var pickupPK = await GetParameterAsync(ProfileParameterEnum.PK);
            if (pickupPK != null && pickupPK.Value.GetValueIfNull().ToLower() == bool.TrueString.ToLower())
            {
                return true;    
            } 
            
            // Parámetro de perfiles ("permitirListados")
            var allowsService = await GetParameterAsync(ProfileParameterEnum.ALLOWSERVICELISTS);
            if (allowsService != null && allowsService.Value.GetValueIfNull().ToLower() == bool.TrueString.ToLower())
            {
                return true;    
            }   
            return false;
        }

        
        /// <summary>
        /// SHOWROUTES is checked first, so a profile with both SHOWROUTES and SHOWROUTESSERVICE set
        /// to true gets Pickup.
        /// </summary>
        public async Task<RouteTypeEnum> UserProfileAllowsVehiclesAsync()
        {
            // Comprobar antes de nada si el usuario tiene puesto el parámetro de tipo de recogida a Traspasos
            var showRouteParam = await GetParameterAsync(ProfileParameterEnum.SHOWROUTES);
            if (showRouteParam != null && showRouteParam.Value.ToLower() == bool.TrueString.ToLower())
            {
                return RouteTypeEnum.Pickup;    
            }  
            
            // Parámetro de perfiles ("permitirRutas")
            var routesParam = await GetParameterAsync(ProfileParameterEnum.SHOWROUTESSERVICE);
            if (routesParam != null && routesParam.Value.ToLower() == bool.TrueString.ToLower())
            {
                return RouteTypeEnum.Delivery;    
            }   
            // Neither parameter is true: the enum's zero value is returned.
            return default(RouteTypeEnum);
        }

        /// <summary>
        /// Makes the two lookups one after the other, services first, and returns the route type
        /// unchanged next to the flag.
        /// </summary>
        public async Task<(bool IsMain, RouteTypeEnum RouteType)> ProfileMainIsRoutesAsync()
        {
            var userAllowsServices    = await UserProfileAllowsServicesAsync();
            var userAllowsVehicle = await UserProfileAllowsVehiclesAsync();
            
            // For example SHOWROUTES "true" with HD, PK and ALLOWSERVICELISTS not "true" gives
            // (true, Pickup); if any of those three is "true" the flag is false whatever the route
            // type.
            return ((userAllowsVehicle == RouteTypeEnum.Delivery || userAllowsVehicle == RouteTypeEnum.Pickup) && !userAllowsServices, userAllowsVehicle);
        }

        /// <summary>
        /// Collects values from every row of the chosen type, since several profile segments can
        /// each contribute one.
        /// </summary>
        public async Task<IEnumerable<string>> GetAllowedAnomaliesAsync(bool isDelivery)
        {
            var userParams = await GetParametersAsync(LoggedUser.User.Profile);
            var anomaliesParamType = isDelivery ? ProfileParameterEnum.ALLOWEDANOMALIESDELIVERY : ProfileParameterEnum.ALLOWEDANOMALIESCOLLECT;
            var anomaliesParams = userParams.Where(p => p.IsParamEqual(anomaliesParamType));

            var anomalies = new List<string>();
            foreach (var anomalyParam in anomaliesParams)
            {
                // A null parameter or a null Value is skipped.
                var anomalyValues = anomalyParam?.Value?.Split(';');
                foreach (var anomaly in anomalyValues ?? Enumerable.Empty<string>())
                {
                    // The check is on the exact string with no trimming, so "a;b" and "b;c" give
                    // a, b, c, while "a; b" keeps " b" as its own entry.
                    if (!anomalies.Contains(anomaly))
                    {
                        anomalies.Add(anomaly);
                    }
                }
            }

            return anomalies;
        }

        /// <summary>
        /// Same walk as GetAllowedAnomaliesAsync over the delivery or collection finalize-point
        /// parameter.
        /// </summary>
        public async Task<IEnumerable<string>> GetAllowedFinalizePointCornersAsync(bool isDelivery)
        {
            var userParams = await GetParametersAsync(LoggedUser.User.Profile);
            var anomaliesParamType = isDelivery ? ProfileParameterEnum.ALLOWEDDELIVERYFINALIZEPOINTCORNERS : ProfileParameterEnum.ALLOWEDCOLLECTIONFINALIZEPOINTCORNERS;
            var anomaliesParams = userParams.Where(p => p.IsParamEqual(anomaliesParamType));

            var anomalies = new List<string>();
            foreach (var anomalyParam in anomaliesParams)
            {
                var anomalyValues = anomalyParam?.Value?.Split(';');
                foreach (var anomaly in anomalyValues ?? Enumerable.Empty<string>())
                {
                    if (!anomalies.Contains(anomaly))
                    {
                        // Values are stored lowercased, so callers should compare against
                        // lowercase text.
                        anomalies.Add(anomaly.ToLower());
                    }
                }
            }

            return anomalies;
        }

        #endregion
        
        #region ISyncable
        

        /// <summary>
        /// The dictionary is changed before the store, so a repeated ID throws in Add and nothing
        /// is inserted.
        /// </summary>
        public async Task<bool> AddNewEntityAsync(ProfileParameter entity)
        {
            using (await _listLock.LockAsync())
            {
                _parameters.Add(entity.ID ,entity);
               
                await DataAccess.ProfileParameters.InsertAsync(entity);
                return true;
            }
        }

        /// <summary>
        /// Returns false with no store write when the ID is not cached; otherwise the cached
        /// instance is changed in place, so lists already returned by GetParametersAsync see the
        /// new values.
        /// </summary>
        public async Task<bool> UpdateEntityAsync(ProfileParameter entity)
        {
            using (await _listLock.LockAsync())
            {
                if (!_parameters.ContainsKey(entity.ID))
                {
                    return false;
                }
                
                var parameterToUpdate = _parameters[entity.ID];

                // ID is skipped to keep the dictionary key and the instance in agreement. Profile
                // is copied as given, without the mapping that LoadAsync applies, so it must
                // already be in the form that lookups compare against.
                foreach (var property in _propertyList)
                {
                    if (property.Name == nameof(ProfileParameter.ID))
                    {
                        continue;
                    }

                    var newValue = property.GetValue(entity, null);
                    property.SetValue(parameterToUpdate, newValue, null);
                }

                // The incoming entity is written to the store, not the cached instance, although
                // the two now carry the same values.
                await DataAccess.ProfileParameters.UpdateAsync(entity);

                return true;
            }
        }

        /// <summary>
        /// Looks the row up by RecordUID with a linear scan, then removes it by its ID key; returns
        /// false when no cached row has that RecordUID.
        /// </summary>
        public async Task<bool> RemoveEntityAsync(Guid recordUID)
        {
            using (await _listLock.LockAsync())
            {
                var parameterToDelete = _parameters.Values.Where(c => c.RecordUID == recordUID).FirstOrDefault();
                if (parameterToDelete == null)
                {
                    return false;
                }
                
                _parameters.Remove(parameterToDelete.ID);

                await DataAccess.ProfileParameters.DeleteAsync(parameterToDelete);
                
                return true;
            }
        }

        /// <summary>
        /// Splits the input into new rows, which are cached and upserted in one store call, and
        /// rows whose ID is already cached, which are reported back by RecordUID.
        /// </summary>
        public async Task<AddOrUpdateEntitiesResponse> AddListOfEntitiesAsync(List<ProfileParameter> list)
        {
            using (await _listLock.LockAsync())
            {
                List<Guid> excludedItems = new List<Guid>();
                var addedItems = new List<ProfileParameter>();
                
                foreach (var parameter in list)
                {
                    // The check also sees rows added earlier in this loop, so a second item with
                    // the same ID in one list is excluded.
                    if (_parameters.ContainsKey(parameter.ID))
                    {
                        excludedItems.Add(parameter.RecordUID);
                    }
                    else
                    {
                        _parameters.Add(parameter.ID ,parameter);
                        addedItems.Add(parameter);
                    }
                }
                
                // Called even when nothing was added, in which case it receives an empty list.
                await DataAccess.ProfileParameters.UpdateOrInsertAsync(addedItems);

                // The response maps each added RecordUID to its RowVersion; ToDictionary throws if
                // two added rows share a RecordUID.
                return new AddOrUpdateEntitiesResponse(addedItems.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
            }
        }

        /// <summary>
        /// For each incoming row with a cached ID, copies its values onto the cached instance; rows
        /// with unknown IDs are reported as excluded and the updated instances go to the store in
        /// one call.
        /// </summary>
        public async Task<AddOrUpdateEntitiesResponse> UpdateListOfEntitiesAsync(List<ProfileParameter> list)
        {
            using (await _listLock.LockAsync())
            {
                List<Guid> excludedItems = new List<Guid>();
                var paramsToUpdate = new List<ProfileParameter>();
                
                foreach (var parameter in list)
                {
                    // Unknown IDs give null here, which sends the row to the excluded list.
                    var configToUpdate = _parameters.ContainsKey(parameter.ID) ? _parameters[parameter.ID] : null;

                    if (configToUpdate == null)
                    {
                        excludedItems.Add(parameter.RecordUID);
                        continue;
                    }
                    
                    foreach (var property in _propertyList)
                    {
                        if (property.Name == nameof(ProfileParameter.ID))
                        {
                             continue;
                        }

                        var newValue = property.GetValue(parameter, null);
                        property.SetValue(configToUpdate, newValue, null);
                    }
                    paramsToUpdate.Add(configToUpdate);
                }

                await DataAccess.ProfileParameters.UpdateAsync(paramsToUpdate);
                
                // Keys and RowVersions are read from the cached instances after the copy, so they
                // carry the values that came in.
                return new AddOrUpdateEntitiesResponse(paramsToUpdate.ToDictionary(s => s.RecordUID, r => r.RowVersion), excludedItems);
            }
        }

        /// <summary>
        /// Leaves the cache holding only the built-in rows, with new RecordUIDs, while the
        /// parameterless DeleteAsync is called on the store's profile parameters.
        /// </summary>
        public async Task RemoveAllEntitiesAsync()
        {
            using (await _listLock.LockAsync())
            {
                _parameters.Clear();
                
                // No eliminar parámetros internos: necesarios para el funcionamiento de la aplicación
                AddDefaultProfileParams();
                
                await DataAccess.ProfileParameters.DeleteAsync();
            }
        }

        /// <summary>
        /// Matches the given RecordUIDs against cached rows, removes those from the cache and the
        /// store, and reports both the removed and the unmatched ids.
        /// </summary>
        public async Task<DeleteEntitiesResponse> RemoveListOfEntitiesAsync(List<Guid> list)
        {
            using (await _listLock.LockAsync())
            {
                // An inner join on RecordUID keeps only cached rows whose id is in the list, so
                // ids with no cached row drop out here.
                var paramsToDelete = _parameters.Values.Join(list,
                    param => param.RecordUID,
                    recordUid => recordUid,
                    (param, recordUid) => param
                ).ToList();

                // For example a list of g1 and g2 where only g1 is cached deletes that row and
                // reports g2 as excluded; Except also drops repeated ids.
                var excludedItems = list.Except(paramsToDelete.Select(s => s.RecordUID)).ToList();
                paramsToDelete.ForEach(param => { _parameters.Remove(param.ID); });
                
                await DataAccess.ProfileParameters.DeleteAsync(paramsToDelete);

                return new DeleteEntitiesResponse(paramsToDelete.Select(s => s.RecordUID), excludedItems);
            }
        }
        #endregion
    }
}
