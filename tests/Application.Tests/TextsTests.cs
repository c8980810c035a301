using System;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using Xunit;

namespace Application.Tests
{
    public class TextsTests
    {
        /// <summary>
        /// The screens' texts come from the app's Spanish resources, through the binder and the
        /// localization provider as App.InitializeResources joins them.
        /// </summary>
        [Fact]
        public async Task TheScreensReadTheAppsSpanishTexts()
        {
            await AppHost.EnsureInitializedAsync();
            var texts = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "TextResources", "ES", "TextResources.json")));
            var binder = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

            Assert.Equal((string)texts["Message_Busy_Loading"], binder.GetText("Message_Busy_Loading"));
            Assert.Equal(string.Format((string)texts["Label_ItemPlanRoutes_SubTitle"], 3, "A"), binder.GetText("Label_ItemPlanRoutes_SubTitle", 3, "A"));
            // A text the resources lack is empty on the screen.
            Assert.Equal(string.Empty, binder.GetText("No_Such_Text"));
        }
    }
}
