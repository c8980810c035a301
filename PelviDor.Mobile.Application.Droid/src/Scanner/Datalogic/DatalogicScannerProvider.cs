using Android.Content;
using Android.OS;
using Android.Runtime;
using Com.Datalogic.Decode;
using Com.Datalogic.Decode.Configuration;
using Com.Datalogic.Device.Configuration;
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

namespace PelviDor.Mobile.Application.Droid.Scanner.Datalogic
{
    /// <summary>
    /// Clase base con la implementación de acceso al Scanner de Datalogic
    /// </summary>
    /// <remarks>
    /// El sistema espera los intents con las lecturas de los códigos de barras
    /// </remarks>
    public class DatalogicScannerProvider : ScannerProvider
    {
        /// <summary>
        /// Cadena base con la que se identifica el manufacturer de los dispositivos Datalogic
        /// </summary>
        private const string DATALOGIC_MANUFACTURER_DEFAULTNAME = "datalogic";

        /// <summary>
        /// BroadcastReceiver privado para la recepción de los intents de resultado del escaneo de código de barras
        /// </summary>
        private DatalogicScannerBroadcastReceiver _scannerDataBroadcastReceiver;

        /// <summary>
        /// Flag que indica si esta en curso una operación de lectura de barcode
        /// </summary>
        private bool _hasOngoingScan = false;

        /// <summary>
        /// Timer privado para poder controlar el time out en lecturas en modo continuo del dispositivo
        /// </summary>
        private readonly Timer _continuousTimeoutTimer;


        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public DatalogicScannerProvider()
        {
            // Used only in continuous mode. A System.Timers.Timer raises Elapsed on a thread-pool
            // thread and repeats until stopped.
            _continuousTimeoutTimer = new Timer();
            _continuousTimeoutTimer.Elapsed += OnContinuousTimerElapsed;
        }


        /// <summary>
        /// Indica las características que dispone este proveedor de Scanner
        /// </summary>
        public override ScannerFeaturesEnum Features { get { return ScannerFeaturesEnum.ContinuousScanning | ScannerFeaturesEnum.ManualScanning | ScannerFeaturesEnum.ScanTrigger; } }

        /// <summary>
        /// Indica el origen del provider
        /// </summary>
        public override ScannerSourceEnum Source { get { return ScannerSourceEnum.Scanner; } }

        
        /// <summary>
        /// En Xamarin.Android, devolvemos la actividad activa actual
        /// </summary>
        protected Context CurrentContext
        {
            get
            {
                // Unlike the Unitech provider, this uses the top activity. The receiver is
                // registered and unregistered on its application context, so a change of top
                // activity in between does not matter; a null activity makes these calls throw.
                IMvxAndroidCurrentTopActivity androidCurrentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
                return androidCurrentTopActivity.Activity;
            }
        }

        /// <summary>
        /// Retardo entre lecturas entrantes al activar el modo continuo de lectura
        /// </summary>
        protected TimeSpan DelayBetweenScansInContinuousMode { get; private set; }


        /// <summary>
        /// Este método obtiene una lista de los dispositivos conocidos actualmente por el proveedor.
        /// </summary>
        public override IEnumerable<ScannerDeviceInfo> GetKnownSupportedDevices()
        {
            return new List<ScannerDeviceInfo>
            {
                new ScannerDeviceInfo { Manufacturer = DATALOGIC_MANUFACTURER_DEFAULTNAME, Model = "memor 20" }
            };
        }


        /// <summary>
        /// Acción del broadcast receiver a registrar
        /// </summary>
        [ScannerProviderConfiguration]
        protected string BroadcastReceiverAction { get; private set; } = "com.datalogic.alvivo.decode_action";

        /// <summary>
        /// Categoría del Broadcast receiver a registrar
        /// </summary>
        [ScannerProviderConfiguration]
        protected string BroadcastReceiverCategory { get; private set; } = "com.datalogic.alvivo.decode_category";

