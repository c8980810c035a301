using System;
using System.Globalization;
using System.IO;
using Android.Graphics;
using MvvmCross.Converters;

namespace PelviDor.Mobile.Application.Droid.Converters
{
    /// <summary>
    /// Decodes an image stream (read from its start) into the bitmap an image view shows; no
    /// stream gives no bitmap.
    /// </summary>
    public class Stream2BitmapValueConverter : MvxValueConverter<Stream, Bitmap>
    {
        protected override Bitmap Convert(Stream value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            value.Seek(0, SeekOrigin.Begin);
            return BitmapFactory.DecodeStream(value);
        }
    }
}
