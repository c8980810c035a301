using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using PelviDor.Mobile.Application.Core.Models.Vehicle;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.RouteDetails;
using PelviDor.Mobile.Application.ViewModels.Routes;
using Xunit;

namespace Droid.Tests
{
    public class RoutesTests
    {
        [Fact]
        public async Task ARouteTappedIsEnteredOnceItsRibbonIsGoodAndTheEntryReachesTheServer()
        {
            await Phone.EnsureStartedAsync();
            var login = Phone.WaitFor<LoginViewModel>();
            login.User = "0010100045";
            login.Password = "ruta45";
            Phone.Menu("Continuar");

            // The routes driver's first screen is the routes; on the entries' page a tap on RT-101 selects it,
            // which offers Continuar.
            Phone.WaitFor<RoutesViewModel>();
            Phone.View<FragmentViewPager>(Resource.Id.routesViewPager).SetCurrentItem(0, true);
            Phone.Row<ExpandableRecyclerView>(Android.Views.View.NoId, item => (item as Route)?.RouteCode == "RT-101").PerformClick();
            Assert.Equal("RT-101", Phone.WaitFor<RoutesViewModel>(r => r.CurrentManagementType?.HasRoutesSelected == true).CurrentManagementType.SelectedGroupedRoutes.Single().RouteCode);
            Phone.Menu("Continuar");

            // A ribbon too short is refused with the app's error; a good one is accepted.
            Phone.WaitFor<RoutePlatformDetailsEntryViewModel>();
            Phone.Type(Resource.Id.layoutSecurityCode, "SEAL");
            Assert.NotNull(Phone.WaitFor<RoutePlatformDetailsEntryViewModel>(e => e.RibbonCodeError != null).RibbonCodeError);
            Phone.Type(Resource.Id.layoutSecurityCode, "SEAL-0001");
            Phone.WaitFor<RoutePlatformDetailsEntryViewModel>(e => e.RibbonCodeError == null);
            Phone.Menu("Accept");
            Phone.WaitFor<RoutesViewModel>();

            // The sync sends the entry: the server keeps the ribbon and the entry time of the route.
            string[] route = null;
            for (var waited = 0; waited < 900 && route?[10].Length is null or 0; waited++)
            {
                route = Schedule("101");
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
            Assert.Equal("SEAL-0001", route[6]);
            Assert.NotEmpty(route[10]);

            Phone.LogOff();
        }

        /// <summary>The fields of the route (a schedule record) as the server keeps it.</summary>
        private static string[] Schedule(string id)
        {
            try
            {
                var state = JsonNode.Parse(File.ReadAllText(Phone.ServerStateFile));
                var text = (string)(state?["UserMessages"] as JsonArray)?.OfType<JsonObject>()
                    .FirstOrDefault(m => (string)m["MessageType"] == "12" && (string)m["ID"] == id)?["Text"];
                return text?.Split('|').Concat(Enumerable.Repeat("", 12)).ToArray();
            }
            catch (System.Exception e) when (e is IOException || e is System.Text.Json.JsonException)
            {
                // The server is writing the file.
                return null;
            }
        }
    }
}
