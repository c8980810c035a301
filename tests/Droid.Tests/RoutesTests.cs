using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using MvvmCross;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding;
using PelviDor.Mobile.Application.Core.Models.Routes;
using PelviDor.Mobile.Application.Core.Models.Vehicle;
using PelviDor.Mobile.Application.Core.ViewModels.Routes.ExtraRoutes;
using PelviDor.Mobile.Application.Core.ViewModels.Routes.Vehicles;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.RouteDetails;
using PelviDor.Mobile.Application.ViewModels.Routes;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using Xunit;

namespace Droid.Tests
{
    public class RoutesTests
    {
        [Fact]
        public async Task ARouteTappedIsEnteredOnceItsRibbonIsGoodAndTheEntryReachesTheServer()
        {
            await SignInToTheRoutesAsync();

            // The routes driver's first screen is the routes; on the entries' page a tap on RT-101 selects it,
            // which offers Continuar.
            ContinueWith("RT-101");

            // A code that is no ribbon is refused, the code read shown in the message.
            Phone.WaitFor<RoutePlatformDetailsEntryViewModel>();
            Phone.Menu("Barcode Reader");
            Phone.Scan("12345");
            var invalid = Phone.WaitForDialog();
            Assert.Equal("Invalid Code: 12345", invalid.MessageText);
            invalid.ClickButton((int)DialogButtonType.Positive);

            // A ribbon too short is refused with the app's error; a good one is accepted.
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

        [Fact]
        public async Task TheFranchiseRouteIsEnteredAndAnExtraRouteIsAddedThroughTheirScreens()
        {
            await SignInToTheRoutesAsync();

            // RT-104, today's franchise route: tapped, Continuar, the franchise and user typed, Accept.
            ContinueWith("RT-104");
            Phone.WaitFor<RouteFranchiseDetailsEntryViewModel>();
            Phone.Type(Resource.Id.providerCodeEditText, "0010100045");
            Phone.Menu("Accept");

            // An extra route: the first stop's platform chosen in its row (Getafe, after the
            // spinner's prompt, which each stop's spinner shows first and which adds no stop; Getafe
            // names the route and adds one stop: the row keeps showing it), the description typed,
            // Continuar.
            Phone.WaitFor<RoutesViewModel>();
            Phone.Menu("Add Extra Platform Route");
            var stop = ((ViewGroup)Phone.Row<MvxRecyclerView>(View.NoId, item => (item as NewPlatform)?.Index == 1)).ChildViews.OfType<Spinner>().Single();
            stop.SetSelection(1);
            Assert.Equal("D0102", Phone.WaitFor<ExtraRoutePlatformViewModel>(e => e.NewPlatforms.Count == 2).RouteCode);
            Assert.Equal(1, stop.SelectedItemPosition);
            Bound<EditText>("RouteDescription").Text = "COS-GET";
            Phone.Menu("Continuar");

            // Its vehicle, service and merchandise types, its date (the picker's day) and observations.
            Phone.WaitFor<ExtraRouteServiceViewModel>(e => e.VehiclesTypes?.Count > 0 && e.ServicesTypes?.Count > 0 && e.MerchandiseTypes?.Count > 0);
            Phone.View<Spinner>(Resource.Id.spinnerVehicleTypes).SetSelection(0);
            Bound<Spinner>("ServicesTypes").SetSelection(0);
            Bound<Spinner>("MerchandiseTypes").SetSelection(0);
            Phone.View<View>(Resource.Id.dateEdit).PerformClick();
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.Type(Resource.Id.observationsEditText, "Traspaso urgente");
            Phone.Menu("Continuar");

            // Its provider: driver, phone, plate, brand, a network provider's code of seven; Accept.
            Phone.WaitFor<ExtraRouteProviderViewModel>(e => e.ProviderTypes?.Count > 0);
            Assert.NotEmpty(Phone.View<CheckBox>(Resource.Id.checkboxVehicleEntryTimeEnabled).Text);
            Bound<EditText>("DriverInfo").Text = "Juan Perez";
            Bound<EditText>("PhoneNumber").Text = "600123456";
            Phone.Type(Resource.Id.licensePalteEditText, "9876ABC");
            Bound<EditText>("VehicleBrand").Text = "Iveco";
            Bound<Spinner>("ProviderTypes").SetSelection(0);
            Phone.Type(Resource.Id.providerCodeEditText, "1234567");
            Phone.Menu("Accept");
            Phone.WaitFor<RoutesViewModel>();

            // The sync sends both: the server keeps RT-104's entry and the extra route's schedule.
            string[] entered = null, extra = null;
            for (var waited = 0; waited < 900 && (entered?[10].Length is null or 0 || extra == null); waited++)
            {
                entered = Schedule("104");
                extra = Schedule("D0102");
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
            }
            Assert.NotEmpty(entered[10]);
            Assert.Equal(("COS-GET", "9876ABC"), (extra[1], extra[7]));

            Phone.LogOff();
        }

        [Fact]
        public async Task AnExtraFranchiseRoutesStopWithLettersInItsCodeIsLeftOutOfTheRouteCode()
        {
            await SignInToTheRoutesAsync();
            Phone.WaitFor<RoutesViewModel>();

            // The first stop's franchise typed adds a second stop, whose code the driver types with letters.
            Phone.Menu("Add Extra Franchise Route");
            EditText Code(int index) => ((ViewGroup)Phone.Row<MvxRecyclerView>(View.NoId, item => (item as NewPlatform)?.Index == index)).ChildViews.OfType<EditText>().Single();
            Code(1).Text = "00202";
            Code(2).Text = "MAD01";
            Assert.Equal("D01F202", Phone.WaitFor<ExtraRouteFranchiseViewModel>().RouteCode);

            LeaveTheExtraRoute();
            Phone.LogOff();
        }

        [Fact]
        public async Task WithAnHourAndAHalfBetweenStopsTheExtraRoutesFirstStopIsAnHourAndAHalfAfterItsStart()
        {
            await SignInToTheRoutesAsync();
            Phone.WaitFor<RoutesViewModel>();

            // The driver's time between stops is an hour and a half (the setting's slider goes by halves).
            var between = Mvx.IoCProvider.Resolve<IGeneralConfiguration>().Configurations[ConfigurationTypeEnum.ExtraRouteTimeBetweenStops];
            var before = between.Value;
            between.Value = 1.5m.ToString();
            try
            {
                Phone.Menu("Add Extra Platform Route");
                var extra = Phone.WaitFor<ExtraRoutePlatformViewModel>(e => e.NewPlatforms?.Count == 1);
                Assert.Equal(TimeSpan.FromMinutes(90), extra.NewPlatforms[0].Time - extra.Time);
            }
            finally
            {
                between.Value = before;
            }

            LeaveTheExtraRoute();
            Phone.LogOff();
        }

        [Fact]
        public async Task TheVehicleEntrysConditionBoxesReadTheirTexts()
        {
            await SignInToTheRoutesAsync();

            Phone.WaitFor<RoutesViewModel>();
            Phone.Menu("Add Franchise Vehicle Entry");
            var entry = Phone.WaitFor<AddVehicleEntryViewModel>();
            Assert.Equal(entry.TextSource.GetText("Label_item_BadStateVehicle"), Phone.View<CheckBox>(Resource.Id.vehicleBadCondition).Text);
            Phone.View<CheckBox>(View.NoId, c => c.Text == entry.TextSource.GetText("Label_item_IncorrectCorporateImage"));

            Phone.LogOff();
        }

        [Fact]
        public async Task OnTheRoutesOpenedAtSignInASearchThenAllGivesEveryRouteBack()
        {
            await SignInToTheRoutesAsync();

            // The entries' page, once the sign-in's downloads have listed its routes; a search for RT-103 leaves it alone.
            Phone.WaitForSynced<RoutesViewModel>(r => r.RoutesTypes?.FirstOrDefault()?.GroupedRoutes?.Any() == true);
            Phone.View<FragmentViewPager>(Resource.Id.routesViewPager, pager => pager.Adapter?.Count > 0).SetCurrentItem(0, true);
            var all = Codes(Phone.WaitFor<RoutesViewModel>(r => r.CurrentPageIndex == 0).CurrentManagementType);
            Phone.Menu("Search");
            var search = Phone.WaitForDialog();
            search.FindViewById<EditText>(Resource.Id.FilterCode).Text = "9012";
            search.ClickButton((int)DialogButtonType.Positive);
            var page = Phone.WaitFor<RoutesViewModel>(r => Codes(r.CurrentManagementType).SequenceEqual(new[] { "RT-103" })).CurrentManagementType;

            // "All" lists the page's routes again.
            var searched = page.GroupedRoutes;
            Phone.Menu("Search");
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Negative);
            Phone.WaitFor<RoutesViewModel>(r => page.GroupedRoutes != searched);
            Assert.Equal(all, Codes(page));

            Phone.LogOff();
        }

