// Replacement for MvvmCross written for this project: reading the app's bundled resources.
using System;
using System.IO;

namespace MvvmCross.Base
{
    public interface IMvxResourceLoader
    {
        bool ResourceExists(string resourcePath);

        string GetTextResource(string resourcePath);

        void GetResourceStream(string resourcePath, Action<Stream> streamAction);
    }

    /// <summary>
    /// Base for the platform's resource loader: the platform opens the stream, the text is read
    /// from it here.
    /// </summary>
    public abstract class MvxResourceLoader : IMvxResourceLoader
    {
        public abstract bool ResourceExists(string resourcePath);

        public abstract void GetResourceStream(string resourcePath, Action<Stream> streamAction);

        public virtual string GetTextResource(string resourcePath)
        {
            string text = null;
            GetResourceStream(resourcePath, stream =>
            {
                if (stream == null)
                {
                    return;
                }

                using (var reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }
            });

            return text;
        }
    }
}
