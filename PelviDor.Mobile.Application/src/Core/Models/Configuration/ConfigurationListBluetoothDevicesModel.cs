using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;

using Newtonsoft.Json;

using MvvmCross;
using MvvmCross.Commands;

using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Bluetooth.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.TwoWay.Result;

using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;

using INotificationService = JalvaNex.Plugins.Notification.INotificationService;

namespace PelviDor.Mobile.Application.Core.Models.Configuration
{
    /// <summary>
    /// MODEL - LISTA DE PARÁMETROS DE CONFIGURACIÓN CON SELECCIÓN EN LISTA DE DISPOSITIVOS BLUETOOTH.
    /// </summary>
    public class ConfigurationListBluetoothDevicesModel : ConfigurationModel
    {
        #region MEMBERS

        /// <summary>
        /// The option confirmed by SaveChanges in this session. Null means nothing has been
        /// confirmed yet, so a refresh falls back to the stored configuration value.
        /// InitializeAsync resets it.
        /// </summary>
        private ConfigurationBluetoothDeviceSelected _currentSelectedOption;
        private ConfigurationBase _configurationBase;
        /// <summary>
        /// True only after a successful connection test in VerifyIfCanSaveAsync. A later refresh
        /// then reselects by DisplayValue, so the confirmed device wins over the stored one.
        /// </summary>
        private bool _saveExecuted;

        //Plugins
        private INotificationService _notificationManager = null;
        private IBluetoothManager _bluetoothManager = null;

        //Configuration
        private IGeneralConfiguration _generalConfiguration = null;

        #endregion

        #region PROPERTIES

        private INotificationService NotificationManager
        {
            // Services are resolved on first use, not in the constructor, so the model can be
            // built before the container holds them.
            get { return _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>()); }
        }

        private IBluetoothManager BluetoothManager
        {
            get { return _bluetoothManager ?? (_bluetoothManager = Mvx.IoCProvider.Resolve<IBluetoothManager>()); }
        }

        private IGeneralConfiguration GeneralConfiguration
        {
            get { return _generalConfiguration ?? (_generalConfiguration = Mvx.IoCProvider.Resolve<IGeneralConfiguration>()); }
        }

        /// <summary>
        /// Referencia al ViewModel que detenta el modelo.
        /// Este nos permite acceder a ciertos servicios internos para la gestión de la selección.
        /// </summary>
        private ConfigurationViewModel _parentViewModel;
        public ConfigurationViewModel ParentViewModel
        {
            get { return _parentViewModel; }
            set
            {
                if (_parentViewModel != value)
                {
                    _parentViewModel = value;
                    RaisePropertyChanged(() => ParentViewModel);
                }
            }
        }

        /// <summary>
        /// Lista de opciones disponibles para escoger de la lista.
        /// </summary>
        private ObservableCollection<ConfigurationBluetoothDeviceSelected> _options;
        public ObservableCollection<ConfigurationBluetoothDeviceSelected> Options
        {
            get { return _options; }
            set
            {
                if (_options != value)
                {
                    _options = value;
                    RaisePropertyChanged(() => Options);
                }
            }
        }

        /// <summary>
        /// Lista de opciones que han sido seleccionadas para la lista.
        /// </summary>
        private ObservableCollection<ConfigurationBluetoothDeviceSelected> _selectedOptions = new ObservableCollection<ConfigurationBluetoothDeviceSelected>();
        [PropagateCollectionChange]
        public ObservableCollection<ConfigurationBluetoothDeviceSelected> SelectedOptions
        {
            get { return _selectedOptions; }
            set
            {
                if (_selectedOptions != value)
                {
                    _selectedOptions = value;
                    RaisePropertyChanged(() => SelectedOptions);
                }
            }
        }

        /// <summary>
        /// Variable para indicar si la lista es de selección simple o múltiple.
        /// </summary>
        public bool SingleSelection => true;

