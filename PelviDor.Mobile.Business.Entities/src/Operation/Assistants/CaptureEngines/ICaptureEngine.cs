/*
 * Contract for a capture source that reports which capture app it uses and hands its result back
 * through callbacks.
 */
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Entities.Operation.Assistants.CaptureEngines
{
    public interface ICaptureEngine
    {
        AssistantCaptureAppEnum AssistantCaptureApp { get; }
        /// <summary>
        /// The error and cancel callbacks are optional and default to null.
        /// </summary>
        Task CaptureAsync(Action<CaptureEngineResult> onCaptureAction, Action<Exception> onCaptureError = null, Action onCaptureCancelled = null);
    }
}
