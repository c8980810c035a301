using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Provider;
using JalvaNex.Plugins.Device.Core;

namespace JalvaNex.Plugins.Device.Droid
{
    /// <summary>
    /// The Android device: identity from the system settings and the build, battery from the
    /// battery broadcast, memory from the activity manager, sounds from the tone generator.
    /// </summary>
    public class DroidDevice : IDevice
    {
        #region Attributes

        private const int SoundDuration = 150;

        private const int VibrationDuration = 500;

        private string _deviceId;

        #endregion

        #region Properties

        protected Context Context => Application.Context;

        /// <summary>
        /// The Android id, fixed for the app on this device.
        /// </summary>
        public string DeviceId => _deviceId ?? (_deviceId = Settings.Secure.GetString(Context.ContentResolver, Settings.Secure.AndroidId));

        public string DeviceManufacturer => Build.Manufacturer;

        public string DeviceModel => Build.Model;

        public string OSVersion => ((int)Build.VERSION.SdkInt).ToString();

        public string OSArchitecture => RuntimeInformation.OSArchitecture.ToString();

        /// <summary>
        /// Read from the last battery broadcast: at most 5% is Critical, at most 15% Low.
        /// </summary>
        public BatteryLevelEnum BatteryLevel
        {
            get
            {
                Intent battery = Context.RegisterReceiver(null, new IntentFilter(Intent.ActionBatteryChanged));
                int level = battery?.GetIntExtra(BatteryManager.ExtraLevel, -1) ?? -1;
                int scale = battery?.GetIntExtra(BatteryManager.ExtraScale, -1) ?? -1;
                if (level < 0 || scale <= 0)
                {
                    return BatteryLevelEnum.Unknown;
                }

                int percent = level * 100 / scale;
                return percent <= 5 ? BatteryLevelEnum.Critical : percent <= 15 ? BatteryLevelEnum.Low : BatteryLevelEnum.Normal;
            }
        }

        public int TimeZoneBias => -(int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;

        #endregion

        public Task<long?> GetAvailableVirtualMemoryAsync()
        {
            var activityManager = Context.GetSystemService(Context.ActivityService) as ActivityManager;
            if (activityManager == null)
            {
                return Task.FromResult<long?>(null);
            }

            var memoryInfo = new ActivityManager.MemoryInfo();
            activityManager.GetMemoryInfo(memoryInfo);
            return Task.FromResult<long?>(memoryInfo.AvailMem);
        }

        /// <summary>
        /// Vibration is a vibration; every other sound is a short tone: an acknowledge tone for the
        /// good outcomes, a refusal tone for the failed ones and a beep for the rest.
        /// </summary>
        public void PlaySound(SoundTypeEnum soundType)
        {
            if (soundType == SoundTypeEnum.DeviceVibration)
            {
                (Context.GetSystemService(Context.VibratorService) as Vibrator)?.Vibrate(VibrationDuration);
                return;
            }

            var toneGenerator = new ToneGenerator(Android.Media.AudioStream.Notification, 100);
            toneGenerator.StartTone(GetTone(soundType), SoundDuration);
            Task.Delay(SoundDuration * 2).ContinueWith(_ => toneGenerator.Release());
        }

        private static Tone GetTone(SoundTypeEnum soundType)
        {
            switch (soundType)
            {
                case SoundTypeEnum.Ok:
                case SoundTypeEnum.Success:
                case SoundTypeEnum.Correct:
                case SoundTypeEnum.BarcodeOrNfcPassed:
                    return Tone.PropAck;
                case SoundTypeEnum.Error:
                case SoundTypeEnum.Fail:
                case SoundTypeEnum.Incorrect:
                case SoundTypeEnum.NotValid:
                case SoundTypeEnum.Reject:
                case SoundTypeEnum.BarcodeReadKo:
                case SoundTypeEnum.BarcodeOrNfcFailed:
                    return Tone.PropNack;
                case SoundTypeEnum.Warning:
                case SoundTypeEnum.UrgentWarning:
                case SoundTypeEnum.Repetition:
                case SoundTypeEnum.RepeatBarcode:
                    return Tone.PropBeep2;
                default:
                    return Tone.PropBeep;
            }
        }
    }
}
