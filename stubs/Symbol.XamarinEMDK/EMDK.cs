// Stand-in for Symbol.XamarinEMDK written for this project: the Zebra EMDK service of a Zebra device.
// Profiles the app processes are kept (the host example can read them); the scanner itself is
// reached through DataWedge intents, not through this SDK, in this project.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Symbol.XamarinEMDK
{
    public class EMDKResults : Java.Lang.Object
    {
        public EMDKResults(STATUS_CODE statusCode, string statusString)
        {
            StatusCode = statusCode;
            StatusString = statusString;
        }

        public STATUS_CODE StatusCode { get; }

        public string StatusString { get; }

        public int ExtendedStatusCode => 0;

        public enum STATUS_CODE
        {
            Success = 0,
            Failure = 1,
            Unknown = 2,
            NullPointer = 3,
            EmptyProfilename = 4,
            CheckXml = 5,
            FeatureNotSupported = 6,
        }
    }

    /// <summary>Connects to the device's EMDK service: the listener gets OnOpened with the manager.</summary>
    public class EMDKManager : Java.Lang.Object
    {
        readonly ProfileManager _profileManager = new ProfileManager();

        EMDKManager()
        {
        }

        /// <summary>False when the device has no EMDK service (the host example decides).</summary>
        public static bool Available { get; set; } = true;

        public static EMDKResults GetEMDKManager(Context context, IEMDKListener listener)
        {
            if (!Available)
            {
                return new EMDKResults(EMDKResults.STATUS_CODE.Failure, "EMDK service not available");
            }
            var manager = new EMDKManager();
            listener.OnOpened(manager);
            return new EMDKResults(EMDKResults.STATUS_CODE.Success, string.Empty);
        }

        public Java.Lang.Object GetInstance(FEATURE_TYPE featureType)
        {
            return featureType == FEATURE_TYPE.Profile ? _profileManager : null;
        }

        public void Release()
        {
        }

        public void Release(FEATURE_TYPE featureType)
        {
        }

        public enum FEATURE_TYPE
        {
            Profile = 0,
            Barcode = 1,
            Version = 2,
        }

        public interface IEMDKListener : IJavaObject
        {
            void OnClosed();

            void OnOpened(EMDKManager emdkManager);
        }
    }

    /// <summary>Processes profiles: each one processed is kept with its data.</summary>
    public class ProfileManager : Java.Lang.Object
    {
        static readonly Dictionary<string, string[]> _profiles = new Dictionary<string, string[]>();

        /// <summary>The profiles set on the device so far (name and the XML data given).</summary>
        public static IReadOnlyDictionary<string, string[]> Profiles
        {
            get
            {
                lock (_profiles)
                {
                    return new Dictionary<string, string[]>(_profiles);
                }
            }
        }

        public EMDKResults ProcessProfile(string profileName, PROFILE_FLAG profileFlag, string[] extraData)
        {
            if (string.IsNullOrEmpty(profileName))
            {
                return new EMDKResults(EMDKResults.STATUS_CODE.EmptyProfilename, "<wap-provisioningdoc><parm-error desc=\"Empty profile name\"/></wap-provisioningdoc>");
            }
            lock (_profiles)
            {
                if (profileFlag == PROFILE_FLAG.Reset)
                {
                    _profiles.Remove(profileName);
                }
                else
                {
                    _profiles[profileName] = extraData;
                }
            }
            return new EMDKResults(EMDKResults.STATUS_CODE.Success, "<wap-provisioningdoc/>");
        }

        public enum PROFILE_FLAG
        {
            Set = 0,
            Get = 1,
            Reset = 2,
            Check = 3,
        }
    }
}
