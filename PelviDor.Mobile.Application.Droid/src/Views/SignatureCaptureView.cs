/*
 * Captures a handwritten signature on a pad. The signature is saved for the view model as a PNG
 * stream resized to 640 by 480, or as null when the pad is blank. Pad points are stored when
 * acceptance terms are shown and reloaded when the view is rebuilt; they are dropped after a save,
 * a clean or a back press. Orientation flips between portrait and reverse portrait on rotate
 * requests, follows the view model's rotated flag on resume, and returns to portrait on teardown
 * unless acceptance terms are showing. Stroke width grows in steps with the screen's pixel area.
 */
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Application.Droid.Views.Signature;
using PelviDor.Mobile.Application.ViewModels;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using SignaturePad;
using System;
using System.IO;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), 2131230939, popBackStackOnInitialShow: true)]
    public class SignatureCaptureView : PelviDorHostedFragmentView<SignatureCaptureViewModel>
    {
        /// <summary>
        /// Pixel-area thresholds; GetStrokeWidth compares the screen area against 153600, 480000,
        /// 819200 and 1049088.
        /// </summary>
        private const int Area4096000 = 4096000;
        private const int Area1049088 = 1049088;
        private const int Area1024000 = 1024000;
        private const int Area983040 = 983040;
        private const int Area819200 = 819200;
        private const int Area786432 = 786432;
        private const int Area614400 = 614400;
        private const int Area585600 = 585600;
        private const int Area518400 = 518400;
        private const int Area480000 = 480000;
        private const int Area409920 = 409920;
        private const int Area384000 = 384000;
        private const int Area320000 = 320000;
        private const int Area153600 = 153600;

        /// <summary>
        /// Pad points kept across view recreation. They are set when acceptance terms are shown and
        /// reset to null by a save, a clean or a back press.
        /// </summary>
        private System.Drawing.PointF[] _signaturePoints;

        protected override void SubscribeMessageEvents()
        {
            base.SubscribeMessageEvents();

            // Cancel is filtered by the signature context; the other notifications are subscribed
            // without a token.
            SubscribeEvent<NotificationCancelMessage>(OnCancelAsync, PresentationContainer.Signature.Context);
            SubscribeEvent<NotificationSaveSignatureStreamMessage>(OnSaveSignatureStreamAsync);
            SubscribeEvent<NotificationCleanSignatureMessage>(OnCleanSignatureAsync);
            SubscribeEvent<NotificationRotateSignatureMessage>(OnRotateSignatureAsync);
            SubscribeEvent<NotificationShowSatisfactionChoiceMessage>(OnShowSatisfactionChoiceAsync);
            SubscribeEvent<NotificationShowAcceptanceTermsMessage>(OnShowAcceptanceTermsAsync);
        }

        private Task OnShowAcceptanceTermsAsync(NotificationShowAcceptanceTermsMessage arg)
        {
            var signaturePad = View.FindViewById<SignaturePadView>(Resource.Id.signature_pad);
            if (signaturePad != null)
            {
                // Taking the points here lets OnCreateView redraw the same signature when the
                // fragment's view is rebuilt.
                _signaturePoints = signaturePad.Points;
            }

            return Task.FromResult(true);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var signaturePad = view.FindViewById<SignaturePadView>(Resource.Id.signature_pad);
            // The pad gets a white background and black strokes, and its prompt, line, caption and
            // clear label are hidden, leaving only the drawing area.
            signaturePad.BackgroundColor = Color.Rgb(255, 255, 255);
            signaturePad.StrokeColor = Color.Black;
            signaturePad.SignaturePrompt.Visibility = ViewStates.Gone;
            signaturePad.SignatureLine.Visibility = ViewStates.Gone;
            signaturePad.Caption.Text = string.Empty;
            signaturePad.Caption.Visibility = ViewStates.Gone;
            signaturePad.ClearLabel.Text = string.Empty;
            signaturePad.ClearLabel.Visibility = ViewStates.Gone;
            // Restores points saved by OnShowAcceptanceTermsAsync; on a first show there are none,
            // and the pad starts empty.
            if (_signaturePoints != null)
            {
                signaturePad.LoadPoints(_signaturePoints);
            }
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // The stroke width is reapplied on every resume from the current screen area; see
            // GetStrokeWidth.
            Activity.FindViewById<SignaturePadView>(Resource.Id.signature_pad).StrokeWidth = GetStrokeWidth();
            if (TypedViewModel.IsDisplayRotated)
            {
                Activity.RequestedOrientation = ScreenOrientation.ReversePortrait;
            }
        }

        public override void OnDestroyView()
        {
            // The pad is cleared before teardown. A signature survives only if its points were
            // already copied into _signaturePoints.
            ClearSignature();
            // Orientation is reset to portrait only when acceptance terms are not being shown.
            if (!TypedViewModel.ShowAcceptanceTerms)
            {
                Activity.RequestedOrientation = ScreenOrientation.Portrait;
            }
            base.OnDestroyView();
        }

        protected override bool OnBackPressed()
        {
            // Before the base back handling runs, the view model's rotated flag is set to true,
            // acceptance terms are marked as not shown, and saved points are dropped so a later
            // visit starts with an empty pad.
            TypedViewModel.SetDisplayRotatedValue(true);
            TypedViewModel.ShowAcceptanceTerms = false;
            _signaturePoints = null;
            return base.OnBackPressed();
        }

        private Bitmap GetResizedBitmap(Bitmap bitmapToResize)
        {
            int width = bitmapToResize.Width;
            int height = bitmapToResize.Height;
            // Width and height are scaled separately to exactly 640 by 480, so the aspect ratio is
            // not kept. A 1080 by 1920 image scales by about 0.593 and 0.25.
            float scaleWidth = 640f / width;
            float scaleHeight = 480f / height;

            // step holds the last stage reached, so the logged message names where a failure
            // happened.
            string step = "CreateMatrix";
            try
            {
                using (Matrix matrix = new Matrix())
                {
                    step = "PostScale";
                    matrix.PostScale(scaleWidth, scaleHeight);
                    step = "CreateBitmap";
                    var bitmap = Bitmap.CreateBitmap(bitmapToResize, 0, 0, width, height, matrix, false);

                    // The matrix is disposed on return, while the new bitmap goes to the caller,
                    // who disposes it.
                    return bitmap;
                }
            }
            catch (Exception ex)
            {
                // The logging task is not awaited, and the original exception is rethrown to the
                // caller.
                Task task = LoggingManager.Instance.ErrorAsync(ex, $"{nameof(SignatureCaptureView)}.{nameof(GetResizedBitmap)}: {step}");
                throw;
            }
        }

        private float GetStrokeWidth()
        {
            // For example, 720 by 1280 gives 921600, which is above 819200 but not above 1049088,
            // so the width is 4. 1080 by 1920 gives 2073600, so the width is 5.
            int screenArea = Resources.DisplayMetrics.WidthPixels * Resources.DisplayMetrics.HeightPixels;
            // Each threshold is an inclusive upper bound, checked from smallest to largest, so the
            // first match decides the width.
            if (screenArea <= Area153600)
            {
                return 1;
            }

            if (screenArea <= Area480000)
            {
                return 2;
            }

            if (screenArea <= Area819200)
            {
                return 3;
            }

            if (screenArea <= Area1049088)
            {
                return 4;
            }

            return 5;
        }

        private async Task OnSaveSignatureStreamAsync(NotificationSaveSignatureStreamMessage msg)
        {
            var signaturePad = Activity.FindViewById<SignaturePadView>(Resource.Id.signature_pad);
            var stream = new MemoryStream();
            // A blank pad sends null rather than an empty stream, so the view model can tell a
            // missing signature from an image.
            if (!signaturePad.IsBlank)
            {
                // The full pad bitmap and its resized copy are both disposed once the PNG bytes
                // are written.
                using(var image = signaturePad.GetImage(false, true))
                using(var imageResized = GetResizedBitmap(image))
                {
                    // PNG at quality 100; the stream stays open and is handed to the view model.
                    imageResized.Compress(Bitmap.CompressFormat.Png, 100, stream);
                }
            }
            else
            {
                stream.Dispose();
                stream = null;
            }

            await TypedViewModel.SetSignatureStreamAsync(stream);
            // Saved points are dropped only after the view model has received the stream.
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
            var signaturePad = Activity.FindViewById<SignaturePadView>(Resource.Id.signature_pad);
            if (signaturePad != null)
            {
                // The null check lets this run when the pad is no longer among the Activity's
                // views, such as during teardown.
                signaturePad.Clear();
            }
        }

        private Task OnRotateSignatureAsync(NotificationRotateSignatureMessage msg)
        {
            // Any orientation other than Portrait, including an unspecified one, switches to
            // Portrait, so the first rotate from an unspecified state lands on Portrait.
            if (Activity.RequestedOrientation == ScreenOrientation.Portrait)
            {
                Activity.RequestedOrientation = ScreenOrientation.ReversePortrait;
            }
            else
            {
                Activity.RequestedOrientation = ScreenOrientation.Portrait;
            }

            return Task.FromResult(true);
        }

        private Task OnShowSatisfactionChoiceAsync(NotificationShowSatisfactionChoiceMessage message)
        {
            // The sender is cast with as, and the dialog is shown through the Activity's fragment
            // manager under a fixed tag.
            var fragment = new SatisfactionLevelFragment((message.Sender as SignatureCaptureViewModel), Activity);
            fragment.Show(Activity.FragmentManager, "SatisfactionLevelFragment");
            return Task.FromResult(true);
        }
    }
}
