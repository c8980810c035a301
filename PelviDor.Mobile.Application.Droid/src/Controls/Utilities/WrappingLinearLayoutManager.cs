using Android.Content;
using Android.Support.V7.Widget;

namespace PelviDor.Mobile.Application.Droid.Controls.Utilities
{
    /// <summary>
    /// Vertical linear layout manager that measures its rows, so a list with wrap_content takes
    /// the height of its content instead of a fixed one.
    /// </summary>
    public class WrappingLinearLayoutManager : LinearLayoutManager
    {
        public WrappingLinearLayoutManager(Context context) : base(context, Vertical, false)
        {
            AutoMeasureEnabled = true;
        }
    }
}