        /// <summary>
        /// Variable donde se almacena la descripción de la selección actual. Para visualizar en pantalla.
        /// </summary>
        private string _displayValue;
        public string DisplayValue
        {
            get { return _displayValue; }
            set
            {
                if (_displayValue != value)
                {
                    _displayValue = value;
                    RaisePropertyChanged(() => DisplayValue);
                }
            }
        }

        /// <summary>
        /// Variable para mostrar errores relativos a la comprobación de los dispositivos Bluetooth sincronizados en el móvil.
        /// </summary>
        private string _bluetoothDevicesError;
        public string BluetoothDevicesError
        {
            get { return _bluetoothDevicesError; }
            set
            {
                if (_bluetoothDevicesError != value)
                {
                    _bluetoothDevicesError = value;
                    RaisePropertyChanged(() => BluetoothDevicesError);
                }
            }
        }

        /// <summary>
        /// COMANDO PARA MOSTRAR OPCIONES DE CONFIGURACIÓN.
        /// </summary>
        private readonly ICommand _showBluetoothDevicesCommand;
        public ICommand ShowBluetoothDevicesCommand { get { return _showBluetoothDevicesCommand; } }

        #endregion
        
        #region CONSTRUCTORS

        public ConfigurationListBluetoothDevicesModel() : base()
        {
            // The async command awaits the Bluetooth check, the list refresh and the dialog in
            // sequence.
            _showBluetoothDevicesCommand = new MvxAsyncCommand(OnShowBluetoothDevices);
        }

        #endregion

        #region METHODS

        /// <summary>
        /// The base properties load first. _configurationBase must be stored before
        /// InitializeAsync, because a later refresh reads its Value.
        /// </summary>
        public override async Task LoadProperties(ConfigurationBase configurationBase)
        {
            //Cargamos las propiedades comunes del modelo padre.
            await base.LoadProperties(configurationBase);

            //Guardamos la representación del parámetro de configuración actual.
            _configurationBase = configurationBase;

            //Inicializamos la listas de elementos seleccionables.
            await InitializeAsync(configurationBase);
        }

        /// <summary>
        /// Inicializa y configura la lista de elementos seleccionables.
        /// </summary>
        private async Task InitializeAsync(ConfigurationBase configuration)
        {
            try
            {
                //Reset
                _currentSelectedOption = null;
                // Reloading starts a new session. Choices confirmed earlier no longer drive the
                // refresh.
                _saveExecuted = false;

                //Leemos las opciones disponibles.
                var options = (configuration as ConfigurationList).Options;

                //Parseamos las opciones obtenidas a la colección de elementos seleccionables y la asignamos a la propiedad bindable.
                var newOptions = new List<ConfigurationBluetoothDeviceSelected>();
                // Initial options come from the configuration list as Key/Value pairs. A refresh
                // later replaces them with the paired devices.
                foreach (var option in options)
                    newOptions.Add(new ConfigurationBluetoothDeviceSelected { Key = option.Key, Description = option.Value });
                Options = new ObservableCollection<ConfigurationBluetoothDeviceSelected>(newOptions);

                //Reiniciamos los elementos seleccionados.
                SelectedOptions = new ObservableCollection<ConfigurationBluetoothDeviceSelected>();

                //Habilitamos la lista.
                Active = true;

                //Obtenemos el valor guardado como valor seleccionable por defecto.
                var savedValue = JsonConvert.DeserializeObject<BluetoothDevice>(configuration.Value);
                // The stored value is a serialized BluetoothDevice. If its MAC address is not
                // among the options, the selection falls back to the option whose key is the
                // disabled key.
                if (options.Count(a => a.Key == savedValue.MacAddress) > 0)
                {
                    //Guardamos la selección actual
                    SelectedOptions.Add(Options.FirstOrDefault(a => a.Key == savedValue.MacAddress));
                }
                else
                {
                    //Guardamos la regresión a la opción por defecto
                    SelectedOptions.Add(Options.FirstOrDefault(a => a.Key == GeneralConfiguration.GetBluetoothDisabledKey()));
                }

                //Guardamos el valor seleccionado para que se visualice en la lista.
                DisplayValue = SelectedOptions.First().Description;
                // The fallback was taken even though the stored device was not the disabled one.
                // This means the stored device is not in the list, so its stored name is shown
                // instead of the disabled label.
                if(SelectedOptions.First().Key == GeneralConfiguration.GetBluetoothDisabledKey() && savedValue.MacAddress != GeneralConfiguration.GetBluetoothDisabledKey())
                {
                    //Elemento no sincronizado en el móvil
                    DisplayValue = savedValue.Name;
                }
                    
                //Comprobamos si Bluetooth está correctamente habilitado en el móvil.
                if(SelectedOptions.First().Key != GeneralConfiguration.GetBluetoothDisabledKey())
                {
                    // Bluetooth state is checked only when a real device is selected. The error
                    // text is set to null when Bluetooth is on, which clears any earlier message.
                    var isBluetoothEnabled = await BluetoothManager.IsBluetoothEnabledAsync();
                    BluetoothDevicesError = (!isBluetoothEnabled ? TextSource.GetText("Label_Item_BluetoothDisabledError") : null);
                }
            }
            catch (Exception ex)
            {
                //Logging
                await LoggingManager.Instance.ErrorAsync(ex);

                //Excepción
                throw ex;
            }
        }

