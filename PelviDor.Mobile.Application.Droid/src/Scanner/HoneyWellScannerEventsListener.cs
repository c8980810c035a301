/*
 * Bridges the Honeywell SDK callbacks to HoneywellSdkProvider. OnCreated stores the AidcManager,
 * creates and claims a barcode reader in client trigger control, and registers itself for barcode
 * and trigger events. OnCreated, ToggleBarcodeReader and Dispose share one semaphore, so the
 * reader is never switched while it is being created or closed. Each switch-on restarts a timer of
 * BarcodeTimeout seconds, and when it elapses the provider flag is cleared and the reader is
 * turned off. Decodes are forwarded to the provider, and trigger changes are published as
 * NotificationBarcodeTriggerPressedMessage.
 */
using Android.Content;
using Android.Runtime;
using Com.Honeywell.Aidc;
using PelviDor.Mobile.Libraries.Logging;
using JalvaNex.Libraries.Core.Services.Culture;
using JalvaNex.Plugins.Notification;
using System;
using Android.Widget;
using MvvmCross;
using MvvmCross.Platforms.Android;
using PelviDor.Mobile.Application.Core.Messages;
using System.Threading;

namespace PelviDor.Mobile.Application.Droid.Scanner
{
    public class HoneywellScannerEventsListener : Java.Lang.Object, AidcManager.ICreatedCallback, BarcodeReader.IBarcodeListener, BarcodeReader.ITriggerListener
    {

        /// <summary>
        /// Set in OnCreated and closed, disposed and nulled in Dispose.
        /// </summary>
        protected AidcManager Manager { get; private set; }
        /// <summary>
        /// Stays null if the reader could not be created. ToggleBarcodeReader then does nothing.
        /// </summary>
        public BarcodeReader BarcodeReaderManager { get; private set; }

        private HoneywellSdkProvider _honeyWellProvider;

        protected HoneywellSdkProvider HoneyWellProvider => _honeyWellProvider;

        /// <summary>
        /// Scan timeout timer. It is created in OnCreated, restarted on every switch-on and stopped
        /// on every switch.
        /// </summary>
        private System.Timers.Timer _timer;

        protected Context CurrentActivity => Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

        private INotificationService _notificationManager;

        protected INotificationService NotificationManager => _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>());

        /// <summary>
        /// Allows one holder at a time, and every path that takes it releases it in a finally
        /// block.
        /// </summary>
        private SemaphoreSlim _readerManagerSemaphore = new SemaphoreSlim(1,1);

        /// <summary>
        /// Constructor used by the Xamarin runtime when it wraps an existing Java instance.
        /// </summary>
        public HoneywellScannerEventsListener(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
        {
        }

        public HoneywellScannerEventsListener(HoneywellSdkProvider honeywellProvider)
        {
            _honeyWellProvider = honeywellProvider;
        }

        public void OnCreated(AidcManager aidcManager)
        {
            try
            {
                // The semaphore is held for the whole setup so that an early toggle waits until
                // the reader is created.
                _readerManagerSemaphore.Wait();

                Manager = aidcManager;
                BarcodeReaderManager = Manager.CreateBarcodeReader();

                _timer = new System.Timers.Timer();
                // BarcodeTimeout is in seconds. The default of 15 gives an interval of 15000 ms.
                _timer.Interval = HoneyWellProvider.BarcodeTimeout * 1000;
                _timer.Elapsed += OnTimedEvent;

                // The timer is created even when no reader was returned. Listeners and the claim
                // are added only when a reader exists.
                if (BarcodeReaderManager != null)
                {
                    BarcodeReaderManager.AddBarcodeListener(this);

                    try
                    {
                        // Client control makes scanning follow the Aim, Light and Decode calls in
                        // ToggleBarcodeReader. If the property is unsupported, a toast is shown
                        // and setup continues.
                        BarcodeReaderManager.SetProperty("TRIG_CONTROL_MODE", "clientControl");
                    }
                    catch (UnsupportedPropertyException propertyException)
                    {
                        Toast.MakeText(global::Android.App.Application.Context, string.Format("Failed to apply properties: {0}", propertyException.Message), ToastLength.Long).Show();
                    }

                    BarcodeReaderManager.AddTriggerListener(this);
                    // The reader must be claimed before Aim, Light or Decode are used.
                    BarcodeReaderManager.Claim();
                }
            }
			catch (System.Exception ex)
			{
                // Setup errors are caught here and not propagated, and the finally block still
                // releases the semaphore.
                var md = ex.Message;
                
			}
            finally
            {
                _readerManagerSemaphore.Release();
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so this switch-off runs off
        /// the UI thread and waits on the semaphore.
        /// </summary>
        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            // The provider flag is cleared before switching off, so a pending continuous rearm
            // also passes false.
            _honeyWellProvider.SettriggerStateOff();
            this.ToggleBarcodeReader(false);
        }

        /// <summary>
        /// This is an async void callback, so every exception must be caught here. Errors are
        /// logged and then reported to the provider as scan errors.
        /// </summary>
        public async void OnBarcodeEvent(BarcodeReadEvent readEvent)
        {
            try
            {
                
                await HoneyWellProvider.OnScanResultAsync(readEvent);
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);

                await HoneyWellProvider.OnScanErrorAsync(ex);
            }
        }

        public void OnFailureEvent(BarcodeFailureEvent failureEvent)
        {
            // Nothing to do
        }

        public void OnTriggerEvent(TriggerStateChangeEvent triggerStateEvent)
        {
            try
            {
                // Trigger presses are only published as a message, and the provider is not called
                // directly from here.
                NotificationManager.PublishAsync(new NotificationBarcodeTriggerPressedMessage(null, triggerStateEvent.State));
            }
            catch (ScannerNotClaimedException ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }
            catch (ScannerUnavailableException ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        public void ToggleBarcodeReader(bool on)
        {
            try
            {
                _readerManagerSemaphore.Wait();

                // Returning early skips the SDK calls and the timer, and the finally block still
                // releases the semaphore.
                if (this.BarcodeReaderManager == null)
                {
                    return;
                }

                this.BarcodeReaderManager.Aim(on);
                this.BarcodeReaderManager.Light(on);
                this.BarcodeReaderManager.Decode(on);
                // Stopping first and restarting only when turning on makes each switch-on start a
                // full countdown, for example a fresh 15000 ms.
                _timer.Stop();
                if (on)
                {
                    _timer.Interval = HoneyWellProvider.BarcodeTimeout*1000;
                    _timer.Start();
                }
            }
            catch (ScannerNotClaimedException ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }
            catch (ScannerUnavailableException ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
            }
			catch (Exception)
			{
                // Only the two scanner exceptions are swallowed. Any other exception is rethrown
                // after the semaphore is released.
                throw;
			}
            finally
            {
                _readerManagerSemaphore.Release();
            }
        }

        /// <summary>
        /// The reader is closed before the manager that created it, all under the semaphore, so no
        /// toggle runs during teardown.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                _readerManagerSemaphore.Wait();

                if (BarcodeReaderManager != null)
                {
                    BarcodeReaderManager.Close();
                    BarcodeReaderManager = null;
                }
                if (Manager != null)
                {
                    Manager.Close();
                    Manager.Dispose();
                    Manager = null;
                }
                if (_timer != null)
                {
                    // The handler is detached before disposal so that a tick already queued does
                    // not call back into this listener.
                    _timer.Elapsed -= OnTimedEvent;
                    _timer.Dispose();
                }
            }
            finally
            {
                _readerManagerSemaphore.Release();
            }
            base.Dispose(disposing);
        }
    }
}
