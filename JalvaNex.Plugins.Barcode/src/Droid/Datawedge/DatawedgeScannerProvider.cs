/*
 * Drives a DataWedge scanner on Android entirely through broadcast intents. ConfigureAsync pushes
 * a profile in three SET_CONFIG broadcasts: intent output on, keystroke output off, then the
 * barcode plugin settings together with the app association. EnableAsync registers a
 * BroadcastReceiver filtered on IntentFilterActionName, and ScanAsync and CancelScanAsync send
 * soft-trigger start and stop commands. Each result broadcast is forwarded by the nested receiver
 * to HandleIntentAsync, which builds a ScanResult for the Listener and, in continuous mode,
 * schedules the next start trigger. The _hasOngoingScan flag is shared by the trigger methods,
 * ToggleScanAsync and the result handler to decide whether to stop, start or re-arm. The
 * receiver's filter is built from IntentFilterActionName when it is created, so ConfigureAsync
 * must run before EnableAsync for the filter to use the configured action.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using JalvaNex.Plugins.Barcode.Common;
using JalvaNex.Plugins.Barcode.Scanners;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;

namespace JalvaNex.Plugins.Barcode.Droid.Datawedge
{
	/// <summary>
	/// Implements the IScannerProvider interface for Motorola Datawedge scan providers
	/// This Plugin gets device barcode information and provides it to the application
	/// </summary>
	public class DatawedgeScannerProvider : ScannerProvider
    {
        /// <summary>
        /// Resolved while the object is being constructed, so an IMvxLogProvider must already be
        /// registered in the MvvmCross IoC container before the provider is created.
        /// </summary>
        private IMvxLog _log = Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor("ValledexLogisticsCore");

        //Common Motorola manufacturer names
        private const string ZebraManufacturerCommonName = "zebra technologies";

        //Datawedge Manager attributes
        private DatawedgeScannerProvider.ScannerBroadcastReceiver _scannerBroadcastReceiver = null;
        /// <summary>
        /// The filter and the receiver are created together in CreateScannerBroadcastReceiver, and
        /// the receiver is reused for as long as its Java handle is still live.
        /// </summary>
        private IntentFilter _scannerIntentfilter = null;

        //Data returned by Datawedge API
        private const string SOURCE_TAG = "com.motorolasolutions.emdk.datawedge.source";
        /// <summary>
        /// HandleIntentAsync reads the symbology name from this extra, but only for scanner-sourced
        /// results that carry data.
        /// </summary>
        private const string LABEL_TYPE_TAG = "com.motorolasolutions.emdk.datawedge.label_type";
        private const string DECODE_DATA_TAG = "com.motorolasolutions.emdk.datawedge.decode_data";
        /// <summary>
        /// Holds the scanned text; its length decides whether HandleIntentAsync looks up a
        /// symbology at all.
        /// </summary>
        private const string DATA_STRING_TAG = "com.motorolasolutions.emdk.datawedge.data_string";
        private const string MSR_DATA_TAG = "com.motorolasolutions.emdk.datawedge.msr_data";
        private const string MSR_TRACK1_TAG = "com.motorolasolutions.emdk.datawedge.msr_track1";
        private const string MSR_TRACK2_TAG = "com.motorolasolutions.emdk.datawedge.msr_track2";
        private const string MSR_TRACK3_TAG = "com.motorolasolutions.emdk.datawedge.msr_track3";
        private const string MSR_TRACK1_STATUS_TAG = "com.motorolasolutions.emdk.datawedge.msr_track1_status";
        private const string MSR_TRACK2_STATUS_TAG = "com.motorolasolutions.emdk.datawedge.msr_track2_status";
        private const string MSR_TRACK3_STATUS_TAG = "com.motorolasolutions.emdk.datawedge.msr_track3_status";

        //Constants use to send intents to Datawedge and receive responses from Datawedge API
        private const string ACTION = "com.symbol.datawedge.api.ACTION";
        /// <summary>
        /// Sent under the ACTION action with ENABLE_PLUGIN or DISABLE_PLUGIN as its value, by
        /// SendScannerInputPluginIntent.
        /// </summary>
        private const string SCANNER_INPUT_PLUGIN_EXTRA_PARAM = "com.symbol.datawedge.api.SCANNER_INPUT_PLUGIN";
        /// <summary>
        /// Sent by SendScannerTriggerIntent, with EXTRA_PARAM carrying START_SCANNING or
        /// STOP_SCANNING.
        /// </summary>
        private const string ACTION_SOFTSCANTRIGGER = "com.motorolasolutions.emdk.datawedge.api.ACTION_SOFTSCANTRIGGER";
        private const string EXTRA_PARAM = "com.motorolasolutions.emdk.datawedge.api.EXTRA_PARAMETER";
        private const string DWAPI_START_SCANNING = "START_SCANNING";
        private const string DWAPI_STOP_SCANNING = "STOP_SCANNING";
        private const string DWAPI_TOGGLE_SCANNING = "TOGGLE_SCANNING";
        private const string DWAPI_ENABLE_SCANNER_BEAM = "ENABLE_PLUGIN";
        private const string DWAPI_DISABLE_SCANNER_BEAM = "DISABLE_PLUGIN";

        //Config API constants
        protected const string SYMBOLOGY_UNKNOWN = "Unknown";
        /// <summary>
        /// Keys and values used to build the SET_CONFIG bundles in ConfigureAsync; because they are
        /// protected, subclasses can also see them.
        /// </summary>
        protected const string PROFILE_NAME = "PROFILE_NAME";
        protected const string PROFILE_ENABLED = "PROFILE_ENABLED";
        protected const string CONFIG_MODE = "CONFIG_MODE";
        protected const string PLUGIN_NAME = "PLUGIN_NAME";
        protected const string RESET_CONFIG = "RESET_CONFIG";
        protected const string SCANNER_SELECTION = "scanner_selection";
        protected const string AIM_TYPE = "aim_type";
        protected const string BEAM_TIMER = "beam_timer";
        protected const string ILLUMINATIONMODE = "illumination_mode";
        protected const string ILLUMINATIONMODE_OFF = "off";
        protected const string ILLUMINATIONMODE_ON = "torch";
        protected const string PARAM_LIST = "PARAM_LIST";
        protected const string PLUGIN_CONFIG = "PLUGIN_CONFIG";
        /// <summary>
        /// Holds the same action string as ACTION; config and plugin-control intents share one
        /// action and differ only in their extra.
        /// </summary>
        protected const string CONFIG_ACTION = "com.symbol.datawedge.api.ACTION";
        protected const string SET_CONFIG = "com.symbol.datawedge.api.SET_CONFIG";
        protected const string SCANNER_SELECTION_AUTO = "auto";
        protected const string STRING_TRUE = "true";
        protected const string STRING_FALSE = "false";
        protected const string PLUGIN_NAME_BARCODE = "BARCODE";
        protected const string PLUGIN_NAME_INTENT = "INTENT";
        protected const string PLUGIN_NAME_KEYSTROKE = "KEYSTROKE";
        protected const string CONFIG_MODE_CREATE_IF_NOT_EXIST = "CREATE_IF_NOT_EXIST";
        protected const string PARAM_KEYSTROKE_OUTPUT_ENABLED = "keystroke_output_enabled";
        protected const string PARAM_INTENT_OUTPUT_ENABLED = "intent_output_enabled";
        protected const string PARAM_INTENT_ACTION = "intent_action";
        protected const string PARAM_INTENT_DELIVERY= "intent_delivery";
        /// <summary>
        /// Written with PutInt, while every other plugin parameter is written as a string;
        /// broadcast delivery is what lets the receiver registered in
        /// CreateScannerBroadcastReceiver pick up scan results.
        /// </summary>
        protected const int PARAM_INTENT_DELIVERY_BROADCAST = 2;
        protected const string PACKAGE_NAME = "PACKAGE_NAME";
        protected const string ACTIVITY_LIST = "ACTIVITY_LIST";
        protected const string APP_LIST = "APP_LIST";

        //Feature parameters constants
        protected const string DECODER_I2OF5 = "decoder_i2of5";

        //Aim type constants
        private enum AimTypeModeEnum
        {
            /// <summary>
            /// ConfigureAsync matches members by name from the AimType setting and sends their
            /// integer value, so "TimedHold" is sent as 1; no member has the value 4.
            /// </summary>
            Trigger = 0,
            TimedHold = 1,
            TimedRelease = 2,
            PressAndRelease = 3,
            ContinousRead = 5
        }

        //Device control variables
        [ScannerProviderConfiguration]
        protected string IntentFilterActionName { get; private set; }

        /// <summary>
        /// In seconds; ConfigureAsync multiplies it by 1000 for the beam timer, so the default of
        /// 15 is sent as "15000".
        /// </summary>
        [ScannerProviderConfiguration]
        public int BarcodeTimeout { get; private set; } = 15;

        /// <summary>
        /// An empty name only produces a warning; the profile configuration is still broadcast with
        /// the empty name.
        /// </summary>
        [ScannerProviderConfiguration]
        public string ProfileName { get; private set; } = string.Empty;

        /// <summary>
        /// Must name an AimTypeModeEnum member exactly as written, since Enum.Parse is called
        /// without ignoreCase. Any other value makes ConfigureAsync throw ArgumentException after
        /// two broadcasts, so the barcode-plugin broadcast is never sent.
        /// </summary>
        [ScannerProviderConfiguration]
        public string AimType { get; private set; } = AimTypeModeEnum.Trigger.ToString();

        /// <summary>
        /// When false, EnableAsync and DisableAsync send no plugin enable or disable intent. This
        /// key is also not among those that make ConfigureAsync rebroadcast the profile.
        /// </summary>
        [ScannerProviderConfiguration]
        public bool SwitchBeamState { get; private set; } = false;

        /// <summary>
        /// Sent as "torch" when true and as "off" when false.
        /// </summary>
        [ScannerProviderConfiguration]
        public bool IlluminationMode { get; private set; } = true;
        
        /// <summary>
        /// Set by ScanAsync and ScanContinuouslyAsync, and cleared by CancelScanAsync and by
        /// single-mode results. ToggleScanAsync reads it, and so does the delayed re-trigger, which
        /// therefore stops once a cancel arrives.
        /// </summary>
        private bool _hasOngoingScan = false;
        public override string Description { get; set; } = "Datawedge Provider";

        public override ScannerFeaturesEnum Features { get => ScannerFeaturesEnum.SoftTrigger | ScannerFeaturesEnum.PassiveScan | ScannerFeaturesEnum.ContinuousScan | ScannerFeaturesEnum.ControlsIlluminationMode; }

        public override ScannerSourceEnum Source => ScannerSourceEnum.Scanner;

        /// <summary>
        /// Resolved on every access, so broadcasts, registration and unregistration all go through
        /// the same application context.
        /// </summary>
        protected Context CurrentContext => Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext;

        /// <summary>
        /// Defaults to TimeSpan.Zero, so re-triggers are posted with a 0 ms delay until
        /// ScanContinuouslyAsync stores a value.
        /// </summary>
        protected TimeSpan DelayBetweenScansInContinuousMode { get; private set; }

        public override async Task ConfigureAsync(IDictionary<string, string> configValues)
        {
            await base.ConfigureAsync(configValues);

            if(string.IsNullOrEmpty(ProfileName))
                Tracer.Warn("DatawedgeScannerProvider: the ProfileName property is empty.");

            // If configValues contains none of these five keys, no broadcast is sent; a
            // configuration that only sets SwitchBeamState, for example, leaves the device profile
            // untouched.
            if (!configValues.ContainsKey("ProfileName") && !configValues.ContainsKey("IntentFilterActionName") && !configValues.ContainsKey("BarcodeTimeout") && !configValues.ContainsKey("AimType") && !configValues.ContainsKey("IlluminationMode"))
                return;

            //Create a Bundle to send the profile configuration
            Bundle bMain = new Bundle();
            // bMain is reused for all three broadcasts: the profile name, enabled flag and config
            // mode stay in place while PLUGIN_CONFIG is swapped each time.
            bMain.PutString(PROFILE_NAME, ProfileName);
            bMain.PutString(PROFILE_ENABLED, STRING_TRUE);
            // Every broadcast carries CREATE_IF_NOT_EXIST, so whichever broadcast arrives first
            // creates the profile and the later ones update it.
            bMain.PutString(CONFIG_MODE, CONFIG_MODE_CREATE_IF_NOT_EXIST);


            //Create a Bundle to configure the Intent plugin
            //Intent plugin is used to send scans to a specified application via Intent
            Bundle bConfigIntent = new Bundle();
            bConfigIntent.PutString(PLUGIN_NAME, PLUGIN_NAME_INTENT);
            // Each plugin bundle sets RESET_CONFIG, so only the parameters listed here are applied
            // to that plugin.
            bConfigIntent.PutString(RESET_CONFIG, STRING_TRUE);

            //Bundle with Intent plugin parameters
            Bundle bParamsIntent = new Bundle();
            bParamsIntent.PutString(PARAM_INTENT_OUTPUT_ENABLED, STRING_TRUE);
            // Must match the action the receiver filters on; results broadcast under any other
            // action are dropped by the first check in HandleIntentAsync.
            bParamsIntent.PutString(PARAM_INTENT_ACTION, IntentFilterActionName);
            bParamsIntent.PutInt(PARAM_INTENT_DELIVERY, PARAM_INTENT_DELIVERY_BROADCAST);

            //Add the params to the intent plugin bundle
            bConfigIntent.PutBundle(PARAM_LIST, bParamsIntent);
            bMain.PutBundle(PLUGIN_CONFIG, bConfigIntent);

            //Send the data to Android
            SendConfigDataWedgeIntent(bMain);

            //Clear intent plugin configuration
            bMain.Remove(PLUGIN_CONFIG);

            //Create a Bundle to configure the Keystroke plugin.Disable also the default behavior.
            //Input Keystroke is enabled by default and, if enabled, scans are interpreted like Keyboard Input and sent to the app with focus.
            //All other plugins, including basic data formatting, output via keystroke are also disabled
            Bundle bConfigKeyStroke = new Bundle();
            bConfigKeyStroke.PutString(PLUGIN_NAME, PLUGIN_NAME_KEYSTROKE);
            bConfigKeyStroke.PutString(RESET_CONFIG, STRING_TRUE);

            //Bundle to add Keystroke plugin parameters
            Bundle bParamsKeyStroke = new Bundle();
            bParamsKeyStroke.PutString(PARAM_KEYSTROKE_OUTPUT_ENABLED, STRING_FALSE);

            //Add the params to the keystroke plugin bundle
            bConfigKeyStroke.PutBundle(PARAM_LIST, bParamsKeyStroke);
            // PutBundle replaces the intent-plugin entry removed above, so the second broadcast
            // carries only the keystroke plugin.
            bMain.PutBundle(PLUGIN_CONFIG, bConfigKeyStroke);

            //Send the data to Android
            SendConfigDataWedgeIntent(bMain);

            //Create a Bundle to configure the Barcode plugin.
            //Enable or disable the physical scanner
            Bundle bConfigBarcode = new Bundle();
            bConfigBarcode.PutString(PLUGIN_NAME, PLUGIN_NAME_BARCODE);
            bConfigBarcode.PutString(RESET_CONFIG, STRING_TRUE);

            //Set the scanner to auto (integrated scanner will be used for scanning)
            Bundle bParamsBarcode = new Bundle();
            
            bParamsBarcode.PutString(SCANNER_SELECTION, SCANNER_SELECTION_AUTO);
            // Seconds are converted to milliseconds as a string; a BarcodeTimeout of 15 becomes
            // "15000".
            bParamsBarcode.PutString(BEAM_TIMER, (BarcodeTimeout * 1000).ToString());
            bParamsBarcode.PutString(DECODER_I2OF5, STRING_TRUE);
            bParamsBarcode.PutString(ILLUMINATIONMODE, IlluminationMode ? ILLUMINATIONMODE_ON : ILLUMINATIONMODE_OFF);

            // Enum.Parse is case-sensitive here and also accepts numeric strings, so "3" yields
            // PressAndRelease.
            var aimType = (AimTypeModeEnum)Enum.Parse(typeof(AimTypeModeEnum), AimType);
            bParamsBarcode.PutInt(AIM_TYPE, (int)aimType);

            //Add the params to the barcode plugin bundles
            bConfigBarcode.PutBundle(PARAM_LIST, bParamsBarcode);
            bMain.PutBundle(PLUGIN_CONFIG, bConfigBarcode);

            //Create a bundle to associate the application that will receive Datawedge events (intents)
            Bundle bApp = new Bundle();
            // APP_LIST is attached only to the third broadcast, alongside the barcode plugin. It
            // binds the profile to this application's package, with "*" covering every activity.
            bApp.PutString(PACKAGE_NAME, Application.Context.PackageName);
            bApp.PutStringArray(ACTIVITY_LIST, new string[] { "*" });

            //PackageName information must be send as an array
            bMain.PutParcelableArray(APP_LIST, new Bundle[] { bApp });
            
            //Send the bundle to android to configure Datawedge
            SendConfigDataWedgeIntent(bMain);
        }

        //Intent to config Datawedge
        private void SendConfigDataWedgeIntent(Bundle bundleSetConfig)
        {
            // Wraps the whole profile bundle under the SET_CONFIG extra and broadcasts it; no
            // reply is awaited, so a rejected configuration is not detected here.
            Intent i = new Intent();
            i.SetAction(CONFIG_ACTION);
            i.PutExtra(SET_CONFIG, bundleSetConfig);
            CurrentContext.SendBroadcast(i);
        }

        public override IEnumerable<ScannerDeviceInfo> GetKnownSupportedDevices()
        {
            // A fixed list of manufacturer and model pairs; IsSupportedDeviceAsync defers to the
            // base check for anything not matched by its manufacturer shortcut.
            return new List<ScannerDeviceInfo> {
                    new ScannerDeviceInfo {Manufacturer="motorola", Model="tc55"},
                    new ScannerDeviceInfo {Manufacturer="motorola", Model="et1"},
                    new ScannerDeviceInfo {Manufacturer="motorola solutions", Model="tc55"},
                    new ScannerDeviceInfo {Manufacturer="gygabyte", Model="tc55"},

                    new ScannerDeviceInfo {Manufacturer=ZebraManufacturerCommonName, Model="tc55"},
                    new ScannerDeviceInfo {Manufacturer=ZebraManufacturerCommonName, Model="tc20"},
                    new ScannerDeviceInfo {Manufacturer=ZebraManufacturerCommonName, Model="tc8000"},
                    new ScannerDeviceInfo {Manufacturer=ZebraManufacturerCommonName, Model="tc75"},
                    new ScannerDeviceInfo {Manufacturer=ZebraManufacturerCommonName, Model="tc56"},
                    new ScannerDeviceInfo {Manufacturer=ZebraManufacturerCommonName, Model="mc33"},
                    new ScannerDeviceInfo {Manufacturer=ZebraManufacturerCommonName, Model="tc77"} };
        }

        /// <summary>
        /// The manufacturer is lower-cased and compared with ZebraManufacturerCommonName, so any
        /// model from that maker is accepted. Other makers fall back to the base check, and a null
        /// manufacturer throws NullReferenceException.
        /// </summary>
        public override Task<bool> IsSupportedDeviceAsync(string manufacturer, string model)
        {
            //Datawedge generic provider works with all Zebra devices.
            if (manufacturer.ToLower() == ZebraManufacturerCommonName)
                return Task.FromResult<bool>(true);
            else
                return base.IsSupportedDeviceAsync(manufacturer, model);
        }

        /// <summary>
        /// Sends STOP_SCANNING whether or not a scan is running, then clears the flag so any
        /// pending continuous re-trigger does nothing.
        /// </summary>
        public override Task CancelScanAsync()
        {
            //Send a stop scanning intent
            SendScannerTriggerIntent(DWAPI_STOP_SCANNING);
            _hasOngoingScan = false;

            return Task.FromResult<bool>(true);
        }

        public override async Task DisableAsync()
        {
            try
            {
                // Steps run in order: stop scanning, disable the scanner plugin, unregister the
                // receiver, then call the base. Any exception is swallowed, which skips the
                // remaining steps, including base.DisableAsync, without notice.
                await CancelScanAsync();

                _log.Debug(() => $"{this.GetType().Name}.DisableAsync");
                SendScannerInputPluginIntent(DWAPI_DISABLE_SCANNER_BEAM);
                UnregisterScannerBroadcastReceiver();
                await base.DisableAsync();
            }
            catch(Exception)
            {
            }
        }

        public override async Task EnableAsync()
        {
            try
            {
                // The receiver is registered before the scanner plugin is enabled, so results from
                // the first trigger can be received. OnScannerEnabledAsync is called only if every
                // step succeeds; any failure is reported through OnScannerEnableErrorAsync instead
                // of being thrown.
                CreateScannerBroadcastReceiver();
                _log.Debug(() => $"{this.GetType().Name}.EnableAsync");
                SendScannerInputPluginIntent(DWAPI_ENABLE_SCANNER_BEAM);
                await base.EnableAsync();
                await Listener.OnScannerEnabledAsync(this);
            }
            catch (Exception ex)
            {
                await Listener.OnScannerEnableErrorAsync(this, ex, "");
            }
        }

        public override Task ScanAsync()
        {
            //Send a start scanning intent
            SendScannerTriggerIntent(DWAPI_START_SCANNING);
            // The flag is set after the broadcast is sent; the result handler clears it again in
            // single mode.
            _hasOngoingScan = true;

            return Task.FromResult<bool>(true);
        }

        public override Task ScanContinuouslyAsync(TimeSpan delayBetweenScans)
        {
            //Store the value of the delay in order to consume it in the HandleIntent method
            DelayBetweenScansInContinuousMode = delayBetweenScans;

            //Send a start scanning intent
            SendScannerTriggerIntent(DWAPI_START_SCANNING);
            // The re-trigger loop in HandleIntentAsync keeps running while this flag and
            // ContinuousMode are both true.
            _hasOngoingScan = true;

            return Task.FromResult<bool>(true);
        }

        public override Task ToggleScanAsync(TimeSpan? delayBetweenScans = default(TimeSpan?))
        {
            // A running scan is stopped. Otherwise ContinuousMode chooses the start method, and
            // when no delay is passed the previously stored delay is reused; for example, a second
            // toggle without arguments restarts with the last delay.
            if(_hasOngoingScan)
            {
                return CancelScanAsync();
            }
            else
            {
                if(ContinuousMode)
                    return ScanContinuouslyAsync(delayBetweenScans ?? DelayBetweenScansInContinuousMode);                
                else
                    return ScanAsync();
            }
        }

        #region Datawedge intent handlers

        //Handle the data returned by DataWedge once the scan has been completed
        internal async Task HandleIntentAsync(Intent broadcastReceiverIntent)
        {
            // Ignores broadcasts whose action differs from the configured one, even if they reach
            // this receiver.
            if (broadcastReceiverIntent.Action != IntentFilterActionName)
                return;

            //To set the output origin
            ScannerSourceEnum source = ScannerSourceEnum.Other;
            //To set the output symbology
            string symbology = String.Empty;
            //To set the length of the barcode
            int codeLength = 0;
            //To store the code scanned
            String code = string.Empty;

            try
            {
                string sourceString = broadcastReceiverIntent.GetStringExtra(SOURCE_TAG);
                // A missing source is treated as Scanner. Otherwise the name is parsed
                // case-insensitively, so "scanner" becomes Scanner, and an unknown name becomes
                // Other.
                if (sourceString == null) //MSR from M1 L1s
                    source = ScannerSourceEnum.Scanner;
                else if (!Enum.TryParse(sourceString, true, out source))
                    source = ScannerSourceEnum.Other;

                // code can be null; codeLength then stays 0, no symbology is read, and the
                // Listener receives a ScanResult with a null code.
                code = broadcastReceiverIntent.GetStringExtra(DATA_STRING_TAG);
                if (code != null)
                    codeLength = code.Length;

                // Symbology is read only for scanner results that carry data; every other result
                // keeps an empty symbology string.
                if (source == ScannerSourceEnum.Scanner)
                {
                    if (codeLength > 0)
                    {
                        symbology = broadcastReceiverIntent.GetStringExtra(LABEL_TYPE_TAG);
                        if (!String.IsNullOrEmpty(symbology))
                        {
                            // Drops the first 11 characters of the label. A label shorter than 11
                            // characters throws ArgumentOutOfRangeException, which the catch below
                            // reports through OnScanErrorAsync.
                            symbology = symbology.Substring(11);
                        }
                        else
                        {
                            // This "Unknown" string is then passed through GetParsedSymbology like
                            // any other name.
                            symbology = SYMBOLOGY_UNKNOWN;
                        }
                    }
                }

                // Called even when code is null or empty, so listeners see every result broadcast
                // that passes the action check.
                await Listener.OnScanResultAsync(this, new ScanResult(code, source, GetParsedSymbology(symbology)));
            }
            catch (Exception ex)
            {
                // Whether parsing or the listener fails, control falls through to the
                // continuous-mode handling below.
                await Listener.OnScanErrorAsync(this, ex, "");
            }

            // In continuous mode the next start trigger is posted after the stored delay; for
            // example, a 500 ms delay re-sends START_SCANNING half a second after each result.
            if (ContinuousMode && _hasOngoingScan)
            {
                Handler handler = new Handler();
                handler.PostDelayed(() =>
                {
                    // The flag is checked again when the delay ends, so a cancel that arrives
                    // during the wait prevents the re-trigger.
                    if (_hasOngoingScan)
                        SendScannerTriggerIntent(DWAPI_START_SCANNING);
                }, (long)DelayBetweenScansInContinuousMode.TotalMilliseconds);
            }
            else
            {
                // In single mode one result ends the scan, so the next toggle starts a new scan
                // instead of cancelling.
                _hasOngoingScan = false;
            }
        }

        #endregion

        /// <summary>
        /// A receiver whose handle has been zeroed by Dispose in UnregisterScannerBroadcastReceiver
        /// is replaced. The new filter uses the current IntentFilterActionName.
        /// </summary>
        protected virtual void CreateScannerBroadcastReceiver()
        {
            //If already instantiated, don't create again
            if (_scannerBroadcastReceiver != null && _scannerBroadcastReceiver.Handle != IntPtr.Zero)
                return;

            //Create intentFilter to set the actions that the broadcastReceiver will listen to
            _scannerIntentfilter = new IntentFilter(IntentFilterActionName);

            _scannerBroadcastReceiver = new ScannerBroadcastReceiver(this);
            CurrentContext.RegisterReceiver(_scannerBroadcastReceiver, _scannerIntentfilter);
        }

        /// <summary>
        /// The field is not cleared after Dispose; the zero handle is what makes
        /// CreateScannerBroadcastReceiver build a new receiver. Exceptions, such as unregistering a
        /// receiver that was never registered, are caught and go no further.
        /// </summary>
        protected virtual void UnregisterScannerBroadcastReceiver()
        {
            try
            {
                if (_scannerBroadcastReceiver != null)
                {
                    CurrentContext.UnregisterReceiver(_scannerBroadcastReceiver);
                    _scannerBroadcastReceiver.Dispose();
                }
            }
            catch(Exception ex)
            {
                string message = ex.Message;
            }
        }

        /// <summary>
        /// Sends the trigger unconditionally; callers update _hasOngoingScan themselves.
        /// </summary>
        private void SendScannerTriggerIntent(string triggerAction)
        {
            //Create and send a new Intent to Datawedge to trigger scanning
            //https://techdocs.zebra.com/datawedge/6-7/guide/api/activescanmethod/
            Intent i = new Intent();
            i.SetAction(ACTION_SOFTSCANTRIGGER);
            i.PutExtra(EXTRA_PARAM, triggerAction);
            CurrentContext.SendBroadcast(i);
        }

        private void SendScannerInputPluginIntent(string triggerAction)
        {
            // With SwitchBeamState false, EnableAsync and DisableAsync leave the scanner plugin
            // state untouched.
            if (!SwitchBeamState)
                return;

            //Create and send a new Intent
            //https://techdocs.zebra.com/datawedge/6-7/guide/api/scannerinputplugincontrol/
            Intent i = new Intent();
            i.SetAction(ACTION);
            i.PutExtra(SCANNER_INPUT_PLUGIN_EXTRA_PARAM, triggerAction);
            CurrentContext.SendBroadcast(i);
        }

        /// <summary>
        /// Helper method to get the symbology enum for the scanned code.
        /// </summary>
        /// <param name="symbology">String that represents the zebra barcode symbology.</param>
        /// <returns>The symbology enum for the scanned code.</returns>
        private SymbologyEnum GetParsedSymbology(string symbology)
        {
            // Enum.TryParse overwrites parsedSymbology whatever the outcome; it matches names
            // case-insensitively and also accepts numeric strings, and an unmatched name yields
            // the enum's zero value.
            SymbologyEnum parsedSymbology = SymbologyEnum.OTHER;
            Enum.TryParse(symbology, true, out parsedSymbology);

            return parsedSymbology;
        }

        /// <summary>
        /// Receives the Datawedge broadcasts and forwards them to the provider
        /// </summary>
        public class ScannerBroadcastReceiver : BroadcastReceiver
        {
            /// <summary>
            /// Cleared in Dispose, so broadcasts that arrive after disposal are ignored.
            /// </summary>
            private DatawedgeScannerProvider _provider;

            public ScannerBroadcastReceiver(DatawedgeScannerProvider provider)
            {
                if (provider == null)
                    throw new ArgumentNullException(nameof(provider));

                _provider = provider;
            }

            public override void OnReceive(Context context, Intent intent)
            {
                // The returned task is not awaited; OnReceive returns as soon as HandleIntentAsync
                // reaches its first await, and exceptions from parsing or the listener are handled
                // inside that method.
                if (_provider != null)
                    _provider.HandleIntentAsync(intent);
            }

            /// <summary>
            /// Dropping the back-reference lets the provider be collected even while the Java peer
            /// still exists.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                _provider = null;
                base.Dispose(disposing);
            }
        }
    }
}
