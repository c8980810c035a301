using Android.Content;
using Android.OS;
using Android.Runtime;
using JalvaNex.Libraries.Core;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Scanners;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;
using Environment = System.Environment;

namespace PelviDor.Mobile.Application.Droid.Scanner.Unitech
{
    /// <summary>
    /// Provider for Unitech handhelds. It drives the scan service only through broadcasts. Each
    /// read arrives as two broadcasts: the barcode text first, then its type. The two are paired in
    /// arrival order through a queue.
    /// </summary>
    public class UnitechScannerProvider : ScannerProvider
    {
        #region PROPIEDADES ESTATICAS
        /// <summary>
        /// Cadena base con la que se identifica el manufacturer del dispositivo Unitech
        /// </summary>
        protected const string UNITECH_MANUFACTURER_DEFAULTNAME = "unitech_electronics";

        /// <summary>
        /// Extra que contiene el string con el código de barras leido
        /// </summary>
        protected const string INTENT_DATA_EXTRAS = "text";

        /// <summary>
        /// Extra que contiene el string con el codigo de lectura software de barras (scan)
        /// </summary>
        protected const string INTENT_SOFTWARESCAN_EXTRAS = "scan";

        /// <summary>
        /// Extra que contiene el string con el estado habilitado o deshabilitado del tecleado de la pistola
        /// </summary>
        protected const string INTENT_SCAN2KEY_SETTINGS_EXTRAS = "scan2key";

        /// <summary>
        /// Extra que contiene el string con el tiempo inactivo para volver a enviar un codigo de barras recibido
        /// </summary>
        protected const string INTENT_TIMEOUT_EXTRAS = "keepscan";
        #endregion

        #region VARIABLES PRIVADAS
        /// <summary>
        /// BroadcastReceiver privado para la recepción de los mensajes del Intent de lectura de CB
        /// </summary>
        private ScannerBroadcastReceiver _scannerDataBroadcastReceiver;

        /// <summary>
        /// BroadcastReceiver privado para la recepción de los mensajes del Intent del tipo de barcode
        /// </summary>
        private ScannerBroadcastReceiver _scannerDataTypeBroadcastReceiver;

        /// <summary>
        /// Flag que indica si esta en curso una operación de lectura de barcode
        /// </summary>
        private bool _hasOngoingScan = false;

        /// <summary>
        /// Timer privado para poder controlar el time out en los reads entrantes
        /// </summary>
        private readonly Timer _readerTimeoutTimer;

        /// <summary>
        /// Cola de códigos de barras leidos a la espera de recibir su tipo de barcode
        /// </summary>
        private readonly ConcurrentQueue<string> _barcodesReadQueue = new ConcurrentQueue<string>();
        #endregion

        #region PÚBLICAS OVERRIDE PROPIEDADES
        /// <summary>
        /// Indica las características que dispone este proveedor de Scanner
        /// </summary>
        public override ScannerFeaturesEnum Features { get { return ScannerFeaturesEnum.ContinuousScanning | ScannerFeaturesEnum.ManualScanning | ScannerFeaturesEnum.ScanTrigger; } }

        /// <summary>
        /// Indica el origen del provider
        /// </summary>
        public override ScannerSourceEnum Source { get { return ScannerSourceEnum.Scanner; } }
        #endregion

        #region PROTECTED PROPIEDADES
        /// <summary>
        /// En Xamarin.Android, devolvemos el contexto actual de la aplicación
        /// </summary>
        protected Context CurrentContext
        {
            // Resolved on every access rather than cached, so it always uses the current
            // application context. The application context outlives activities, so receivers
            // registered on it are not tied to any screen.
            get
            {
                IMvxAndroidGlobals androidGlobals = Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
                return androidGlobals.ApplicationContext;
            }
        }

        /// <summary>
        /// Retardo entre lecturas entrantes al activar el modo continuo de lectura
        /// </summary>
        protected TimeSpan DelayBetweenScansInContinuousMode { get; private set; }
        #endregion

