/*
 * Registered by the factory for NFC; both capture paths throw NotSupportedException, so
 * CaptureAsync stores the callbacks and then fails.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants.CaptureEngines
{
    internal class NfcCaptureEngine : BaseCaptureEngine
    {
        public override AssistantCaptureAppEnum AssistantCaptureApp => AssistantCaptureAppEnum.NFC;

        protected override Task DoCaptureAsync()
        {
            throw new System.NotSupportedException();
        }

        protected override void UITestDoCapture(byte[] iconBytes)
        {
            throw new System.NotSupportedException();
        }
    }
}