        /// <summary>
        /// Acción del intent a lanzar para iniciar la lectura del código de barras
        /// </summary>
        [ScannerProviderConfiguration]
        protected string StartDecodeIntentAction { get; private set; } = "com.datalogic.decode.action.START_DECODE";

        /// <summary>
        /// Acción del intent a lanzar para cancelar la lectura del código de barras
        /// </summary>
        [ScannerProviderConfiguration]
        protected string StopDecodeIntentAction { get; private set; } = "com.datalogic.decode.action.STOP_DECODE";

        /// <summary>
        /// Nombre del extra que el intent de resultado de escanner guarda con el string del 
        /// código de barras obtenido
        /// </summary>
        [ScannerProviderConfiguration]
        protected string DecodeIntentExtraBarcodeString { get; private set; } = "com.datalogic.decode.intentwedge.barcode_string";

        /// <summary>
        /// Nombre del extra que el intent de resultado de escanner guarda con el código de simbología obtenido
        /// </summary>
        [ScannerProviderConfiguration]
        protected string DecodeIntentExtraBarcodeType { get; private set; } = "com.datalogic.decode.intentwedge.barcode_type";

        /// <summary>
        /// Tiempo en segundos qeu estará activa la lectura de barcode (por defecto 15s)
        /// </summary>
        [ScannerProviderConfiguration]
        public int BarcodeTimeout { get; private set; } = 15;

        /// <summary>
        /// Descripción del provider, utilizada en los diagnósticos
        /// </summary>
        public override string Description { get; set; } = "Datalogic Intents Scanner Provider";


        /// <summary>
        /// Configura intent extras, acción del Receiver y flags necesarios
        /// </summary>
        /// <param name="configValues"></param>
        /// <returns></returns>
        public async override Task ConfigureAsync(IDictionary<string, string> configValues)
        {
            // Primero, invocar a la configuracion principal
            await base.ConfigureAsync(configValues);

            // Una vez configurado el dispositivo configuramos el decodificador para la lectura de CB por
            // Intents
            using (var manager = new BarcodeManager())
            {
                // Edit reads the current scanner properties through the manager. Nothing takes
                // effect until Store is called.
                using (var properties = ScannerProperties.Edit(manager))
                {
                    // Desactiva la aplicación del decodificador al stream de teclado apps
                    properties.KeyboardWedge.Enable.Set(false);

                    // Activa la aplicación del decodificador al stream de mensajes intent utilizando el broadcast provisto
                    properties.IntentWedge.Enable.Set(true);
                    properties.IntentWedge.Action.Set(this.BroadcastReceiverAction);
                    properties.IntentWedge.Category.Set(this.BroadcastReceiverCategory);
                    // Broadcast delivery is chosen so that the receiver registered with
                    // RegisterReceiver can pick up the reads.
                    properties.IntentWedge.DeliveryMode.Set(Com.Datalogic.Decode.Configuration.IntentDeliveryMode.Broadcast);

                    // Writes the edited properties back to the device. The using blocks then
                    // release the properties and the manager.
                    properties.Store(manager, false);
                }
            }
            
        }