        #region PÚBLICOS OVERRIDE MÉTODOS BASE
        /// <summary>
        /// Este método obtiene una lista de los dispositivos conocidos actualmente por el proveedor.
        /// </summary>
        public override IEnumerable<ScannerDeviceInfo> GetKnownSupportedDevices()
        {
            // The model name is for reporting only. Support is decided by manufacturer alone in
            // IsSupportedDeviceAsync.
            return new List<ScannerDeviceInfo>{ new ScannerDeviceInfo { Manufacturer = UNITECH_MANUFACTURER_DEFAULTNAME, Model = "pa760"} };
        }
        #endregion

        #region PUBLIC PROPIEDADES
        /// <summary>
        /// Acción del broadcast receiver a registrar
        /// </summary>
        [ScannerProviderConfiguration]
        protected string IntentDataActionName { get; private set; } = "unitech.scanservice.data";

        /// <summary>
        /// Acción del broadcast receiver a registrar
        /// </summary>
        [ScannerProviderConfiguration]
        protected string IntentDataTypeActionName { get; private set; } = "unitech.scanservice.datatype";

        /// <summary>
        /// Acción del intent a lanzar para iniciar in cancelar la lectura por software
        /// </summary>
        [ScannerProviderConfiguration]
        protected string IntentSoftwareScanActionName { get; private set; } = "unitech.scanservice.software_scankey";

        /// <summary>
        /// Acción del intent a lanzar con el que ajustar el estado del tecleado en la pistola
        /// </summary>
        [ScannerProviderConfiguration]
        protected string IntentScan2KeySettingActionName { get; private set; } = "unitech.scanservice.scan2key_setting";

        /// <summary>
        /// Acción del intent a lanzar con el que ajustar el estado del keepscan
        /// </summary>
        [ScannerProviderConfiguration]
        protected string IntentScanTimeoutActionName { get; private set; } = "unitech.scanservice.keepscan";

        /// <summary>
        /// Acción del intent a lanzar para ajustar los parámetros del servicio de lectura
        /// </summary>
        protected string IntentScanserviceSettingsActionName { get; private set; } = "unitech.scanservice.setting";

        /// <summary>
        /// Acción del intent a lanzar para añadir la lectura de todas las simbologias a partir de la API11
        /// </summary>
        [ScannerProviderConfiguration]
        protected string IntentEnableAllSymbologiesActionName { get; private set; } = "unitech.scanservice.enable_all";

        /// <summary>
        /// Tiempo en segundos qeu estará activa la lectura de barcode (por defecto 15s)
        /// </summary>
        [ScannerProviderConfiguration]
        public int BarcodeTimeout { get; private set; } = 15;

        /// <summary>
        /// Descripción del provider, utilizada en los diagnósticos
        /// </summary>
        public override string Description { get; set; } = "Unitech Provider";
        #endregion

        #region CONSTRUCTORES
        /// <summary>
        /// Implementación por defecto del constructor de la clase
        /// </summary>
        public UnitechScannerProvider()
        {
            // A System.Timers.Timer raises Elapsed on a thread-pool thread and repeats until
            // stopped, because AutoReset defaults to true. Every path that ends a scan therefore
            // has to call Stop.
            _readerTimeoutTimer = new Timer();
            _readerTimeoutTimer.Elapsed += OnReaderTimeout;
        }
        #endregion

