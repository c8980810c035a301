/*
 * Decodes an encoded image held in a byte array into an Android Bitmap for binding; a null array
 * yields no bitmap.
 */
using Android.Graphics;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace JalvaNex.Plugins.Converters.Droid.Image
{
    public class InMemoryImageValueConverter : MvxValueConverter<byte[], Bitmap>
    {
        #region Overrides of MvxValueConverter<byte[],Bitmap>

        protected override Bitmap Convert(byte[] value, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (value == null)
                return null;

            // InPurgeable lets the system reclaim the decoded pixel memory when it runs short.
            var options = new BitmapFactory.Options
            {
                InPurgeable = true
            };

            // DecodeByteArray returns null when the bytes cannot be decoded, so the binding also
            // receives null then.
            var bm = BitmapFactory.DecodeByteArray(value, 0, value.Length, options);

            return bm;
        }

        #endregion
    }
}
