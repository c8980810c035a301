/*
 * Carries a capture engine's output: photo and thumbnail as paths or streams, plus the app used.
 */
using System;
using System.IO;

namespace PelviDor.Mobile.Business.Entities.Operation.Assistants.CaptureEngines
{
    public class CaptureEngineResult
    {
        /// <summary>
        /// Nothing here keeps these Has flags in step with the values they describe.
        /// </summary>
        public Boolean HasPhotoStream { get; set; }
        public Boolean HasThumbnailPath { get; set; }
        public Boolean HasThumbnailStream { get; set; }
        public String PhotoPath { get; set; }
        public Stream PhotoStream { get; set; }
        public String ThumbnailPath { get; set; }
        public Stream ThumbnailStream { get; set; }
        public AssistantCaptureAppEnum App { get; set; }
    }
}
