// Replacement for MvvmCross written for this project: the resource loader plugin's Android half,
// reading the app's bundled files from its assets.
using System;
using System.IO;
using MvvmCross.Base;
using MvvmCross.Platforms.Android;

namespace MvvmCross.Plugin.ResourceLoader.Platforms.Android
{
    public class MvxAndroidResourceLoader : MvxResourceLoader
    {
        private static global::Android.Content.Res.AssetManager Assets => Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>().ApplicationContext.Assets;

        public override bool ResourceExists(string resourcePath)
        {
            try
            {
                using (Assets.Open(resourcePath))
                {
                    return true;
                }
            }
            catch (IOException)
            {
                return false;
            }
        }

        public override void GetResourceStream(string resourcePath, Action<Stream> streamAction)
        {
            using (var stream = Assets.Open(resourcePath))
            {
                streamAction(stream);
            }
        }
    }
}
