/*
 * Keeps one live configuration object per configuration type, each holding a current string value,
 * and persists those values through the configuration service. InitializeAsync must run first: it
 * stores the device and user dependencies, has ConfigurationsFactoryLogic build the objects with
 * their default values, overwrites those values from the store, and then announces the result.
 * Configurations marked User are read and written per username, and only while a user is logged
 * in. Any other accessibility is read and written globally. Saving records a mobile operation and
 * publishes notifications so listeners can refresh. Reloading from the store is serialised by its
 * own semaphore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Plugins.Barcode;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.AppCenter;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Configuration.ConfigurationTypes;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Notifications;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Configuration;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using MvvmCross;
using MvvmCross.Logging;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Logic.Configuration
{
    public class GeneralConfiguration : IGeneralConfiguration
    {

        /// <summary>
        /// Diccionario con las configuraciones del sistema.
        /// La clave es el tipo de configuración y el valor es el valor de la configuración.
        /// </summary>
        private Dictionary<ConfigurationTypeEnum, ConfigurationBase> _configurations;

        /// <summary>
        /// Each access wraps the dictionary the field points to at that moment. A wrapper taken
        /// before a later InitializeAsync still wraps the old dictionary, which that call clears.
        /// </summary>
        public ReadOnlyDictionary<ConfigurationTypeEnum, ConfigurationBase> Configurations => new ReadOnlyDictionary<ConfigurationTypeEnum, ConfigurationBase>(_configurations);

        protected IBarcodeReader BarcodeReader { get; private set; }

        protected IBluetoothManager BluetoothManager { get; private set; }
        protected IAppCenterManager AppCenterManager { get; }
        
        protected IConfigurationServiceLoader ConfigurationServiceLoader { get; }

        /// <summary>
        /// Stays null until InitializeAsync runs. Every path that checks accessibility or login
        /// state dereferences it, so those members need initialisation first.
        /// </summary>
        protected ILoggedUser LoggedUser { get; private set; }

        protected IMenuOptionsProvider MenuOptionsProvider { get; }

        protected INotificationService NotificationManager { get; }
        
        protected IAsyncLoadableFactory<IParametersManager> ParametersManagerFactory { get; }
        protected IAsyncLoadableFactory<IProfileParametersList> ProfileParametersFactory { get; }
        
        protected ITextSource TextSource { get; }

        /// <summary>
        /// El semaforo permite asegurarnos que el metodo de inicializar las configuraciones
        /// se ejecuta solo una vez, y que el resto de llamadas se quedaran esperando por el semaforo
        /// a que se termine de ejecutar.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _loadGeneralConfigSemaphore = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// Serialises LoadConfigsFromFileAsync, so two reloads never write values into the same
        /// configuration objects at the same time. It is separate from the load semaphore, which
        /// InitializeAsync already holds when it triggers a reload.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _clearConfigSemaphore = new System.Threading.SemaphoreSlim(1, 1);

        /// <summary>
        /// Only the dependencies needed to build and persist configurations are taken here. The
        /// barcode reader, Bluetooth manager and logged user arrive later through InitializeAsync.
        /// </summary>
        public GeneralConfiguration(IAppCenterManager appCenterManager, 
                                    IConfigurationServiceLoader configurationServiceLoader, 
                                    IMenuOptionsProvider menuOptionsProvider, 
                                    INotificationService notificationManager,
                                    IAsyncLoadableFactory<IParametersManager> parametersManagerFactory,
                                    IAsyncLoadableFactory<IProfileParametersList> profileParametersFactory,
                                    ITextSource textSource)
        {
            _configurations = new Dictionary<ConfigurationTypeEnum, ConfigurationBase>();
            
            AppCenterManager = appCenterManager ?? throw new ArgumentNullException(nameof(appCenterManager));
            ConfigurationServiceLoader = configurationServiceLoader ?? throw new ArgumentNullException(nameof(configurationServiceLoader));
            MenuOptionsProvider = menuOptionsProvider ?? throw new ArgumentNullException(nameof(menuOptionsProvider));
            NotificationManager = notificationManager ?? throw new ArgumentNullException(nameof(notificationManager));
            ParametersManagerFactory =
                parametersManagerFactory ?? throw new ArgumentNullException(nameof(parametersManagerFactory));
            ProfileParametersFactory =
                profileParametersFactory ?? throw new ArgumentNullException(nameof(profileParametersFactory));
            TextSource = textSource ?? throw new ArgumentNullException(nameof(textSource));
        }

        /// <summary>
        /// Inicializa las configuraciones
        /// </summary>
        public async Task InitializeAsync(IBarcodeReader barcodeReader, IBluetoothManager bluetoothManager, ILoggedUser loggedUser)
        {
            BarcodeReader = barcodeReader ?? throw new ArgumentNullException(nameof(barcodeReader));
            BluetoothManager = bluetoothManager ?? throw new ArgumentNullException(nameof(bluetoothManager));
            LoggedUser = loggedUser ?? throw new ArgumentNullException(nameof(loggedUser));

            try
            {
                // While this is held, GetConfigurationAsync and every accessor built on it wait.
                // SemaphoreSlim is not reentrant, so nothing in this block may call those
                // accessors.
                await _loadGeneralConfigSemaphore.WaitAsync();
                
                // The defaults must exist before the file load, because the load iterates the
                // dictionary and passes each current value as the fallback for a missing stored
                // entry.
                await LoadConfigsDefaultValuesAsync(barcodeReader, bluetoothManager);

                // Passing true skips each configuration's OnLoadConfigFromFile hook here. The
                // hooks run below, after the semaphore is released.
                await LoadConfigsFromFileAsync(true);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
            finally
            {
                _loadGeneralConfigSemaphore.Release();
            }
            
            // Queued after the release so that any handler reading configuration through
            // GetConfigurationAsync does not wait on a semaphore this method still holds.
            await PublishConfigsChangedNotificationAsync();

            try
            {
                // Runs each load hook with the value just read from the store, outside the
                // semaphore, so hooks are free to call the public accessors.
                foreach (ConfigurationBase c in _configurations.Values)
                {
                    await c.OnLoadConfigFromFile(c.Value);
                }

                await NotificationManager.PublishAsync(new NotificationGeneralConfigurationLoadedMessage(this), "DEFAULT");
                
                IAppCenterManager appCenterManager = AppCenterManager;

                //Obtengo la ServerChannel actual para utilizarlo en el appCenter al posterior
                ServerChannelInfo serverChannelInfo = await GetCurrentServerChannelAsync();

                // The channel must be resolved after the release, because
                // GetCurrentServerChannelAsync goes through GetConfigurationAsync and would
                // otherwise wait on the held semaphore forever.
                await appCenterManager.InitializeAsync(serverChannelInfo);

            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
        }

        /// <summary>
        /// Replaces each configuration's value with the stored one, using the current value as the
        /// fallback when nothing is stored. With calledFromInit false, each configuration's
        /// OnLoadConfigFromFile hook runs right after its value is set.
        /// </summary>
        private async Task LoadConfigsFromFileAsync(bool calledFromInit = false)
        {
            try
            {
                await _clearConfigSemaphore.WaitAsync();

                foreach (var configurationBase in _configurations.Values)
                {
                    var newValue = await GetConfigurationValueAsync(configurationBase.ConfigurationType, configurationBase.ConfigurationPersistenceKey, configurationBase.Value);
                    configurationBase.Value = newValue;
                    
                    if (!calledFromInit)
                    {
                        await configurationBase.OnLoadConfigFromFile(configurationBase.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
                throw;
            }
            finally
            {
                _clearConfigSemaphore.Release();
            }

        }

        /// <summary>
        /// The old dictionary is emptied before the field is pointed at the new one. The factory
        /// receives this instance plus freshly loaded parameter and profile-parameter instances.
        /// </summary>
        private async Task LoadConfigsDefaultValuesAsync(IBarcodeReader barcodeReader, IBluetoothManager bluetoothManager)
        {
            _configurations.Clear();
            _configurations = await ConfigurationsFactoryLogic.InitializeAsync(barcodeReader, bluetoothManager, ConfigurationServiceLoader, this, MenuOptionsProvider, await ParametersManagerFactory.LoadAndGetInstanceAsync(), await ProfileParametersFactory.LoadAndGetInstanceAsync(), TextSource);
        }

        /// <summary>
        /// Used after every change that affects several configurations at once: initialisation,
        /// saving, reloading and login.
        /// </summary>
        private Task PublishConfigsChangedNotificationAsync()
        {
            return NotificationManager.DelayedPublishAsync(new NotificationConfigurationsChangedMessage(this), "DEFAULT", true);
        }
  
        /// <summary>
        /// Devuelve las configuraciones
        /// </summary>
        public async Task<IEnumerable<ConfigurationBase>> GetConfigurationsAsync()
        {
            // Builds the list for the configuration screen from the store rather than from memory,
            // restricted to the entries matching the current login state.
            List<ConfigurationBase> configs = new List<ConfigurationBase>();

            foreach (var config in GetConfigurationList())
            {
                // Language falls back to "ES" and every other entry to the value it holds (its
                // default), as loading from the file does.
                string defaultValue = config.ConfigurationType == ConfigurationTypeEnum.ConfigurationLanguage ? "ES" : config.Value;
                // For User entries with nobody logged in, this returns the fallback without
                // contacting the service.
                string value = await GetConfigurationValueAsync(config.ConfigurationType, config.ConfigurationPersistenceKey, defaultValue);

                //Com se trata de una lista para añadir en la pantalla de configuración, debemos coger la última configuración guardada
                if(config.ConfigurationType == ConfigurationTypeEnum.ConfigurationFrequentMenus)
                {
                    // The frequent-menus entry is produced by that configuration itself from the
                    // stored value. The live object's value is not changed here.
                    configs.Add(await ((ConfigurationFrequentMenus)_configurations[ConfigurationTypeEnum.ConfigurationFrequentMenus]).GetConfigCloneForValue(config, value, this));
                }
                else
                {
                    // Every other entry's live value is overwritten with the stored one before
                    // cloning. Reading the screen list therefore also refreshes memory for these
                    // entries.
                    config.Value = value;
                    configs.Add(config.Clone());
                }
            }

            // Deferred LINQ ordering by Order. The clones already exist, so enumerating the result
            // again reorders the same objects.
            return configs.OrderBy(c => c.Order);
        }

        /// <summary>
        /// Reads a value from the store, unlike the public single-argument overload, which returns
        /// the in-memory value. Indexing the dictionary throws KeyNotFoundException for a type the
        /// factory did not create.
        /// </summary>
        private async Task<string> GetConfigurationValueAsync(ConfigurationTypeEnum configurationType, string configStoreKey, string defaultValue)
        {
            //Si es configuración de usuario y no existe sesión iniciada
            if (_configurations[configurationType].Accessibility == ConfigurationAccessibilityEnum.User &&
                LoggedUser.UserLoggedIn == false) return defaultValue;

            IConfigurationService configService = await GetConfigServiceAsync();

            // User values are keyed by username, so two users on one device keep separate values
            // under the same store key.
            return _configurations[configurationType].Accessibility == ConfigurationAccessibilityEnum.User
                ? await configService.GetUserConfigValueAsync(LoggedUser.User.Username, configStoreKey, defaultValue)
                : await configService.GetConfigValueAsync(configStoreKey, defaultValue);
        }

        /// <summary>
        /// Guarda en el repositorio de propiedades de la aplicación una lista de configuraciones y notifica
        /// sobre los cambios en las configuraciones y que el menú de opciones se debe actualizar
        /// </summary>
        public async Task SaveConfigurationsAsync(IEnumerable<ConfigurationBase> configurations)
        {

            // keepPreviousValue is always false here. Each item goes through the full per-item
            // save: live value update, before-set hook, persistence and mobile operation.
            foreach (ConfigurationBase configuration in configurations)
            {
                await SetConfigurationValueAsync(configuration.ConfigurationType, configuration.ConfigurationPersistenceKey, configuration.Value, false);
            }

            // Esto es así porque, el menú de opciones depende de la configuración

            //Notifico sobre los cambios en las configuraciones que debe actualizar el menú de opciones
            await NotificationManager.DelayedPublishAsync(new NotificationMenuOptionsUpdatedMessage(this), "DEFAULT", true);

            // Both flags are read after the save loop. SetConfigurationValueAsync updates the live
            // object before persisting, so the flags reflect the values just saved.
            bool listBarcodeReaderType = (await GetListBarcodeTypeAsync()) == BarcodeTypeEnum.BarcodeReader.GetStringVal();
            bool selfAssignBarcodeReadertype = (await GetSelfAssignBarcodeTypeAsync()) == BarcodeTypeEnum.BarcodeReader.GetStringVal();

            //Notificar que ha cambiado la configuración del barcode
            await NotificationManager.DelayedPublishAsync(new NotificationConfigurationBarcodeTypeChangedMessage(this, listBarcodeReaderType, selfAssignBarcodeReadertype), "DEFAULT", true);

            //Esto es para actualizar la configuración en caso de que quieran cambiar el idioma o desplazamiento por los areas de logística
            await PublishConfigsChangedNotificationAsync();
        }

        /// <summary>
        /// The hook runs only on a real change, tested with ordinal string equality. Resaving "ES"
        /// over "ES" skips it.
        /// </summary>
        private async Task OnBeforeSaveConfigValueAsync(ConfigurationBase configurationBase, string newValue, string previousValue)
        {
            // Also passes when both values are null, so the hook never runs for a null-to-null
            // save.
            if (newValue == previousValue) return;

            await configurationBase.OnBeforeSetConfigValueAsync(newValue, configurationBase);
        }

        public async Task<string> GetCurrentSyncCultureAsync()
        {
            return await ((ConfigurationLanguage)_configurations[ConfigurationTypeEnum.ConfigurationLanguage]).GetCurrentSyncCultureAsync();
        }

        /// <summary>
        /// Resolves the in-memory key through the channel configuration. It waits on the load
        /// semaphore, which InitializeAsync takes into account.
        /// </summary>
        public async Task<ServerChannelInfo> GetCurrentServerChannelAsync()
        {
            string selectedServerChannelKeyString = await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationServerChannel);
            return ((ConfigurationServerChannel)_configurations[ConfigurationTypeEnum.ConfigurationServerChannel]).GetCurrentServerChannel(selectedServerChannelKeyString);
        }

        public async Task<List<string>> GetCurrentFrequentMenusAsync()
        {
            return await ((ConfigurationFrequentMenus)_configurations[ConfigurationTypeEnum.ConfigurationFrequentMenus]).GetCurrentFrequentMenusAsync();
        }

        public async Task<AssignIncidentGroupInfo> GetCurrentAssignIncidentGroupByAsync()
        {
            string selectedIncidentGroubByKeyString = await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationAssignIncidentGroupBy);
            // Matches the stored key against each group's Id as text. First throws
            // InvalidOperationException when no group matches, for example when the stored value
            // is empty.
            return ((ConfigurationAssignIncidentGroupType)_configurations[ConfigurationTypeEnum.ConfigurationAssignIncidentGroupBy]).AssignIncidentGroupByList.First(a => a.Id.ToString() == selectedIncidentGroubByKeyString);
        }

        /// <summary>
        /// Updates the description for all configurations loaded
        /// </summary>
        public void RefreshConfigurationsDescriptions()
        {
            // Logs a warning and returns instead of throwing when no dictionary exists.
            if(_configurations == null)
            {
                MvxLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Warn, () => "The configurations list is null. The descriptions won't be refreshed.");
                return;
            }

            foreach (KeyValuePair<ConfigurationTypeEnum, ConfigurationBase> entry in _configurations)
            {
                // Every description is reset to the string value of its own enum key, regardless
                // of any description the configuration set itself.
                entry.Value.Description = entry.Key.GetStringVal();
            }
        }

        /// <summary>
        /// Returns the in-memory value and never contacts the store. It reflects the last load or
        /// the last SetConfigurationValueAsync.
        /// </summary>
        public async Task<string> GetConfigurationValueAsync(ConfigurationTypeEnum configurationType)
        {
            var config = await GetConfigurationAsync(configurationType);
            return config.Value;
        }

        /// <summary>
        /// Waits on the load semaphore, so a caller arriving during InitializeAsync gets the
        /// rebuilt object rather than one from the cleared dictionary.
        /// </summary>
        public async Task<ConfigurationBase> GetConfigurationAsync(ConfigurationTypeEnum configurationType)
        {
            try
            {
                await _loadGeneralConfigSemaphore.WaitAsync();

                // Gives a clearer error than the KeyNotFoundException that the direct-indexing
                // accessors in this class raise for the same case.
                if (!_configurations.ContainsKey(configurationType))
                {
                    throw new InvalidOperationException($"The configuration {configurationType:G} hasn't been loaded.");
                }

                return _configurations[configurationType];
            }
            finally
            {
                _loadGeneralConfigSemaphore.Release();
            }
    }

        private List<ConfigurationBase> GetConfigurationList()
        {
            // Exactly one accessibility is selected: User when logged in, Session otherwise.
            // Entries with any other accessibility never appear on the screen list.
            int configurationAccessibilityType = LoggedUser.UserLoggedIn ? (int)ConfigurationAccessibilityEnum.User : (int)ConfigurationAccessibilityEnum.Session;
            return _configurations.Values.Where(c => (int)c.Accessibility == configurationAccessibilityType).ToList();
        }

        /// <summary>
        /// The in-memory value is changed first, and the rest of the work depends on accessibility
        /// and login state. keepPreviousValue is handed to the service unchanged.
        /// </summary>
        public async Task SetConfigurationValueAsync(ConfigurationTypeEnum configurationType, string configStoreKey, string value, bool keepPreviousValue)
        {
            string previousValue = _configurations[configurationType].Value;
            // This assignment happens even when the method returns early below, so a User value
            // set while logged out changes memory only.
            _configurations[configurationType].Value = value;

            bool serverConfigChanged = false;

            if (_configurations[configurationType].Accessibility == ConfigurationAccessibilityEnum.User)
            {
                // Returning here also skips the before-set hook, the mobile operation and any
                // notification.
                if (LoggedUser.UserLoggedIn == false) return;

                // The hook receives the configuration object and runs before persistence.
                // Persistence then reads the value back from that object, so anything the hook
                // assigns is what gets stored.
                await OnBeforeSaveConfigValueAsync(_configurations[configurationType], value, previousValue);
                IConfigurationService configService = await GetConfigServiceAsync();
                await configService.SetUserConfigValueAsync(LoggedUser.User.Username, configStoreKey, _configurations[configurationType].Value, keepPreviousValue);
            }
            else
            {
                // Only non-User configurations can raise the channel-changed notification. For
                // example, changing the channel from "1" to "2" sets the flag, while saving "2"
                // again does not.
                serverConfigChanged = configurationType == ConfigurationTypeEnum.ConfigurationServerChannel && value != previousValue;

                await OnBeforeSaveConfigValueAsync(_configurations[configurationType], value, previousValue);

                IConfigurationService configService = await GetConfigServiceAsync();
                await configService.SetConfigValueAsync(configStoreKey, _configurations[configurationType].Value, keepPreviousValue);
            }

            // Logs the value as passed in, which can differ from the persisted value if the hook
            // altered it.
            await CreateMobileOperationAsync(configurationType, value);

            // Published last, so the channel read here is the one just saved.
            if (serverConfigChanged)
            {
                await NotificationManager.PublishAsync(new NotificationServerChannelChangedMessage(await GetCurrentServerChannelAsync()), "DEFAULT");
            }
        }

        /// <summary>
        /// Failures are caught and recorded as an application error operation, so a failed log
        /// entry never fails the save that triggered it.
        /// </summary>
        public async Task CreateMobileOperationAsync(ConfigurationTypeEnum configurationType, string value)
        {
            try
            {
                string details = configurationType.GetStringVal();
                // Pin values are masked with one asterisk per character, so "1234" is logged as
                // "****". A null value for Pin throws inside the try and is recorded as an error.
                string newValue = configurationType == ConfigurationTypeEnum.Pin ? new string('*', value.Length) : value;

                MobileOperationConfigurationChangedModel configuration = new MobileOperationConfigurationChangedModel
                {
                    Configuration = configurationType.GetStringVal(),
                    NewValue = newValue,
                    Details = details
                };

                await MobileOperationsFactory.ProcessOperationAsync(OperationTypeEnum.MobileConfigurationChanged, configuration);
            }
            catch (Exception ex)
            {
                await MobileOperationsList.Instance.AddApplicationErrorOperationAsync(ex);
            }
        }

        public async Task<PlannedRouteVehicleTypeInfo> GetCurrentPlanRouteVehicleTypeAsync()
        {
            var selectedVehicleType = await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationPlanRouteVehicleType);
            // Same text-matching lookup as the incident-group accessor. An unmatched value throws
            // InvalidOperationException from First.
            return ((ConfigurationPlannedRouteVehicleType)_configurations[ConfigurationTypeEnum.ConfigurationPlanRouteVehicleType]).PlannedRouteVehicleTypesList.First(a => a.Id.ToString() == selectedVehicleType);
        }

        public async Task<string> GetCurrentCultureAsync()
        {
            return await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationLanguage);
        }

        /// <summary>
        /// Reset the actual frequent menu value to a void string
        /// </summary>
        public async Task ResetFrequentMenuValueAsync()
        {
            // Unlike the other frequent-menus accessors, this tolerates a missing entry or
            // dictionary and then only reloads and notifies.
            ConfigurationBase frequentMenusConfig = _configurations?.Values.FirstOrDefault(c => c.ConfigurationType == ConfigurationTypeEnum.ConfigurationFrequentMenus);
            if (frequentMenusConfig != null)
            {
                // Empty is saved as the new value. For a User-level entry with nobody logged in,
                // only memory changes.
                await SetConfigurationValueAsync(frequentMenusConfig.ConfigurationType, frequentMenusConfig.ConfigurationPersistenceKey, string.Empty, false);
            }
            // Reloads with hooks enabled, so every configuration's OnLoadConfigFromFile runs with
            // the freshly stored value.
            await LoadConfigsFromFileAsync();
            await PublishConfigsChangedNotificationAsync();
            // Published immediately, while the configs-changed message above uses the delayed
            // publish.
            await NotificationManager.PublishAsync(new NotificationMenuOptionsUpdatedMessage(this), "DEFAULT");
        }

        /// <summary>
        /// Each configuration runs its own login step first. The reload that follows reads User
        /// entries under the now logged-in username.
        /// </summary>
        public async Task SetConfigsOnUserLoginAsync()
        {
            foreach (var configuration in _configurations.Values)
            {
                await configuration.SetConfigOnUserLoginAsync();
            }

            await LoadConfigsFromFileAsync();
            await PublishConfigsChangedNotificationAsync();
        }

        /// <summary>
        /// Dice cuántos menús usados frecuentemente se muestran en el menú de opciones.
        /// </summary>
        public int GetMaxNumberFrequentMenus()
        {
           return ((ConfigurationFrequentMenus)_configurations[ConfigurationTypeEnum.ConfigurationFrequentMenus]).GetMaxNumberFrequentMenus();
        }

        /// <summary>
        /// ToList hands callers a new list, so adding or removing items does not affect the
        /// configuration's own list.
        /// </summary>
        public List<ServerChannelInfo> GetServerChannelsList()
        {
            return ((ConfigurationServerChannel)_configurations[ConfigurationTypeEnum.ConfigurationServerChannel]).ServerChannelList.ToList();
        }

        /// <summary>
        /// Return the current porcentage is going to use for pickings due notification
        /// </summary>
        public async Task<double> GetPickingsDueNotification()
        {
            if (Convert.ToDouble(await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationPickingsDueNotification)) == int.MinValue)
            {
                return Convert.ToDouble(await ParametersManagerFactory.GetParamAsync<double>(ParametersEnum.PickingDueRemaining));
            }
            else
            {
                // Reads the in-memory value a second time instead of reusing the first conversion.
                return Convert.ToDouble(await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationPickingsDueNotification));
            }
        }

        /// <summary>
        /// Return the current porcentage is going to use for deliveries due notification
        /// </summary>
        public async Task<double> GetDeliveriesDueNotification()
        {
            if (Convert.ToDouble(await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationDeliveriesDueNotification)) == int.MinValue)
            {
                return Convert.ToDouble(await ParametersManagerFactory.GetParamAsync<double>(ParametersEnum.DeliveryDueRemaining));
            }
            else
            {
                return Convert.ToDouble(await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationDeliveriesDueNotification));
            }
        }

        public async Task<string> GetVibrationTypeAsync()
        {
            var value = await GetConfigurationAsync(ConfigurationTypeEnum.ConfigurationVibration);
            return value.Value;
        }

        /// <summary>
        /// Same int.MinValue fallback as the pickings and deliveries variants, using the
        /// traffic-sheet parameter.
        /// </summary>
        public async Task<double> GetTasksDueNotification()
        {
            if (Convert.ToDouble(await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationTasksDueNotification)) == int.MinValue)
            {
                return Convert.ToDouble(await ParametersManagerFactory.GetParamAsync<double>(ParametersEnum.TrafficSheetSettingRemaining));
            }
            else
            {
                return Convert.ToDouble(await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationTasksDueNotification));
            }
        }

        /// <summary>
        /// Picks the factor configuration matching the vehicle type. Any type not listed, including
        /// walking, falls to the default branch.
        /// </summary>
        public async Task<double> GetVehicleTypeSpeedFactor(PlannedRouteVehicleTypeEnum vehicleType)
        {
            switch (vehicleType)
            {
                case PlannedRouteVehicleTypeEnum.Motorcycle:
                    // Commas are turned into dots and the text is parsed with en-US rules, so both
                    // "1,5" and "1.5" give 1.5 whatever the device culture.
                    return double.Parse((await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationFactorMotorcycle)).Replace(",", "."), new System.Globalization.CultureInfo("en-US"));
                case PlannedRouteVehicleTypeEnum.Car:
                    return double.Parse((await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationFactorCar)).Replace(",", "."), new System.Globalization.CultureInfo("en-US"));
                case PlannedRouteVehicleTypeEnum.LCV:
                    return double.Parse((await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationFactorLCV)).Replace(",", "."), new System.Globalization.CultureInfo("en-US"));
                case PlannedRouteVehicleTypeEnum.HCV:
                    return double.Parse((await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationFactorHCV)).Replace(",", "."), new System.Globalization.CultureInfo("en-US"));
                default:
                    return double.Parse((await GetConfigurationValueAsync(ConfigurationTypeEnum.ConfigurationFactorWalk)).Replace(",", "."), new System.Globalization.CultureInfo("en-US"));
            }
        }

        /// <summary>
        /// Refresh the Bluetooth devices list in case the user sends a config update.
        /// </summary>
        public async Task RefreshBluetoothDevicesListAsync()
        {
            // Reloads the device list held by the Bluetooth configuration object. The stored
            // selection value is not changed.
            await ((ConfigurationBluetoothDevices)_configurations[ConfigurationTypeEnum.ConfigurationBluetoothDevice]).LoadBluetoothConfigsAsync();
        }

        public List<BluetoothDevice> GetBluetoothDevicesList()
        {
            return ((ConfigurationBluetoothDevices)_configurations[ConfigurationTypeEnum.ConfigurationBluetoothDevice]).BluetoothDevicesList.ToList();
        }

        public string GetBluetoothDisabledKey()
        {
            return ((ConfigurationBluetoothDevices)_configurations[ConfigurationTypeEnum.ConfigurationBluetoothDevice]).GetBluetoothDisabledKey();
        }

        /// <summary>
        /// Resolved on every call, so each read or write uses whatever service the loader currently
        /// provides.
        /// </summary>
        private Task<IConfigurationService> GetConfigServiceAsync() => ConfigurationServiceLoader.GetConfigurationServiceAsync();

        /// <summary>
        /// The ignore flag is cleared first, so it is already false when the barcode reader type
        /// configuration sets up its providers.
        /// </summary>
        public Task ConfigureBarcodeProvidersOnLogoffAsync()
        {
            //Reset the bluetooth config
            ((ConfigurationBluetoothDevices)_configurations[ConfigurationTypeEnum.ConfigurationBluetoothDevice]).SetIgnoreBluetoothProviderUntilLogoff(false);

            return ((ConfigurationBarcodeReaderType)_configurations[ConfigurationTypeEnum.BarcodeReaderType]).ConfigureBarcodeProvidersOnLogoffAsync();
        }

        /// <summary>
        /// Returns the in-memory value through the semaphore-guarded path. SaveConfigurationsAsync
        /// uses it to build the barcode notification.
        /// </summary>
        public async Task<string> GetListBarcodeTypeAsync()
        {
            var value = await GetConfigurationAsync(ConfigurationTypeEnum.ConfigurationListBarcodeType);
            return value.Value;           
        }

        public async Task<string> GetSelfAssignBarcodeTypeAsync()
        {
           var value = await GetConfigurationAsync(ConfigurationTypeEnum.ConfigurationSelfAssignBarcodeType);
            return value.Value;
        }

        public void SetIgnoreBluetoothProviderUntilLogoff(bool ignore)
        {
            ((ConfigurationBluetoothDevices)_configurations[ConfigurationTypeEnum.ConfigurationBluetoothDevice]).SetIgnoreBluetoothProviderUntilLogoff(ignore);
        }

        /// <summary>
        /// Reads the flag set by SetIgnoreBluetoothProviderUntilLogoff.
        /// ConfigureBarcodeProvidersOnLogoffAsync resets it to false.
        /// </summary>
        public bool GetIgnoreBluetoothBarcodeProviderUntilLogoffVAlue()
        {
            return ((ConfigurationBluetoothDevices)_configurations[ConfigurationTypeEnum.ConfigurationBluetoothDevice]).IgnoreBluetoothBarcodeProviderUntilLogoff;
        }
    }
}
