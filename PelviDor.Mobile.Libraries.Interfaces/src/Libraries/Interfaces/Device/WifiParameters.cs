/*
 * Wi-Fi connection settings whose string fields start as empty strings and whose mixed mode flag
 * starts false, so no field of a fresh instance is null.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Device
{
    public class WifiParameters
    {
		public WifiParameters()
		{
			SecurityType = "";
			AuthenticationType = "";
			EncryptionType = "";
			SSID = "";
			Password = "";
			UseMixedMode = false;
		}

		public string SecurityType { get; set; }
		public string AuthenticationType { get; set; }
		public string EncryptionType { get; set; }
		public string SSID { get; set; }
		public string Password { get; set; }
		public bool UseMixedMode { get; set; }
	}
}
