/*
 * Shows a notification's details in a list and captures a signature on a signature pad.
 * OnCreateView sets up the list adapter and styles the pad, with a stroke width chosen from the
 * screen's pixel area; OnResume sets that width again. On the save message, the drawing is scaled
 * to 640×480, encoded as PNG and handed to the view model, or null is handed over for a blank pad.
 * The clean message and OnDestroyView wipe the pad on the UI thread.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.IO;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Core.ViewModels.G3Notifications;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Plugin.CurrentActivity;
using SignaturePad;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Views.Base;

namespace PelviDor.Mobile.Application.Droid.Views.G3Notifications
{
    /// <summary>
    /// Hosted in the HostViewModel activity's fragment_hosted_host frame and added to the back
    /// stack.
    /// </summary>
    [MvxFragmentPresentation(
       typeof(PelviDor.Mobile.Application.ViewModels.HostViewModel),
       Resource.Id.fragment_hosted_host,
       true)]
    [Register("pelvidor.mobile.application.droid.views.G3Notifications.G3Notifications")]
	public class G3NotificationsView : PelviDorHostedFragmentView<G3NotificationsViewModel>
    {
        //Constans para seleccionar el grosor del trazado
        const int Area4096000 = 4096000;
        const int Area1049088 = 1049088;
        const int Area1024000 = 1024000;
        const int Area983040 = 983040;
        const int Area819200 = 819200;
        const int Area786432 = 786432;
        const int Area614400 = 614400;
        const int Area585600 = 585600;
        const int Area518400 = 518400;
        const int Area480000 = 480000;
        const int Area409920 = 409920;
        const int Area384000 = 384000;
        const int Area320000 = 320000;
        const int Area153600 = 153600;

        System.Drawing.PointF[] _signaturePoints;

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();
            SubscribeEvent<NotificationSaveSignatureStreamMessage>(OnSaveSignatureStreamAsync);
            SubscribeEvent<NotificationCleanSignatureMessage>(OnCleanSignatureAsync);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var recyclerView = view.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(Resource.Id.Recycler);
            if (recyclerView != null)
            {
                // Each detail is shown as the row of its kind (the contract terms' row opens them).
                recyclerView.Adapter = new PelviDor.Mobile.Application.Droid.Controls.Adapters.NotificationsRecyclerViewAdapter(BindingContext as MvvmCross.Platforms.Android.Binding.BindingContext.IMvxAndroidBindingContext);
            }
            var padView = view.FindViewById<SignaturePadView>(Resource.Id.signatureView);
            if (padView != null)
            {
                // White background and black strokes; the prompt, line, caption and clear label
                // are hidden, leaving a bare drawing area.
                padView.BackgroundColor = Color.Rgb(255, 255, 255);
                padView.StrokeColor = Android.Graphics.Color.Black;
                padView.SignaturePrompt.Visibility = ViewStates.Gone;
                padView.SignatureLine.Visibility = ViewStates.Gone;

                padView.Caption.Text = "";
                padView.Caption.Visibility = ViewStates.Gone;

                padView.ClearLabel.Text = "";
                padView.ClearLabel.Visibility = ViewStates.Gone;

                padView.StrokeWidth = GetStrokeWidth();

                if (_signaturePoints != null)
                {
                    padView.LoadPoints(_signaturePoints);
                }
            }
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // The pad is found through the activity rather than this fragment's view, and its
            // width is computed again on every resume.
            Activity.FindViewById<SignaturePadView>(Resource.Id.signatureView).StrokeWidth = GetStrokeWidth();
        }

        public override void OnDestroyView()
        {
            ClearSignature();
            base.OnDestroyView();
        }

        Bitmap GetResizedBitmap(Bitmap bitmapToResize)
        {
            var originalWidth = bitmapToResize.Width;
            var originalHeight = bitmapToResize.Height;
            // Width and height are scaled separately, so a drawing of any shape comes out 640×480.
            // A 1080×540 drawing, for example, gets factors 0.593 and 0.889.
            var scaleWidth = 640f / originalWidth;
            var scaleHeight = 480f / originalHeight;
            // Names the step in progress, so the log entry shows which call failed; the exception
            // is then rethrown to the caller.
            var currentStep = "CreateMatrix";
            try
            {
                using (Matrix matrix = new Matrix())
                {
                    currentStep = "PostScale";
                    matrix.PostScale(scaleWidth, scaleHeight);
                    currentStep = "CreateBitmap";
                    var resizedBitmap = Bitmap.CreateBitmap(bitmapToResize, 0, 0, originalWidth, originalHeight, matrix, false);
                    return resizedBitmap;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex, $"NotificationsView.GetResizedBitmap: {currentStep}");
                throw;
            }
        }

        private float GetStrokeWidth()
        {
            // Picks the stroke width from the display's pixel count. 480×800 = 384000 is at most
            // 480000 and gives 2. 720×1280 = 921600 lies between 819200 and 1049088 and gives 4.
            // 1080×1920 = 2073600 passes every bound and gives 5.
            var area = Resources.DisplayMetrics.WidthPixels * Resources.DisplayMetrics.HeightPixels;

            if (area <= Area153600)
                return 1.00f;
            else if (area <= Area480000)
                return 2.00f;
            else if (area <= Area819200)
                return 3.00f;
            else if (area <= Area1049088)
                return 4.00f;
            else
            {
                return 5.00f;
            }
        }

        private async Task OnSaveSignatureStreamAsync(NotificationSaveSignatureStreamMessage msg)
        {
            var padView = Activity.FindViewById<SignaturePadView>(Resource.Id.signatureView);
            var signatureStream = new MemoryStream();

            // A blank pad yields a null stream, so the view model receives either PNG data or
            // null, never an empty stream.
            if (!padView.IsBlank)
            {
                // Both the captured and the scaled bitmaps are disposed once the PNG is written;
                // the quality 100 has no effect for PNG, which is lossless.
                using (var signature = padView.GetImage(false, true))
                {
                    using (var signatureResized = GetResizedBitmap(signature))
                    {
                        signatureResized.Compress(Bitmap.CompressFormat.Png, 100, signatureStream);
                    }
                }
            }
            else
            {
                signatureStream.Dispose();
                signatureStream = null;
            }

            await TypedViewModel.SetSignatureStreamAsync(signatureStream);
            _signaturePoints = null;
        }

        private Task OnCleanSignatureAsync(NotificationCleanSignatureMessage msg)
        {
            ClearSignature();
            _signaturePoints = null;
            return Task.FromResult(true);
        }

        private void ClearSignature()
        {
            // RunOnUiThread makes the clear run on the UI thread from whichever thread calls it,
            // at once when already on it; a missing pad is skipped.
            Activity.RunOnUiThread(() =>
            {
                var padView = Activity.FindViewById<SignaturePadView>(Resource.Id.signatureView);
                if (padView != null)
                {
                    padView.Clear();
                }
            });
        }
    }
}
