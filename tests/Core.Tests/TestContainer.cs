using System;
using System.Collections.Generic;
using System.IO;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Plugin.JsonLocalization;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>
    /// Gives each test a fresh IoC container, as the app's setup would.
    /// </summary>
    internal static class TestContainer
    {
        public static void Reset()
        {
            MvxSingleton.ClearAllSingletons();
            MvxIoCProvider.Initialize();
        }
    }

    /// <summary>
    /// Resource loader over a folder on disk, as the platform loader reads the app's bundled files.
    /// </summary>
    internal sealed class FolderResourceLoader : MvxResourceLoader
    {
        private readonly string _root;

        public FolderResourceLoader(string root)
        {
            _root = root;
        }

        public override bool ResourceExists(string resourcePath) => File.Exists(Path.Combine(_root, resourcePath));

        public override void GetResourceStream(string resourcePath, Action<Stream> streamAction)
        {
            using (var stream = File.OpenRead(Path.Combine(_root, resourcePath)))
            {
                streamAction(stream);
            }
        }
    }

    /// <summary>
    /// Builds the texts the way the app's LocalizationProvider does: namespace "PelviDor", one
    /// resource file "TextResources" under the root folder "TextResources".
    /// </summary>
    internal sealed class TextResourcesBuilder : MvxTextProviderBuilder
    {
        public TextResourcesBuilder() : base("PelviDor", "TextResources", new MvxContentJsonDictionaryTextProvider())
        {
        }

        protected override IDictionary<string, string> ResourceFiles => new Dictionary<string, string> { { "TextResources", "TextResources" } };
    }
}