        #region PUBLIC OVERRIDE METODOS
        /// <summary>
        /// Override, Configura intent extras, acción del Receiver y flags necesarios
        /// </summary>
        /// <param name="configValues"></param>
        /// <returns></returns>
        public async override Task ConfigureAsync(IDictionary<string, string> configValues)
        {
            // Primero, invocar a la configuracion principal
            await base.ConfigureAsync(configValues);
            // Desactivar el modo teclado ya que no hay forma de ignorar el broadcast receiver
            using (var settingIntent = new Intent())
            {
                // Keyboard output is turned off first. Otherwise the same read would also be typed
                // into the focused field as well as arriving through the receiver.
                settingIntent.SetAction(IntentScan2KeySettingActionName);
                settingIntent.PutExtra(INTENT_SCAN2KEY_SETTINGS_EXTRAS, false);
                CurrentContext.SendBroadcast(settingIntent);
            }

            using (var settingIntent = new Intent())
            {
                // Ajustar el tiempo de lectura del servicio
                settingIntent.SetAction(IntentScanserviceSettingsActionName);
                // The service reads these values as a flat set of extras, so the bundle is merged
                // into the intent with PutExtras rather than nested.
                var bundle = new Bundle();
                bundle.PutInt("TYPE", 4);
                bundle.PutInt("INDEX", 2);
                bundle.PutBoolean("EXTEND", false);
                bundle.PutByte("NUM", unchecked((sbyte)0x88));
                // The service takes a tenth of the value used for the local timer. With the
                // default of 15 this sends 150, while StartReaderTimeout sets 15000 ms.
                bundle.PutInt("VALUE", BarcodeTimeout * 10);
                settingIntent.PutExtras(bundle);

                // Sent before the enable-all broadcast. Each broadcast is independent, so their
                // order only matters if the service applies them in the order received.
                CurrentContext.SendBroadcast(settingIntent);
            }

            using (var settingIntent = new Intent())
            {
                // Añadir código de barras en todas las simbologias
                settingIntent.SetAction(IntentEnableAllSymbologiesActionName);
                CurrentContext.SendBroadcast(settingIntent);
            };
        }

        /// <summary>
        /// Indica Si el dispositivo es o no soportado con el Nombre del Manufacturer y el nombre del modelo del dispositivo
        /// </summary>
        /// <param name="manufacturer"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public override Task<bool> IsSupportedDeviceAsync(string manufacturer, string model)
        {
            // The comparison is against the lowercase constant, so the manufacturer string is
            // lowered first. A null manufacturer throws here instead of falling through to the
            // base check.
            if (manufacturer.ToLower() == UNITECH_MANUFACTURER_DEFAULTNAME)
            {
                return Task.FromResult(true);
            }
            else
            {
                return base.IsSupportedDeviceAsync(manufacturer, model);
            }
        }

