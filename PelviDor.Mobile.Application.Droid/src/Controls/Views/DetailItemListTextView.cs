using Android.Content;
using Android.Util;
using Android.Widget;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// The text of a list detail item: shows the chosen option, or its hint as the text until one
    /// is chosen (DetailItemListHintBinding greys the text while it equals the hint).
    /// </summary>
    public class DetailItemListTextView : TextView
    {
        public DetailItemListTextView(Context context) : base(context)
        {
        }

        public DetailItemListTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
