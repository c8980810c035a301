/*
 * Success callback for a Places photo fetch. It casts the task result to FetchPhotoResponse, puts
 * its bitmap into the image view and makes the view visible. SetImageView must be called before
 * the task completes, because the view is used without a null check.
 */
using Android.Gms.Tasks;
using Android.Widget;
using Google.Places;
using Java.Lang;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses
{
    public class FetchPhotoSuccessListener : Java.Lang.Object, IOnSuccessListener
    {
        private ImageView _photoImageView;

        public void SetImageView(ImageView photoImageView)
        {
            _photoImageView = photoImageView;
        }

        public void OnSuccess(Java.Lang.Object result)
        {
            var imageBitmap = ((FetchPhotoResponse)result).Bitmap;
            _photoImageView.SetImageBitmap(imageBitmap);
            _photoImageView.Visibility = Android.Views.ViewStates.Visible;
        }
    }
}