        [Fact]
        public async Task TheRoutesShowFieldsReadTheirTexts_AndRT102ShowsItsEntryTime()
        {
            await SignInToTheRoutesAsync();
            Phone.WaitFor<RoutesViewModel>();

            // The fields the rows may show read their texts; the driver ticks the latest real hour.
            Phone.Menu("Main Services Show Fields");
            var dialog = Phone.WaitForDialog();
            var fields = Phone.ViewsIn<Android.Support.V7.Widget.RecyclerView>(dialog.ContentView).Single();
            Assert.Equal(new[] { "Vehicle Type And Service", "Latest Real Hour" },
                fields.ViewHolders.OfType<IMvxRecyclerViewHolder>().Select(h => ((RouteVisibleField)h.DataContext).Description));
            ((Android.Support.V7.Widget.RecyclerView.ViewHolder)fields.ViewHolders.OfType<IMvxRecyclerViewHolder>()
                .Single(h => ((RouteVisibleField)h.DataContext).VisibleFieldType == RoutesVisibleFieldsEnum.RealLatestHour)).ItemView.PerformClick();
            dialog.ClickButton((int)DialogButtonType.Positive);

            // RT-102, on the exits' page, entered at 08:05.
            Phone.View<FragmentViewPager>(Resource.Id.routesViewPager, pager => pager.Adapter?.Count > 1).SetCurrentItem(1, true);
            var row = Phone.Row<ExpandableRecyclerView>(View.NoId, item => (item as Route)?.RouteCode == "RT-102");
            for (var waited = 0; waited < 100 && !Phone.ViewsIn<TextView>(row).Any(t => t.Text.Contains("08:05")); waited++)
            {
                Android.OS.Looper.MainLooper?.RunPending();
                Thread.Sleep(100);
                row = Phone.Row<ExpandableRecyclerView>(View.NoId, item => (item as Route)?.RouteCode == "RT-102");
            }
            Assert.Contains(Phone.ViewsIn<TextView>(row), t => t.Text.Contains("Route Entry Time Info: 08:05"));

            Phone.LogOff();
        }

