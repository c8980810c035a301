// Stand-in for Plugin.Media written for this project: a picture on disk.
using System;

namespace Plugin.Media.Abstractions
{
    public sealed class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The file stays on disk; its owner deletes it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
