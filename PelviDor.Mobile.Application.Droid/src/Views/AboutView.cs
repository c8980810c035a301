/*
 * Shows the about screen in the host's fragment container and adds it to the back stack. When the
 * view is created it looks up the about image and the check-for-updates label, and sends the
 * label's clicks to the view model's update check command. Each time IconUrl changes, it loads the
 * icon from that URL into the image.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Core.ViewModels;
using PelviDor.Mobile.Application.Droid.Views.Base;
using PelviDor.Mobile.Libraries.Logging;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using PelviDor.Mobile.Application.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [MvxFragmentPresentation(typeof(HostViewModel), Resource.Id.FLHostFragmentsContainer, addToBackStack: true)]
    [Register("pelvidor.mobile.application.droid.views.AboutView")]
    public class AboutView : PelviDorHostedFragmentView<AboutViewModel>, View.IOnClickListener
    {
        private ImageView _imageView;
        private TextView _checkUpdateTextView;

        #region Fragment Lifecycle methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            _imageView = view.FindViewById<ImageView>(Resource.Id.IMGAboutImage);
            _checkUpdateTextView = view.FindViewById<TextView>(Resource.Id.TVCheckForUpdatesLabel);
            if (_checkUpdateTextView != null) _checkUpdateTextView.SetOnClickListener(this);
            return view;
        }

        #endregion

        #region View Events

        protected override async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(sender, e);
            // A download starts only when IconUrl changes to a non-empty value; any other property
            // change stops here after the base handling.
            if (e.PropertyName != "IconUrl" || string.IsNullOrEmpty(TypedViewModel.IconUrl)) return;
            // The download runs off the UI thread and the icon is set back on it; a failed
            // download is logged and leaves the icon unset.
            try
            {
                // The URL is read into a local before the task starts, so the task downloads the
                // value seen when this change was handled.
                var iconUrl = TypedViewModel.IconUrl;
                var bitmap = await Task.Run(() => GetImageBitmapFromUrl(iconUrl));
                if (_imageView != null) _imageView.SetImageBitmap(bitmap);
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Blocks its worker thread for the whole download. It returns null when no bytes arrive,
        /// and DecodeByteArray also gives null for bytes that are not an image.
        /// </summary>
        private Bitmap GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;
            using (var webClient = new WebClient())
            {
                var imageBytes = webClient.DownloadData(url);
                if (imageBytes != null && imageBytes.Length > 0)
                {
                    imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);

                }
            }

            return imageBitmap;
        }

        #endregion

        /// <summary>
        /// Only the check-for-updates label registers this listener, so every click runs the update
        /// check.
        /// </summary>
        public void OnClick(View v)
        {
            TypedViewModel.CheckUpdateCommand.Execute();
        }
    }
}
