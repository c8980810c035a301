/*
 * Failure callback for a Google Play services task. It hides the image view given through
 * SetImageView, if one was set, and then logs the exception through the app logger, so a failed
 * photo fetch leaves no empty image slot.
 */
using Android.Gms.Tasks;
using Android.Widget;
using PelviDor.Mobile.Libraries.Logging;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public class FetchPhotoFailureListener : Java.Lang.Object, IOnFailureListener
    {
        private ImageView _photoImageView;

        public void SetImageView(ImageView photoImageView)
        {
            _photoImageView = photoImageView;
        }

        public void OnFailure(Java.Lang.Exception e)
        {
            if (_photoImageView != null)
            {
                _photoImageView.Visibility = Android.Views.ViewStates.Gone;
            }

            LoggingManager.Instance.ErrorAsync(e);
        }
    }
}
