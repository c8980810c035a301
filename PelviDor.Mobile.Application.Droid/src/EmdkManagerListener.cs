using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PelviDor.Mobile.Libraries.Logging;
using Symbol.XamarinEMDK;

namespace PelviDor.Mobile.Application.Droid
{
	/// <summary>
    /// This class used to manage the <seealso cref="ProfileManager.ProcessProfile"/>.
    /// 
    /// Check the link below
    ///     https://techdocs.zebra.com/emdk-for-xamarin/8-1/spds_device_config_snippets/spds_device_config_snippets/
    /// </summary>
	internal class EmdkManagerListener : Java.Lang.Object, EMDKManager.IEMDKListener
    {
        /// <summary>
        /// Name under which the keys configuration is applied through ProcessProfile with the Set
        /// flag.
        /// </summary>
        private const string EMDKProfileName = "AlvivoProfile";
        private readonly string _keysConfiguration;

        private EMDKManager _emdkManager;

        public EmdkManagerListener(string keysConfiguration)
        {
            _keysConfiguration = keysConfiguration;
        }

        public void Initialize()
        {
            // The manager is delivered asynchronously through OnOpened or OnClosed on this
            // listener; a non-success status here is only logged, so no callback may follow.
            var results = EMDKManager.GetEMDKManager(Android.App.Application.Context, this);

            if (results.StatusCode != EMDKResults.STATUS_CODE.Success)
                LoggingManager.Instance.InfoAsync("EMDKManager object creation failed ...");
        }

        /// <summary>
        /// EMDK Open failed unexpectedly.
        /// </summary>
        public void OnClosed()
        {
            // Releases and drops the reference so a later OnOpened starts from a fresh manager.
            _emdkManager?.Release();
            _emdkManager = null;

            LoggingManager.Instance.InfoAsync($"EMDK Open failed unexpectedly.");
        }

        /// <summary>
        /// EMDK Successfully openned.
        /// </summary>
        /// <param name="emdkManager">Returns a basic EMDK object to interact with EMDK proflile manager.</param>
        public void OnOpened(EMDKManager emdkManager)
        {
            // The manager is released in the finally block below, so it is used for this one
            // profile call only.
            _emdkManager = emdkManager;
            try
            {
                // How to get the correct configuration keys:
                //  1. Configure the device manually as desired using the Enterprise Tab app.
                //  2. Export an EMDKConfig.xml to an sdcard.
                //  3. Open the EMDKConfig.xml file in GeckoGo, Notepad++ or Chrome browser and
                //     delete all the <profile-contents> elements from the file (except the one at the start of the </profile> element).
                //     These <profile-contents> elements are the ones describing the already configured items/devices.
                //  4. Opening the EMDKprofile.xml file, copy the needed configuration settings, and then return the relevant keys.

                ProfileManager profileManager = (ProfileManager)_emdkManager.GetInstance(EMDKManager.FEATURE_TYPE.Profile);
                // The whole keys configuration string is passed as the single element of the extra
                // data array, applied under the profile name with the Set flag.
                EMDKResults results = profileManager.ProcessProfile(
                    EMDKProfileName,
                    ProfileManager.PROFILE_FLAG.Set,
                    new[] { _keysConfiguration }
                );

                // On failure the status string carries an XML result document, which is parsed for
                // the first error element.
                if (results.StatusCode != EMDKResults.STATUS_CODE.Success)
                    LogErrorIfNeeded(results);
            }
            catch (Exception exception)
            {
                LoggingManager.Instance.ErrorAsync(exception, "Error on 'EmdkManagerListener.OnOpened'.");
            }
            finally
            {
                // Runs on success, failure and exception alike; the field keeps its reference
                // after release.
                _emdkManager?.Release();
            }
        }

        /// <summary>
        /// Logs only the first parm-error or characteristic-error element; if neither exists
        /// nothing is logged, and malformed XML throws into the caller's catch.
        /// </summary>
        private void LogErrorIfNeeded(EMDKResults processProfileResult)
        {
            using var reader = new StringReader(processProfileResult.StatusString);
            var doc = XDocument.Load(reader);
            XElement element = doc.Descendants().FirstOrDefault(e => e.Name == "parm-error" || e.Name == "characteristic-error");

            if (element != null)
            {
                // A missing desc attribute yields a null exception message.
                string desc = element.Attribute("desc")?.Value;
                const string message = "The 'ProfileManager.ProcessProfile' method returned an error.";

                LoggingManager.Instance.ErrorAsync(new ZebraProfileException(desc), message);
            }
        }

        /// <summary>
        /// Wraps the profile error description so it can go through the exception-based error
        /// logger.
        /// </summary>
        private class ZebraProfileException : Exception
        {
            public ZebraProfileException()
            {
            }

            public ZebraProfileException(string message)
                : base(message)
            {
            }

            public ZebraProfileException(string message, Exception innerException)
                : base(message, innerException)
            {
            }

            protected ZebraProfileException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
            {
            }
        }
    }
}
