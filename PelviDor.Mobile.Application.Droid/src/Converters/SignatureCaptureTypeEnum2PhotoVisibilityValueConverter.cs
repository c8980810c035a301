/*
 * Gives the Android visibility of the photo area on a signature capture screen for MvvmCross
 * bindings. Only the two capture types that include a photo make it Visible.
 */
using System;
using System.Globalization;
using Android.Views;
using PelviDor.Mobile.Business.Entities.Operation;
using MvvmCross.Converters;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class SignatureCaptureTypeEnum2PhotoVisibilityValueConverter : MvxValueConverter<SignatureCaptureTypeEnum, ViewStates>
    {
        protected override ViewStates Convert(SignatureCaptureTypeEnum value, Type targetType, object parameter,
            CultureInfo culture)
        {
            switch (value)
            {
                case SignatureCaptureTypeEnum.SignatureOnly:
                    break;
                case SignatureCaptureTypeEnum.SignatureAndPhoto:
                case SignatureCaptureTypeEnum.PhotoOnly:
                    return ViewStates.Visible;
                case SignatureCaptureTypeEnum.FreeSignature:
                    break;
                case SignatureCaptureTypeEnum.SignatureConfirmation:
                    break;
            }

            // Reached by the three break cases and by any value the switch does not name, so those
            // hide the area and free its layout space.
            return ViewStates.Gone;
        }
    }
}
