/*
 * Provides an OCR capture engine that reports its capture app but supports no capture: both the
 * real capture path and the UI-test capture path throw NotSupportedException.
 */
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;

namespace PelviDor.Mobile.Business.Logic.Operation.Assistants.CaptureEngines
{
    internal class OcrCaptureEngine : BaseCaptureEngine
    {
        public override AssistantCaptureAppEnum AssistantCaptureApp => AssistantCaptureAppEnum.OcrCirfa;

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