        /// <summary>
        /// Deshabilita el lector de barcode
        /// </summary>
        public override async Task DisableAsync()
        {
            try
            {
                // Stops any scan and its timer before the receivers are removed. A read that
                // arrives after this point finds no registered receiver.
                await CancelScanAsync();
                UnregisterScannerBroadcastReceiver();
                // Any failure in shutdown is swallowed, so DisableAsync never reports an error to
                // the caller.
                await base.DisableAsync();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Habilita el lector de barcode
        /// </summary>
        public override async Task EnableAsync()
        {
            try
            {
                // Registrar los broadcast receivers de lectura de barcode
                CreateScannerBroadcastReceiver();
                await base.EnableAsync();
                await Listener.OnScannerEnabledAsync(this);
            }
            catch (Exception e)
            {
                // On failure the listener is told through the error callback instead of the
                // exception being thrown to the caller.
                await Listener.OnScannerEnableErrorAsync(this, e);
            }
        }

        /// <summary>
        /// Método privado para cancelar el time out establecido en la sesión actual de lectura del Scanner.
        /// </summary>
        private void OnReaderTimeout(object sender, ElapsedEventArgs e)
        {
            // Runs on a thread-pool thread. The returned task is already complete, so not awaiting
            // it loses nothing.
            CancelScanAsync();
        }

        /// <summary>
        /// Sobreescribe la funcionalidad base para apagar el lector de código de barra del dispositivo.
        /// </summary>
        public override Task CancelScanAsync()
        {
            // The flag is cleared before the stop broadcast. A type intent that is already being
            // handled then takes the else branch and does not schedule another scan.
            _hasOngoingScan = false;
            SendSoftwareScanIntent(false);
            // The null check covers a call made before the constructor has assigned the timer.
            _readerTimeoutTimer?.Stop();
            return Task.FromResult(true);
        }
        /// <summary>
        /// Sobreescribe la funcionalidad base para activar el lector de código de barra del dispositivo.
        /// </summary>
        public override Task ScanAsync()
        {
            // The flag is set before the broadcast so that a read arriving quickly is seen as part
            // of an active scan.
            _hasOngoingScan = true;
            SendSoftwareScanIntent(true);
            // Restarted on every scan, including each repeat in continuous mode. The timeout
            // therefore measures idle time since the last scan started, not the total session
            // time.
            StartReaderTimeout();
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sobreescribe la funcionalidad base iniciar una lectura de barcode en modo ScanContinuously
        /// </summary>
        /// <param name="delayBetweenScans"></param>
        /// <returns></returns>
        public override Task ScanContinuouslyAsync(TimeSpan delayBetweenScans)
        {
            // The delay is stored for HandleScanDataTypeIntent to use between repeats. The device
            // itself is only told to run a single scan.
            DelayBetweenScansInContinuousMode = delayBetweenScans;
            return ScanAsync();
        }

        /// <summary>
        /// Método privado para activar y poner en marcha el control de time out de la sesión actual de lectura
        /// </summary>
        private void StartReaderTimeout()
        {
            // Stop before Start resets the countdown. Starting an already-running timer alone
            // would not restart its interval.
            _readerTimeoutTimer.Stop();
            // Seconds converted to milliseconds: the default of 15 gives 15000.
            _readerTimeoutTimer.Interval = BarcodeTimeout * 1000;
            _readerTimeoutTimer.Start();
        }

        /// <summary>
        /// Metodo publico base al que se invoca desde fuera para iniciar un ToggleScan sobre el dispositivo
        /// </summary>
        /// <returns></returns>
        public override Task ToggleScanAsync(TimeSpan? delayBetweenScans)
        {
            // A second press while a scan is active always cancels it, whatever the mode.
            if (_hasOngoingScan == true)
            {
                return CancelScanAsync();
            }
            else if (ContinuousMode == true)
            {
                // Only the continuous branch reads the delay. A null argument takes the delay
                // stored by the last continuous scan.
                var delay = delayBetweenScans ?? DelayBetweenScansInContinuousMode;
                return ScanContinuouslyAsync(delay);
            }
            else
            {
                return ScanAsync();
            }
        }

        /// <summary>
        /// Envía un intent para iniciar o cancelar una operación de lectura software en la pistola
        /// </summary>
        /// <param name="scan">True o False dependiendo si queremos iniciar o cancelar una operación de lectura</param>
        /// <returns></returns>
        private void SendSoftwareScanIntent(bool scan)
        {
            using (var startScanIntent = new Intent())
            {
                startScanIntent.SetAction(IntentSoftwareScanActionName);
                // The same extra with true starts a software trigger and with false releases it.
                startScanIntent.PutExtra(INTENT_SOFTWARESCAN_EXTRAS, scan);
                CurrentContext.SendBroadcast(startScanIntent);
            }
        }
        #endregion

        #region INTERNAL METODOS
        /// <summary>
        /// Maneja los intents recibidos desde los Broadcast Receivers
        /// </summary>
        /// <param name="broadcastReceiverIntent">Intent que se ha enviado al broadcast receiver</param>
        internal Task HandleIntentAsync(Intent broadcastReceiverIntent)
        {
            // The receivers each listen to a single action, but both share this entry point, so
            // the intent is routed here by comparing its action.
            if (broadcastReceiverIntent.Action == IntentDataActionName == true)
            {
                return HandleScanDataIntent(broadcastReceiverIntent);
            }
            else if (broadcastReceiverIntent.Action == IntentDataTypeActionName == true)
            {
                return HandleScanDataTypeIntent(broadcastReceiverIntent);
            }
            // Intents with any other action are ignored.
            return Task.CompletedTask;
        }
        #endregion

        #region PRIVATE METODOS
        /// <summary>
        /// Rutina que recupera el barcode entrante y lo encola a la espera de recibir su tipo de barcode
        /// </summary>
        /// <param name="intent"></param>
        private async Task HandleScanDataIntent(Intent intent)
        {
            try
            {
                // Recuperar el string con el CB y trimearlo si es necesario
                var barcodeString = intent.GetStringExtra(INTENT_DATA_EXTRAS);
                // Only newline characters are stripped from both ends, which removes a trailing
                // line break the service may append. A missing extra leaves the string null, and
                // Trim then throws; that exception is reported as a scan error.
                barcodeString = barcodeString.Trim(Environment.NewLine.ToCharArray());

                // The text waits here until its type broadcast arrives. If type broadcasts are
                // lost or reordered, later barcodes get paired with the wrong type.
                _barcodesReadQueue.Enqueue(barcodeString);
            }
            catch (Exception ex)
            {
                await Listener.OnScanErrorAsync(this, ex);
            }
        }

        /// <summary>
        /// Procesa la lectura de tipo de barcode entrante
        /// </summary>
        /// <param name="intent">Intent entrante con los datos de barcodetype</param>
        private async Task HandleScanDataTypeIntent(Intent intent)
        {
            try
            {
                // Notificar el evento de lectura al scanner parseando el tipo de codigo
                var value = intent.GetIntExtra(INTENT_DATA_EXTRAS, -1);
                // A type broadcast with no queued barcode produces no result. The continuous-mode
                // logic below still runs.
                if (_barcodesReadQueue.TryDequeue(out string barcodeString))
                {
                    await Listener.OnScanResultAsync(this, new ScanResult(barcodeString, Source, GetParsedSymbology(value)));
                }
            }
            catch (Exception ex)
            {
                await Listener.OnScanErrorAsync(this, ex);
            }

            // Runs even when notifying the listener failed, so an error in one read does not stop
            // continuous scanning.
            if (ContinuousMode == true && _hasOngoingScan == true)
            {
                // Habría que establecer un delay entre el fin de la lectura y el ini de la siguiente si se ha
                // indicado este parámetro en el modo lectura continuo
                // Hay que hacerlo asi porque la pistola no hace "rebote" entre lecturas si el tipo de barcode es siempre
                // el mismo
                new Handler().PostDelayed(() =>
                {
                    // ScanAsync restarts the timeout. In continuous mode, the timer only fires
                    // after a full timeout with no reads.
                    if (_hasOngoingScan == true)
                    {
                        ScanAsync();
                    }
                }, (long)DelayBetweenScansInContinuousMode.TotalMilliseconds);
            }
            else
            {
                // A single scan ends at its first typed result, so the timer and the flag are
                // reset here instead of waiting for the timeout.
                _readerTimeoutTimer.Stop();
                _hasOngoingScan = false;
            }
        }


        /// <summary>
        /// Registra los broadcast receivers que recibirán la siguiente lectura de barcode
        /// </summary>
        protected virtual void CreateScannerBroadcastReceiver()
        {
            // After Dispose the managed peer's Handle becomes zero. That case is treated like
            // null, so a fresh receiver is created and registered.
            if (_scannerDataBroadcastReceiver == null || _scannerDataBroadcastReceiver.Handle == IntPtr.Zero)
            {
                // Registrar el BroadcastReceiver del CB
                var scannerDataBroadcastIntentFilter = new IntentFilter(IntentDataActionName);
                // Each receiver gets a filter for a single action. HandleIntentAsync tells them
                // apart again by comparing actions.
                _scannerDataBroadcastReceiver = new ScannerBroadcastReceiver(this);
                CurrentContext.RegisterReceiver(_scannerDataBroadcastReceiver, scannerDataBroadcastIntentFilter);
            }
            if (_scannerDataTypeBroadcastReceiver == null || _scannerDataTypeBroadcastReceiver.Handle == IntPtr.Zero)
            {
                // Registrar el BroadcastReceiver del tipo de barcode
                var scannerDataTypeBroadcastIntentFilter = new IntentFilter(IntentDataTypeActionName);
                _scannerDataTypeBroadcastReceiver = new ScannerBroadcastReceiver(this);
                CurrentContext.RegisterReceiver(_scannerDataTypeBroadcastReceiver, scannerDataTypeBroadcastIntentFilter);
            }
        }

        /// <summary>
        /// Desregistra los broadcast receivers de lectura de barcode
        /// </summary>
        protected virtual void UnregisterScannerBroadcastReceiver()
        {
            try
            {
                if (_scannerDataBroadcastReceiver != null)
                {
                    // UnregisterReceiver throws if the receiver is not registered. The surrounding
                    // catch makes a repeated disable a no-op.
                    CurrentContext.UnregisterReceiver(_scannerDataBroadcastReceiver);
                    // Disposing clears the receiver's provider reference and zeroes its Handle.
                    // The next CreateScannerBroadcastReceiver therefore builds a new one.
                    _scannerDataBroadcastReceiver.Dispose();
                }
            }
            catch (Exception) { }
            try
            {
                if (_scannerDataTypeBroadcastReceiver != null)
                {
                    CurrentContext.UnregisterReceiver(_scannerDataTypeBroadcastReceiver);
                    _scannerDataTypeBroadcastReceiver.Dispose();
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Convierte el entero obtenido en el tipo de barcodetype a un valor conocido del conversor interno
        /// </summary>
        private SymbologyEnum GetParsedSymbology(int symbology)
        {
            // The service reports the type as a single character code. Values not listed here map
            // to UNKNOWN.
            switch (symbology)
            {
                case ((char)0x44):
                    return SymbologyEnum.EAN8;
                case ((char)0x64):
                    return SymbologyEnum.EAN13;
                case ((char)0x62):
                    return SymbologyEnum.CODE39;
                case ((char)0x65):
                    return SymbologyEnum.I2OF5;
                case ((char)0x69):
                    return SymbologyEnum.CODE93;
                case ((char)0x6A):
                    return SymbologyEnum.CODE128;
                case ((char)0x49):
                    return SymbologyEnum.EAN128;
                case ((char)0x72):
                    return SymbologyEnum.PDF417;
                case ((char)0x77):
                    return SymbologyEnum.DATAMATRIX;
                case ((char)0x73):
                    return SymbologyEnum.QRCODE;
                case ((char)0x79):
                    return SymbologyEnum.AZTEC;
                case ((char)0x7B):
                    return SymbologyEnum.MAXICODE;
                case ((char)0x7D):
                    return SymbologyEnum.UPCE;
                case ((char)0x63):
                    return SymbologyEnum.UPCA;
                default:
                    return SymbologyEnum.OTHER;
            }
        }
        #endregion

        #region CLASE PRIVADA SCANNERBROADCASTRECEIVER
        /// <summary>
        /// Implementa un Broadcast receiver que permite enviar los intents recibidos al proveedor de Scanner.
        /// </summary>
        public class ScannerBroadcastReceiver : BroadcastReceiver
        {
            #region VARIABLES PRIVADAS
            /// <summary>
            /// Proveedor de Scanner
            /// </summary>
            private UnitechScannerProvider _provider;
            #endregion

            #region CONSTRUCTORES
            /// <summary>
            /// Constructor sobrecargado que recibe el proveedor de Scanner
            /// </summary>
            /// <param name="provider"></param>
            public ScannerBroadcastReceiver(UnitechScannerProvider provider)
            {
                // A receiver without a provider could never deliver anything, so null is rejected
                // up front.
                _provider = provider ?? throw new ArgumentNullException(nameof(provider));
            }

            /// <summary>
            /// Dispose del broadcast receiver
            /// </summary>
            /// <param name="disposing"></param>
            protected override void Dispose(bool disposing)
            {
                // Cleared so that a broadcast delivered after disposal is dropped through the null
                // check in OnReceive.
                _provider = null;
                base.Dispose(disposing);
            }
            #endregion

            #region METODOS PUBLICOS
            /// <summary>
            /// Override del método OnReceive que redirige el intent al proveedor de Scanner
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                // Not awaited, because OnReceive must return synchronously. Each handler catches
                // its own exceptions and reports them to the listener.
                _provider?.HandleIntentAsync(intent);
            }
            #endregion
        }
        #endregion
    }
}
