/*
 * A text view drawn with underlined text, giving it a link-like look.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    public class TextViewStyleLink : TextView
    {
        public TextViewStyleLink(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Assignment replaces the existing paint flags rather than adding the underline to
            // them.
            PaintFlags = PaintFlags.UnderlineText;
        }
    }
}
