/*
 * Wraps the MemoryStream of a captured image. UpdateStream disposes the current stream and stores
 * a copy of the given stream's bytes, so the caller keeps its own stream. Clear disposes the
 * stream and sets it to null.
 */
using System.IO;
using System.Xml.Serialization;

namespace PelviDor.Mobile.Presentation.Logic.Views.Signature
{
    public class SignatureStream
    {
        public MemoryStream ImageStream { get; private set; }

        public SignatureStream(MemoryStream stream)
        {
            this.ImageStream = stream;
        }

        /// <summary>
        /// The lock is static, so every instance shares it.
        /// </summary>
        private static readonly object _lock = new object();

        public void UpdateStream(MemoryStream updatedStream)
        {
            lock (_lock)
            {
                this.Clear();
                this.ImageStream = new MemoryStream(updatedStream.ToArray());
            }
        }

        public void Clear()
        {
            lock (_lock)
            {
                if (ImageStream != null)
                {
                    this.ImageStream.Dispose();
                    this.ImageStream = null;
                }
            }
        }
    }
}
