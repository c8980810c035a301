using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Libraries.Utilities.Attributes;
using MvvmCross;
using PelviDor.Mobile.Application.Core.Models.Routes;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using PelviDor.Mobile.Libraries.Utilities;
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

        /// <summary>
        /// The keys that the routes' shown fields, the configuration's rows, the services order and
        /// the search fields give the text source have their texts.
        /// </summary>
        [Fact]
        public async Task TheKeysTheEnumsGiveTheTextSourceHaveTexts()
        {
            await AppHost.EnsureInitializedAsync();
            var binder = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            var keys = new[] { typeof(RoutesVisibleFieldsEnum), typeof(ConfigurationTypeEnum), typeof(AssignedServicesOrderEnum), typeof(ServiceFieldFilterEnum) }
                .SelectMany(t => t.GetFields().Select(f => f.GetCustomAttribute<StringValueAttribute>()?.Value))
                .Where(k => k?.StartsWith("Label_") == true).Distinct().ToList();

            Assert.Equal(12, keys.Count);
            Assert.All(keys, k => Assert.False(string.IsNullOrEmpty(binder.GetText(k)), k));
            // The configuration's row reads its label under the enum's resource key.
            Assert.Equal(binder.GetText("ConfigurationTypeEnum_AssignedServicesOrder"), ConfigurationTypeEnum.AssignedServicesOrder.GetStringVal());
            Assert.NotEmpty(ConfigurationTypeEnum.AssignedServicesOrder.GetStringVal());
        }

        /// <summary>
        /// The templates the code formats show each value their callers pass, in the order passed; the
        /// picking's no-point-corners message has its text.
        /// </summary>
        [Fact]
        public async Task TheTemplatesTheCodeFormatsShowTheirCallersValues()
        {
            await AppHost.EnsureInitializedAsync();
            var binder = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            var callers = new (string Key, int Values)[]
            {
                ("LabelTemplate_Item_AllServices_Main", 2), ("LabelTemplate_Item_Deliveries_Main", 2), ("LabelTemplate_Item_Pickings_Main", 2),
                ("LabelTemplate_Item_Volumes_Main", 2), ("Label_Page_SubTitle_Payment_Delivery_Template", 2), ("Label_Page_SubTitle_Payment_Picking_Template", 2),
                ("ServiceDetailsView_SpinControl_Title_Delivery", 2), ("ServiceDetailsView_SpinControl_Title_Picking", 2), ("Label_Item_ServiceDetails_Main_Title_Volumes", 1),
                ("Label_Item_ServiceDetails_Delivery_PointCornerInfo_Template", 1), ("Label_Item_ServiceDetails_Picking_PointCornerInfo_Template", 1),
                ("Label_Message_Update", 1), ("Label_Message_OptionalUpdate", 1), ("Label_item_LastStopTimeInfo", 1), ("Label_item_RouteEntryTimeInfo", 1),
                ("ServiceAmountsModel_AmountsPresentation_Portes", 1), ("Label_SubTitle_AnomalyBarcodeList", 1), ("Label_Message_InvalidCode", 1),
                ("Message_Error_DeliveryConfirmation_WrongFranchise", 1), ("Message_Error_PickingConfirmation_WrongFranchise", 1),
            };
            foreach (var (key, values) in callers)
            {
                var passed = Enumerable.Range(0, values).Select(i => (object)("<" + i + ">")).ToArray();
                var text = binder.GetText(key, passed);
                var at = passed.Select(v => text.IndexOf((string)v, StringComparison.Ordinal)).ToList();
                Assert.True(at.All(i => i >= 0) && at.SequenceEqual(at.OrderBy(i => i)), key + ": " + text);
            }
            Assert.NotEmpty(binder.GetText("Message_Error_PickingFinalize_PointCornersEmpty"));
        }
    }
}
