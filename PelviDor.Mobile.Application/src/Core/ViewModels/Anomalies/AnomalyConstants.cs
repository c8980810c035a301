/*
 * Holds two string keys naming behaviour settings: keep selected, and show text on the signature
 * screen.
 */
namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies
{
    class AnomalyConstants

	{
		public const string BEHAVIOUR_CONST_KEEPSELECTED = "KeepSelected";
        public const string BEHAVIOUR_CONST_SHOW_TEXT_ON_SIGNATURE_SCREEN = "ShowTextOnSignatureScreen";
	}
}
