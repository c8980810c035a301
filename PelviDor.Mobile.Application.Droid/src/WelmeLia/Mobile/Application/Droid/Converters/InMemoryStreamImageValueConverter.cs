/*
 * Decodes a stream into an Android Bitmap for MvvmCross bindings. A null stream returns null, and
 * any exception while decoding is logged and also returns null.
 */
using Android.Graphics;

using PelviDor.Mobile.Libraries.Logging;

using MvvmCross.Converters;

using System;
using System.Globalization;
using System.IO;

namespace WelmeLia.Mobile.Application.Droid.Converters
{
    public class InMemoryStreamImageValueConverter : MvxValueConverter<Stream, Bitmap>
    {
        protected override Bitmap Convert(Stream value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null)
                {
                    return null;
                }

                var options = new BitmapFactory.Options
                {
                    InPurgeable = true
                };

                // The stream must be seekable, otherwise setting Position throws and null is
                // returned. It is rewound before decoding so an already-read stream decodes from
                // the start, and rewound again afterwards so a later pass can read it.
                value.Position = 0;
                var image = BitmapFactory.DecodeStream(value, null, options);
                value.Position = 0;

                return image;
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.ErrorAsync(ex);
                return null;
            }
        }
    }
}