        /// <summary>
        /// Indica Si el dispositivo es o no soportado con el Nombre del Manufacturer y el nombre del modelo del dispositivo
        /// </summary>
        /// <param name="manufacturer"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public override Task<bool> IsSupportedDeviceAsync(string manufacturer, string model)
        {
            // The match ignores case, so any casing of "datalogic" is accepted. A null
            // manufacturer throws.
            if (manufacturer.Equals(DATALOGIC_MANUFACTURER_DEFAULTNAME, StringComparison.OrdinalIgnoreCase) == true)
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
                // Ends an active decode before unregistering. Errors from any step are swallowed,
                // so disable never fails visibly.
                await CancelScanAsync();
                UnregisterScannerBroadcastReceiver();
                // Only reached if CancelScanAsync and UnregisterScannerBroadcastReceiver did not
                // throw.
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
                // Registrar el boradcast receiver de intents para la lectura del datalogic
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
        /// Sobreescribe la funcionalidad base para apagar el lector de código de barra del dispositivo.
        /// </summary>
        public override Task CancelScanAsync()
        {
            // This only sends the stop-decode intent. It does not stop continuous reading or its
            // timer; ToggleScanAsync handles that separately.
            SendSoftwareScanIntent(false);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sobreescribe la funcionalidad base para activar el lector de código de barra del dispositivo.
        /// </summary>
        public override Task ScanAsync()
        {
            // No timeout is armed for a single decode. Its length is left to the device.
            SendSoftwareScanIntent(true);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Sobreescribe la funcionalidad base iniciar una lectura de barcode en modo ScanContinuously
        /// </summary>
        /// <param name="delayBetweenScans"></param>
        /// <returns></returns>
        public override Task ScanContinuouslyAsync(TimeSpan delayBetweenScans)
        {
            DelayBetweenScansInContinuousMode = delayBetweenScans;
            // Continuous reading uses its own service instead of the decode intents. The timer
            // below is the only thing that ends it unless the user toggles it off.
            SendStartContinuousScanIntent();
            StartContinuousTimeout();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Envía el Intent de inicio de la lectura de código de barras en modo continuo para la duración establecida en 
        /// la propiedad BarcodeTimeout 
        /// </summary>
        private void SendStartContinuousScanIntent()
        {
            // The same Intent object is reused: first to launch the activity, then re-targeted
            // with an action and component to send the broadcast.
            using (var continuousTimeoutIntent = new Intent())
            {
                // Launch the tss continuous reading application (first launch triggers adequate calibration)
                ComponentName tssContinuousReadingServiceComponentName = new ComponentName("com.datalogic.mobile.tss.ContinuousReadingService", "com.datalogic.mobile.tss.ContinuousReadingService.LauncherActivity");
                continuousTimeoutIntent.SetComponent(tssContinuousReadingServiceComponentName);
                // Set before launching, so a toggle during startup is treated as a stop.
                _hasOngoingScan = true;
                CurrentContext.StartActivity(continuousTimeoutIntent);

                // Start the continuous lookup procedure
                continuousTimeoutIntent.SetAction("com.datalogic.mobile.tss.ContinuousReadingService.ACTION");
                ComponentName tssContinuousReadingServiceIntentsReceiverComponentName = new ComponentName("com.datalogic.mobile.tss.ContinuousReadingService", "com.datalogic.mobile.tss.ContinuousReadingService.IntentsReceiver");
                continuousTimeoutIntent.SetComponent(tssContinuousReadingServiceIntentsReceiverComponentName);
                // The extra is sent as a double, straight from TotalMilliseconds. A 500 ms delay
                // is sent as 500.0.
                continuousTimeoutIntent.PutExtra("DelayBetweenTwoReads_Milliseconds", DelayBetweenScansInContinuousMode.TotalMilliseconds);

                
                // This broadcast has an explicit component, so it reaches only that receiver and
                // not the decode receiver registered here.
                CurrentContext.SendBroadcast(continuousTimeoutIntent);
            }
        }
        
        /// <summary>
        /// Envía el Intent de fin de lectura en modo continuo  
        /// </summary>
        private void SendStopContinuousScanIntent()
        {
            using (var stopContinuousScanIntent = new Intent())
            {
                stopContinuousScanIntent.SetAction("com.datalogic.mobile.tss.ContinuousReadingService.ACTION");
                ComponentName tssContinuousReadingServiceIntentsReceiverComponentName = new ComponentName("com.datalogic.mobile.tss.ContinuousReadingService", "com.datalogic.mobile.tss.ContinuousReadingService.IntentsReceiver");
                stopContinuousScanIntent.SetComponent(tssContinuousReadingServiceIntentsReceiverComponentName);
                // Stop the continuous lookup procedure
                stopContinuousScanIntent.PutExtra("enable", false);

                // The flag is cleared before sending, so a toggle that arrives meanwhile starts a
                // new scan instead of stopping again.
                _hasOngoingScan = false;
                CurrentContext.SendBroadcast(stopContinuousScanIntent);
            }
        }

        /// <summary>
        /// Arranca el Timeout para lectura de código de barras en modo continuo
        /// 
        /// NOTA: Datalogic no devuelve los Intents de resultado de lectura pasado un determinado tiempo con la 
        /// lectura en modo continuo. Para ello, el sistema arranca un timer que mata el proceso de lectura momento
        /// </summary>
        private void StartContinuousTimeout()
        {
            _continuousTimeoutTimer.Stop();
            // Seconds converted to milliseconds: the default of 15 gives 15000.
            _continuousTimeoutTimer.Interval = BarcodeTimeout * 1000;
            _continuousTimeoutTimer.Start();
        }

        /// <summary>
        /// Método privado para cancelar el time out establecido en la sesión actual de lectura del Scanner.
        /// </summary>
        private void OnContinuousTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stop is called after the broadcast. Because Elapsed repeats, the stop intent would
            // otherwise be sent on every interval.
            SendStopContinuousScanIntent();
            _continuousTimeoutTimer.Stop();
        }

        /// <summary>
        /// Metodo publico base al que se invoca desde fuera para iniciar un ToggleScan sobre el dispositivo
        /// </summary>
        /// <returns></returns>
        public override Task ToggleScanAsync(TimeSpan? delayBetweenScans)
        {
            if (_hasOngoingScan == true)
            {
                // Continuous mode needs the service-specific stop and an explicit timer stop.
                // CancelScanAsync covers neither.
                if (this.ContinuousMode == true)
                {
                    SendStopContinuousScanIntent();
                    _continuousTimeoutTimer?.Stop();
                    return Task.CompletedTask; ;
                }
                else
                {
                    return CancelScanAsync();
                }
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
        /// <param name="startScan">True o False dependiendo si queremos iniciar o cancelar una operación de lectura</param>
        /// <returns></returns>
        private void SendSoftwareScanIntent(bool startScan)
        {
            // Start or stop the actual decode process (ie. the equivalent of a long press on a classic scan trigger)
            _hasOngoingScan = startScan;
            using (var intentToGo = new Intent())
            {
                intentToGo.SetAction(startScan == true
                    ? StartDecodeIntentAction
                    : StopDecodeIntentAction);
                CurrentContext.SendBroadcast(intentToGo);
            }
        }

        /// <summary>
        /// Maneja los intents recibidos desde los Broadcast Receivers
        /// </summary>
        /// <param name="broadcastReceiverIntent">Intent que se ha enviado al broadcast receiver</param>
        private async Task HandleIntentAsync(Intent broadcastReceiverIntent)
        {
            // Also returns for a null intent. The ?. makes the comparison with a null action
            // false-safe.
            if (broadcastReceiverIntent?.Action != BroadcastReceiverAction)
            {
                return;
            }

            try
            {
                var barcodeString = broadcastReceiverIntent.GetStringExtra(this.DecodeIntentExtraBarcodeString);
                var barcodeType = broadcastReceiverIntent.GetStringExtra(this.DecodeIntentExtraBarcodeType);

                // Only newline characters are stripped from both ends. A missing string or type
                // extra throws here, and the error reaches the listener as a scan error.
                await Listener.OnScanResultAsync(this, new ScanResult(barcodeString.Trim(Environment.NewLine.ToCharArray()), this.Source, this.GetParsedSymbology(barcodeType)));


            }
            catch (Exception ex)
            {
                await Listener.OnScanErrorAsync(this, ex);
            }
        }



        /// <summary>
        /// Registra los broadcast receivers que recibirán la siguiente lectura de barcode
        /// </summary>
        protected virtual void CreateScannerBroadcastReceiver()
        {
            // After Dispose the managed peer's Handle becomes zero. That case is treated like
            // null, so a fresh receiver is registered.
            if (_scannerDataBroadcastReceiver == null || _scannerDataBroadcastReceiver.Handle == IntPtr.Zero)
            {
                _scannerDataBroadcastReceiver = new DatalogicScannerBroadcastReceiver(this);

                // Registrar el BroadcastReceiver del CB
                var scannerDataBroadcastIntentFilter = new IntentFilter();
                scannerDataBroadcastIntentFilter.AddAction(this.BroadcastReceiverAction);
                // The filter requires this category, so a broadcast must carry it to match.
                // ConfigureAsync sets the same action and category on the intent wedge.
                scannerDataBroadcastIntentFilter.AddCategory(this.BroadcastReceiverCategory);

                CurrentContext.ApplicationContext.RegisterReceiver(_scannerDataBroadcastReceiver, scannerDataBroadcastIntentFilter);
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
                    // UnregisterReceiver throws if the receiver is not registered here. The
                    // surrounding catch makes a repeated disable a no-op.
                    CurrentContext.ApplicationContext.UnregisterReceiver(_scannerDataBroadcastReceiver);
                    _scannerDataBroadcastReceiver.Dispose();
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Convierte el entero obtenido en el tipo de barcodetype a un valor conocido del conversor interno
        /// </summary>
        private SymbologyEnum GetParsedSymbology(string symbology)
        {
            // Matched in lowercase, so any casing from the device is accepted. A null type throws,
            // and the caller reports that as a scan error.
            switch (symbology.ToLower())
            {
                case ("codabar"):
                    return SymbologyEnum.Codabar;
                case ("ean8"):
                    return SymbologyEnum.EAN8;
                case ("ean13"):
                    return SymbologyEnum.EAN13;
                case ("code39"):
                    return SymbologyEnum.CODE39;
                case ("interleaved25"):
                    return SymbologyEnum.I2OF5;
                case ("discrete25"):
                    // The device name "discrete25" corresponds to Industrial25 in the app's enum.
                    return SymbologyEnum.Industrial25;
                // CODE 93
                case ("code93"):
                    return SymbologyEnum.CODE93;
                // CODE128
                case ("code128"):
                    return SymbologyEnum.CODE128;
                // EAN128
                case ("gs1128"):
                    return SymbologyEnum.EAN128;
                // PDF417
                case ("pdf417"):
                    return SymbologyEnum.PDF417;
                // DATAMATRIX
                case ("datamatrix"):
                    return SymbologyEnum.DATAMATRIX;
                // QR
                case ("qrcode"):
                    return SymbologyEnum.QRCODE;
                // UPCA
                case ("upca"):
                    return SymbologyEnum.UPCA;
                default:
                    return SymbologyEnum.OTHER;
            }
        }

        /// <summary>
        /// Implementa un Broadcast receiver que permite enviar los intents recibidos al driver de intents.
        /// </summary>
        public class DatalogicScannerBroadcastReceiver : BroadcastReceiver
        {
            /// <summary>
            /// Driver base de intents
            /// </summary>
            private DatalogicScannerProvider _provider;

            /// <summary>
            /// Constructor de la clase
            /// </summary>
            /// <param name="provider">Driver base de intents</param>
            public DatalogicScannerBroadcastReceiver(DatalogicScannerProvider provider)
            {
                _provider = provider ?? throw new ArgumentNullException(nameof(provider));
            }

            /// <summary>
            /// Dispose del broadcast receiver
            /// </summary>
            /// <param name="disposing"></param>
            protected override void Dispose(bool disposing)
            {
                // Cleared so that a broadcast arriving after disposal is dropped by the null check
                // in OnReceive.
                _provider = null;
                base.Dispose(disposing);
            }

            /// <summary>
            /// Override del método OnReceive que redirige el intent al driver de intents
            /// </summary>
            public override void OnReceive(Context context, Intent intent)
            {
                // Not awaited, because OnReceive must return synchronously. HandleIntentAsync
                // catches its own exceptions and reports them.
                _provider?.HandleIntentAsync(intent);
            }
        }
    }
}
