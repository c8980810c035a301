/*
 * Takes one volume off a service's amount row, then finishes the service from its details without
 * a signature. It then checks the server fake: the service reaches state "FIR", and the single
 * finish operation sent for it reports one processed volume.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Android.Views;
using Android.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Application.ViewModels.Valorization;
using Xunit;

namespace Droid.Tests
{
    public class ValorizationTests
    {
        [Fact]
        public async Task PickingFourIsFinishedWithOneVolumeFewerThroughItsMinusButton()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn();
            Phone.OpenDetails("0010100000004", 1);

            // On the amounts, the row's minus takes one of its two volumes off.
            Phone.FinishWithoutSignature(() =>
            {
                var row = (ViewGroup)Phone.Row<MvxRecyclerView>(View.NoId, item => item is AmountModel);
                // The row has only one shown minus button; hidden buttons are skipped.
                row.ChildViews.OfType<Button>().Single(b => b.Text == "-" && b.IsShown).PerformClick();
                Phone.WaitFor<ValorizationViewModel>(v => v.Amounts[0].Presentation.FormattedVolumes == "1/2");
            });
            Phone.WaitFor<MainServicesViewModel>();

            // The server is polled until its copy of the service shows the state.
            var finished = Phone.ServerService("0010100000004", s => (string)s["CurrentState"] == "FIR");
            Assert.Equal("FIR", (string)finished["CurrentState"]);
            lock (Phone.Server.Lock)
            {
                // Each operation carries its parameters as a JSON string, which is parsed here and
                // matched by service number; Single fails if there is none or more than one.
                var sent = (Phone.Server.Root["Operations"] as JsonArray).Where(o => (string)o["OperationType"] == "FinishSeviceAndAffectedVolumes")
                    .Select(o => JsonNode.Parse((string)o["Parameters"])).Single(p => (string)p["serviceNumber"] == "0010100000004");
                // Two volumes less the one taken off leave 1 processed.
                Assert.Equal(1, (int)sent["volumesProcessed"]);
            }
            Phone.LogOff();
        }
    }
}
