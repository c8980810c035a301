/*
 * Converts an in-memory byte array into an Android Bitmap for MvvmCross bindings. A null array
 * returns null, and otherwise the whole array is decoded with the purgeable flag set, which recent
 * Android versions ignore.
 */
using Android.Graphics;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace WelmeLia.Mobile.Application.Droid.Converters
{
    public class InMemoryByteArrayImageValueConverter : MvxValueConverter<byte[], Bitmap>
    {
        protected override Bitmap Convert(byte[] value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;

            var options = new BitmapFactory.Options
            {
                InPurgeable = true
            };

            var image = BitmapFactory.DecodeByteArray(value, 0, value.Length, options);

            return image;
        }
    }
}
