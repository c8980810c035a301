/*
 * Turns a signature type into a bool for showing the acceptance terms; a null value or one whose
 * ShowAcceptanceTerms is false always gives false.
 */
using System;
using System.Globalization;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Views.Signature;
using MvvmCross.Converters;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    public class SignatureType2AcceptanceTermsVisibilityValueConverter : MvxValueConverter<SignatureTypeBaseClass, bool>
    {
        protected override bool Convert(SignatureTypeBaseClass value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return false;
            if (!value.ShowAcceptanceTerms) return false;
            // With the string parameter "invert", only SignatureOnly gives true; otherwise every
            // type except SignatureOnly gives true.
            if (parameter is string && ((string) parameter) == "invert")
                return (SignatureCaptureTypeEnum) value.SignatureType == SignatureCaptureTypeEnum.SignatureOnly;
            return (SignatureCaptureTypeEnum) value.SignatureType != SignatureCaptureTypeEnum.SignatureOnly;
        }
    }
}
