using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Maps.Model;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.Droid.Views.Maps;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Maps;
using PelviDor.Mobile.Presentation.Logic.Common;
using Xunit;

namespace Droid.Tests
{
    public class DirectionsTests
    {
        [Fact]
        public async Task SolvingADeliveryWithoutPositionSendsThePlaceFoundToTheServer()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            // The office gives the driver a picking at 11's address, which the deliveries' solving does not list.
            lock (Phone.Server.Lock)
            {
                var picking = Phone.Server.Array("Services").OfType<JsonObject>().First(s => (string)s["Number"] == "0010100000010").DeepClone().AsObject();
                (picking["Number"], picking["Barcode"], picking["CurrentState"], picking["CustomerAddressStreet"]) = ("0010100000017", "R001010010100000017", "REC", "Calle Mayor 12");
                picking["Volumes"] = ((string)picking["Volumes"]).Replace("0010100000010", "0010100000017");
                Phone.Server.Array("Services").Add(picking);
                Phone.Server.Save();
            }
            Phone.SignIn();
            // Solving counts the open groups' services: after a planned route the service stands in the unplanned
            // group, which the driver opens once the downloads after signing in, which rebuild the list, are done.
            var solve = texts.GetText(Constants.OPTIONBASE_SOLVEDIRECTION.ResourceKey);
            PelviDor.Mobile.Business.Logic.Common.GroupItem<PelviDor.Mobile.Busines.Entities.Operation.IServicePresentation> Group(MainServicesViewModel m) => m.ServiceTypes?.FirstOrDefault()?.GroupedServices?.FirstOrDefault(g => g.ChildrenAsObservable.Any(s => s.Id == "0010100000011"));
            var main = Phone.WaitForSynced<MainServicesViewModel>(m => Group(m) != null);
            // The driver opens the group again while the menu lacks the option (a download closed it).
            Phone.Menu(solve, () =>
            {
                if (Group(main) is { } group)
                {
                    group.IsExpanded = true;
                }
            });

            // The points' pager shows the first point, the service the driver solves.
            Phone.WaitFor<SolveDirectionsViewModel>(s => s.SelectedMapPoint?.Number == "0010100000011");
            var screen = ((Android.Support.V4.App.FragmentActivity)ActivityThread.Current.TopActivity).SupportFragmentManager.Fragments.OfType<SolveDirectionsView>().Single();
            screen._placeAutocompleteFragment.SelectPlace(Google.Places.Place.InvokeBuilder().SetId("street-calle-mayor")
                .SetAddress("Calle Mayor, 28013 Madrid, España").SetLatLng(new LatLng(40.4155, -3.7075)).Build());
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));

            // Back on the main list, whose menu logs off for the next test.
            Phone.WaitFor<MainServicesViewModel>();
            var solved = Phone.ServerService("0010100000011", s => s["Latitud"] != null);
            Assert.Equal(40.4155, (double)solved["Latitud"], 4);
            // The picking at the same address is given the same place.
            Assert.Equal(40.4155, (double?)Phone.ServerService("0010100000017", s => s["Latitud"] != null)["Latitud"] ?? 0, 4);
            Phone.LogOff();
        }
    }
}