        private async Task OnShowBluetoothDevices()
        {
            try
            {
                //Comprobamos si bluetooth está disponible y activo.
                var bluetoothEnabled = await BluetoothManager.IsBluetoothEnabledAsync();
                // If Bluetooth is off, the user is asked first. Ok opens the OS settings and
                // returns without showing the list. Any other answer, or no response, carries on
                // and shows the list anyway.
                if (!bluetoothEnabled)
                {
                    var response = await NotificationManager.PublishGenericQuestionNotificationAsync(TextSource.GetText("Message_Info_BluetoothNotAvailable"));
                    if(response != null && response.Answer == JalvaNex.Plugins.Notification.Messages.TwoWay.Question.NotificationTwoWayAnswersEnum.Ok)
                    {
                        await BluetoothManager.ShowOSBluetoothSettingsAsync();
                        return;
                    }
                }

                //Obtenemos dispositivos Bluetooth
                await RefreshBluetoothDevicesListAsync();

                //Tratamos de mostrar el dialog para mostrar las opciones.
                await NotificationManager.PublishAsync(new NotificationShowConfigurationBluetoothDevicesMessage(this));
            }
            catch (Exception ex)
            {
                //Logging
                await LoggingManager.Instance.ErrorAsync(ex);

                //Excepción
                throw;
            }
        }

