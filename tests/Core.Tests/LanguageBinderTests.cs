using System;
using System.IO;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Localization;
using Xunit;

namespace Core.Tests
{
    public class LanguageBinderTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "CoreTests_" + Guid.NewGuid().ToString("N"));

        public LanguageBinderTests()
        {
            TestContainer.Reset();
            Write("ES", "{ \"Message_Busy_Loading\": \"Cargando...\", \"Label_SubTitle_AnomalyBarcodeList\": \"{0} bultos\" }");
            Write("EN", "{ \"Message_Busy_Loading\": \"Loading...\" }");
            Mvx.IoCProvider.RegisterSingleton<IMvxResourceLoader>(new FolderResourceLoader(_root));
            Mvx.IoCProvider.RegisterType<IMvxJsonConverter, MvvmCross.Plugin.Json.MvxJsonConverter>();
        }

        [Fact]
        public void Binder_GivesTheTextOfTheLanguageLoadedLast()
        {
            // As App.InitializeResources wires it: builder loads "ES", binder reads PelviDor/TextResources.
            var builder = new TextResourcesBuilder();
            builder.LoadResources("ES");
            Mvx.IoCProvider.RegisterSingleton<IMvxTextProvider>(builder.TextProvider);
            var binder = new TextLanguageBinder("PelviDor", "TextResources");

            Assert.Equal("Cargando...", binder.GetText("Message_Busy_Loading"));
            Assert.Equal("3 bultos", binder.GetText("Label_SubTitle_AnomalyBarcodeList", 3));

            // A language change (ChangeTextSourceLanguage) reloads the builder; the binder keeps no copy.
            builder.LoadResources("EN");
            Assert.Equal("Loading...", binder.GetText("Message_Busy_Loading"));
        }

        public void Dispose()
        {
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        private void Write(string language, string json)
        {
            var folder = Path.Combine(_root, "TextResources", language);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "TextResources.json"), json);
        }
    }
}
