/*
 * A Roboto Medium text view that restyles text of the form "first&second". On each text change it
 * drops the '&' and gives each part its own text appearance. Text without exactly one '&' is left
 * as set.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;
using Java.Lang;
using ResourceALVIVO = PelviDor.Mobile.Application.Droid.Resource;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    public class TextViewConfirmRoutePlace : TextView
    {
        public TextViewConfirmRoutePlace(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var font = Typeface.CreateFromAsset(context.Assets, "fonts/Roboto-Medium.ttf");
            Typeface = font;
            TextChanged += TextViewConfirmRoutePlace_TextChanged;
        }

        private void TextViewConfirmRoutePlace_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any exception while building the styled text is swallowed, and the plain text stays.
            try
            {
                if (e.Text != null && !string.IsNullOrEmpty(e.Text.ToString()))
                {
                    var texts = e.Text.ToString().Split('&', StringSplitOptions.None).ToList();

                    // More than one '&' gives more than two parts, so the text is not restyled.
                    if (texts != null && texts.Count() == 2)
                    {
                        var textCompose = $"{texts[0]}{texts[1]}";

                        var ss = new SpannableString(textCompose);

                        // Example: "12:30&Main St" becomes "12:30Main St". The first span covers 0
                        // to 5 and the second covers 5 to 12.
                        var latestStartRange = texts[0].Length;

                        ss.SetSpan(new TextAppearanceSpan(Context, ResourceALVIVO.Style.ConfirmRoutePlace_TextDateCommit), 0, latestStartRange, SpanTypes.ExclusiveExclusive);
                        ss.SetSpan(new TextAppearanceSpan(Context, ResourceALVIVO.Style._normalSpanPrimaryDark), latestStartRange, textCompose.Length, SpanTypes.ExclusiveExclusive);

                        // Setting the text raises TextChanged again, but the new text has no '&',
                        // so it yields one part and the handler stops.
                        SetText(ss, BufferType.Spannable);

                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
    }
}
