using System.Linq;
using System.Threading.Tasks;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using Android.App;
using MvvmCross;
using PelviDor.Mobile.Application.Core.Models.Anomalies;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Application.Droid;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using PelviDor.Mobile.Application.ViewModels;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using Xunit;

namespace Droid.Tests
{
    public class IncidentTests
    {
        [Fact]
        public async Task AnIncidentAcceptedFromTheDetailsClosesItsScreenForTheMainList()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();

            Phone.OpenDetails("0010100000003");
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_ADDINCIDENT.ResourceKey));
            Phone.WaitFor<AnomalySelectionViewModel>();
            Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.anomalies, item => item != null).PerformClick();
            var incident = Phone.WaitFor<AnomalyViewModel>(a => a.DetailItems?.OfType<ALVIVODetailItemList>().Any(l => l.Options?.Any() == true) == true);

            // Motivo is a mandatory list: the driver picks one of its options before accepting.
            var motivo = incident.DetailItems.OfType<ALVIVODetailItemList>().Single();
            Assert.False(motivo.IsValid());
            motivo.OptionClickCommand.Execute(motivo.Options.Single(o => o.Key == "Local cerrado"));

            // The incident is saved and its screen gives way to the main list.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_CONFIRM.ResourceKey));
            Phone.WaitFor<MainServicesViewModel>();

            // The driver logs off from the main menu, as the other tests find the app.
            Phone.LogOff();
        }

        [Fact]
        public async Task AWrongAddressTooShortShowsTheTextOfItsError()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            Phone.SignIn();

            Phone.OpenDetails("0010100000005");
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_ADDINCIDENT.ResourceKey));
            Phone.WaitFor<AnomalySelectionViewModel>();
            Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.anomalies, item => (item as Anomaly)?.Description == "Direccion incorrecta").PerformClick();
            var incident = Phone.WaitFor<AnomalyViewModel>(a => a.DetailItems?.OfType<ALVIVODetailItemText>().Any(t => t.MinLength == 5) == true);

            // The corrected address is shorter than its minimum: the field shows the text of the item's error, not its key.
            var address = Phone.ViewsIn<DetailItemTextEditText>(Phone.Row<Android.Support.V7.Widget.RecyclerView>(Resource.Id.RVDeliveryList, item => (item as ALVIVODetailItemText)?.MinLength == 5)).Single();
            address.Text = "abc";
            Phone.WaitFor<AnomalyViewModel>(a => address.Error != null);
            var error = incident.DetailItems.OfType<ALVIVODetailItemText>().Single(t => t.MinLength == 5).ErrorMessage;
            Assert.NotEqual(error, address.Error);
            Assert.Equal(texts.GetText(error), address.Error);

            // The driver leaves the incident and the details, then logs off.
            ActivityThread.Current.TopActivity.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_LOGOFF.ResourceKey));
            Phone.WaitForDialog().ClickButton((int)Android.Content.DialogButtonType.Positive);
            Phone.WaitFor<LoginViewModel>();
        }
    }
}
