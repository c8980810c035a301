/*
 * Signs in with a second courier's own credentials and follows delivery 13's assistant through its
 * amounts to the photo step. It takes the photo, then opens the preview and checks for a single
 * page titled "1/1" showing a bitmap. The test then steps back screen by screen to the main list
 * and logs off, so the next test starts where the others expect.
 */
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;
using PelviDor.Mobile.Application.ViewModels;
using Constants = PelviDor.Mobile.Presentation.Logic.Common.Constants;
using View = Android.Views.View;
using Xunit;

namespace Droid.Tests
{
    public class DocumentPreviewTests
    {
        [Fact]
        public async Task TheDeliveryNotePhotographedShowsInItsPreviewAsPageOneOfOne()
        {
            await Phone.EnsureStartedAsync();
            var texts = Mvx.IoCProvider.Resolve<ITextLanguageBinder>();
            var login = Phone.WaitFor<LoginViewModel>();
            // A different user from the one Phone.SignIn uses. Its delivery 13 has the assistant
            // with the photo step.
            login.User = "0010100043";
            login.Password = "ruta43";
            Phone.Menu("Continuar");

            // Delivery 13's assistant asks for the delivery note's photo after the amounts.
            Phone.OpenDetails("0010100000013");
            Phone.Menu("Continuar");
            Phone.WaitFor<ValorizationViewModel>();
            Phone.Menu("Continuar");
            Phone.WaitFor<PhotoSequencialCaptureViewModel>();
            // The menu entry is found by its translated text, the same text the app shows.
            Phone.Menu(texts.GetText(Constants.OPTIONBASE_TAKEPHOTO.ResourceKey));
            Phone.TakePhoto();

            // Its preview: one page, titled 1/1, with the picture.
            Phone.View<Button>(View.NoId, b => b.Text == "Ver" && b.IsShown).PerformClick();
            // Waits until the preview screen holds exactly one preview before checking what is
            // drawn.
            Phone.WaitFor<ExecutionDocumentPreviewsViewModel>(p => p.Previews.Count == 1);
            Phone.View<TextView>(View.NoId, t => t.Text == "1/1" && t.IsShown);
            Phone.View<ImageView>(View.NoId, i => i.Bitmap != null && i.IsShown);

            // Back to the main list, as the next test finds the app.
            ActivityThread.Current.Back();
            Phone.WaitFor<PhotoSequencialCaptureViewModel>();
            ActivityThread.Current.Back();
            Phone.WaitFor<ValorizationViewModel>();
            ActivityThread.Current.Back();
            Phone.WaitFor<ServicesDetailViewModel>();
            ActivityThread.Current.Back();
            Phone.WaitFor<MainServicesViewModel>();
            Phone.LogOff();
        }
    }
}
