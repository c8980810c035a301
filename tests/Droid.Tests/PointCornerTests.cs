using System.Linq;
using System.Threading.Tasks;
using Android.Widget;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.ViewModels;
using Xunit;

namespace Droid.Tests
{
    public class PointCornerTests
    {
        [Fact]
        public async Task APointCornerOptionRefusesAServiceOfTheOtherKindAndSendsItsOwnWithTheCornerChosenOrTheDriversOwn()
        {
            await Phone.EnsureStartedAsync();
            Phone.SignIn("0010100046", "ruta46");

            // Automatic In Point Corner Removal Collector: the driver chooses Punto Lavapies, then scans
            // the unassigned delivery (refused: the option takes pickings) and the unassigned picking.
            AcceptInPointCorner("AutomaticInPointCornerRemovalCollector", "E001010010100000040", "R001010010100000041",
                () => Phone.View<Spinner>(Resource.Id.spinnerPointCorners).SetSelection(2));
            var removed = Phone.ServerService("0010100000041", s => (string)s["PointCorner"] == "PC02");
            Assert.Equal("PC02", (string)removed?["PointCorner"]);

            // Assign In Point Corner acts on the driver's own corner, Punto Sol.
            Phone.WaitFor<MainServicesViewModel>();
            AcceptInPointCorner("AssignInPointCorner", "R001010010100000041", "E001010010100000040",
                () => Assert.Equal("Punto Sol", Phone.View<TextView>(Resource.Id.UserPointCorner).Text));
            var assigned = Phone.ServerService("0010100000040", s => (string)s["PointCorner"] == "PC01");
            Assert.Equal("PC01", (string)assigned?["PointCorner"]);

            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }

        /// <summary>
        /// Opens the option's self-assignment, does what it asks first, scans the refused code (the
        /// app's message, nothing listed) and the taken one, and accepts.
        /// </summary>
        private static void AcceptInPointCorner(string option, string refused, string taken, System.Action corner)
        {
            Phone.OpenDriversMenu().ProcessOptionCommand.Execute(option);
            Phone.WaitFor<SelfAssignViewModel>(s => s.AssignmentTypes?.Any() == true);
            corner();
            foreach (var code in new[] { refused, taken })
            {
                Phone.Menu("Barcode Reader");
                Phone.Scan(code);
                Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);
            }
            var listed = Phone.WaitFor<SelfAssignViewModel>(s => s.AssignmentTypes.First().Assignments.Any());
            Assert.Equal(new[] { "0010100000" + taken.Substring(16) }, listed.AssignmentTypes.First().Assignments.Select(a => a.ServiceNumber));
            Phone.Menu("Aceptar");
        }
    }
}
