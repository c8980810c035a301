/*
 * A text view that loads the Roboto Medium font from the app assets when it is built and uses it
 * as its typeface.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    public class TextViewFontMedium : TextView
    {
        public TextViewFontMedium(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // The font file is read from assets anew for each instance.
            var font = Typeface.CreateFromAsset(context.Assets, "fonts/Roboto-Medium.ttf");
            Typeface = font;
        }
    }
}