        /// <summary>
        /// The driver taps the route on the entries' page, sees it selected and picks Continuar. The
        /// sign-in's downloads and the page's filter build the list again now and then, which clears
        /// the selection: the driver, seeing the row unselected a moment later, taps it again.
        /// </summary>
        private static void ContinueWith(string code)
        {
            Phone.WaitFor<RoutesViewModel>();
            Phone.View<FragmentViewPager>(Resource.Id.routesViewPager, pager => pager.Adapter?.Count > 0).SetCurrentItem(0, true);
            for (var taps = 1; ; taps++)
            {
                try
                {
                    Phone.Row<ExpandableRecyclerView>(View.NoId, item => (item as Route)?.RouteCode == code).PerformClick();
                }
                catch (System.ArgumentException) when (taps < 3)
                {
                    // The app built the list again while the driver looked for the row.
                    continue;
                }
                var routes = Phone.WaitFor<RoutesViewModel>(r => r.CurrentManagementType?.HasRoutesSelected == true, 10);
                for (var waited = 0; waited < 20; waited++)
                {
                    Android.OS.Looper.MainLooper?.RunPending();
                    Thread.Sleep(100);
                }
                if (routes.CurrentManagementType.HasRoutesSelected || taps == 3)
                {
                    Assert.Equal(code, routes.CurrentManagementType.SelectedGroupedRoutes.Single().RouteCode);
                    break;
                }
            }
            Phone.Menu("Continuar");
        }

        /// <summary>
        /// Signs in as 0010100045, whose first screen is the routes, not the main list that Phone.SignIn waits for.
        /// </summary>
        private static async Task SignInToTheRoutesAsync()
        {
            await Phone.EnsureStartedAsync();
            var login = Phone.WaitFor<LoginViewModel>();
            login.User = "0010100045";
            login.Password = "ruta45";
            Phone.Menu("Continuar");
        }

        /// <summary>
        /// Leaves an extra route without saving it, as the driver does: back, and the positive answer to the question it asks.
        /// </summary>
        private static void LeaveTheExtraRoute()
        {
            ActivityThread.Current.Back();
            Phone.WaitForDialog().ClickButton((int)DialogButtonType.Positive);
            Phone.WaitFor<RoutesViewModel>();
        }

        private static string[] Codes(RoutesTypeViewModel page) => page.GroupedRoutes.SelectMany(g => g.ChildrenAsObservable).Select(r => r.RouteCode).OrderBy(c => c).ToArray();

        /// <summary>The view of the screen whose first binding shows the property.</summary>
        private static T Bound<T>(string property) where T : View =>
            Phone.View<T>(View.NoId, v => MvxViewBinder.BindingText(v)?.Split(';')[0].Trim().EndsWith(" " + property) == true);

        /// <summary>The fields of the route (a schedule record, by its id or route code) as the server keeps it.</summary>
        private static string[] Schedule(string id)
        {
            try
            {
                var state = JsonNode.Parse(File.ReadAllText(Phone.ServerStateFile));
                var text = (string)(state?["UserMessages"] as JsonArray)?.OfType<JsonObject>()
                    .FirstOrDefault(m => (string)m["MessageType"] == "12" && ((string)m["ID"] == id || ((string)m["Text"])?.StartsWith(id + "|") == true))?["Text"];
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