        /// <summary>
        /// Actualizar la lista de dispositivos Bluetooth
        /// </summary>
        private async Task RefreshBluetoothDevicesListAsync()
        {
            // This rebuilds Options from the currently paired devices. The selection is picked in
            // this order: the option confirmed this session, then the stored configuration value,
            // then the disabled-key option. If a save test has passed, the option matching
            // DisplayValue overrides all of these.
            try
            {
                //Actualizamos la lista
                await GeneralConfiguration.RefreshBluetoothDevicesListAsync();

                //Obtenemos los dispositivos Bluetooth
                List<BluetoothDevice> bluetoothDevices = GeneralConfiguration.GetBluetoothDevicesList();
                var newOptions = new List<ConfigurationBluetoothDeviceSelected>();
                foreach (var device in bluetoothDevices)
                {
                    newOptions.Add(new ConfigurationBluetoothDeviceSelected { Key = device.MacAddress, Description = device.Name });
                }
                Options = new ObservableCollection<ConfigurationBluetoothDeviceSelected>(newOptions);

                //Reiniciamos los elementos seleccionados.
                SelectedOptions = new ObservableCollection<ConfigurationBluetoothDeviceSelected>();

                // When a confirmed option exists, the method returns here, so the _saveExecuted
                // step below never runs for it. If the device is no longer paired, the disabled-key
                // option is selected.
                if (_currentSelectedOption != null) 
                {
                    //Actualizamos la selección con la nueva de la lista.
                    SelectedOptions.Clear();
                    SelectedOptions.Add(Options.FirstOrDefault(a => a.Key == _currentSelectedOption.Key) ?? Options.FirstOrDefault(a => a.Key == GeneralConfiguration.GetBluetoothDisabledKey()));
                    // Clear and Add change the collection's contents but not the property itself,
                    // so the property change is raised explicitly to refresh bindings.
                    await RaisePropertyChanged(() => SelectedOptions);
                    return;
                }
                else
                {
                    //Obtenemos el valor guardado como valor por defecto.
                    var savedValue = JsonConvert.DeserializeObject<BluetoothDevice>(_configurationBase.Value);
                    if (bluetoothDevices.Count(a => a.MacAddress == savedValue.MacAddress) > 0)
                    {
                        //Actualizamos la selección con el guardado en el parámetro de configuración
                        SelectedOptions.Clear();
                        SelectedOptions.Add(Options.FirstOrDefault(a => a.Key == savedValue.MacAddress));
                        await RaisePropertyChanged(() => SelectedOptions);
                    }
                    else
                    {
                        //Actualizamos la selección con la opción por defecto
                        SelectedOptions.Clear();
                        SelectedOptions.Add(Options.FirstOrDefault(a => a.Key == GeneralConfiguration.GetBluetoothDisabledKey()));
                        await RaisePropertyChanged(() => SelectedOptions);
                    }
                }

                // This matches by Description rather than Key. Two devices with the same name
                // resolve to the first one in the list.
                if (_saveExecuted)
                {
                    //La lista ha sido correctamente inicializada, actualizamos la selección con la última guardada.
                    SelectedOptions.Clear();
                    SelectedOptions.Add(Options.FirstOrDefault(a => a.Description == DisplayValue));
                    await RaisePropertyChanged(() => SelectedOptions);
                }
            }
            catch (Exception ex)
            {
                //Logging
                await LoggingManager.Instance.ErrorAsync(ex);

                //Actualizamos la selección con la opción por defecto
                SelectedOptions.Clear();
                // A failed refresh is logged and not rethrown. The selection drops to the disabled
                // option so the dialog can still open.
                SelectedOptions.Add(Options.FirstOrDefault(a => a.Key == GeneralConfiguration.GetBluetoothDisabledKey()));
                await RaisePropertyChanged(() => SelectedOptions);
            }
        }

        /// <summary>
        /// Saving "disabled" needs no test and always passes. Any other device must pass a live
        /// connection test. Any exception counts as a failed test.
        /// </summary>
        public async Task<bool> VerifyIfCanSaveAsync()
        {
            try
            {
                //Comprobamos si la opción es cero (deshabilitado)
                if (SelectedOptions.First().Key == GeneralConfiguration.GetBluetoothDisabledKey())
                    return true;

                //Probamos si bluetooth se puede conectar con el lector externo
                bool connectionTest = await Task.Run(() => BluetoothManager.TestBluetoothDeviceConnectionAsync(SelectedOptions.First().Key));

                //Comprobamos si se ha producido una conexión correcta
                _saveExecuted = connectionTest;
                // The user is told only on success. On failure the method returns false silently,
                // and the caller decides what to show.
                if (connectionTest)
                {
                    await NotificationManager.PublishInfoNotificationAsync(TextSource.GetText("Message_Info_ExternalBarcodeReader_Connected"));
                }

                return connectionTest;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// GUARDAR CAMBIOS.
        /// </summary>
        public void SaveChanges()
        {
            //Guardamos los nuevos valores seleccionados
            _currentSelectedOption = SelectedOptions?.First();
            // SaveChanges only confirms the selection in memory. The stored configuration value is
            // not written here.
            DisplayValue = SelectedOptions?.First().Description;
        }

        /// <summary>
        /// DESHACER CAMBIOS.
        /// </summary>
        public async Task UndoChangesAsync()
        {
        }

        #endregion
    }
}
