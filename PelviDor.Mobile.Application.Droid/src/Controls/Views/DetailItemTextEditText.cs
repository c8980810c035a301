using Android.Content;
using Android.Util;
using Android.Widget;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using MvvmCross;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// Text box of a text detail item. The error target binding registered in Setup shows the view model's validation message
    /// through SetCustomError; the item gives its error as a text key (ErrorMinLength, ErrorRegex).
    /// </summary>
    public class DetailItemTextEditText : EditText
    {
        public DetailItemTextEditText(Context context) : base(context)
        {
        }

        public DetailItemTextEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Shows the text of the message's key as the field's error; an empty message clears it.
        /// </summary>
        public void SetCustomError(string message)
        {
            Error = string.IsNullOrEmpty(message) ? null : Mvx.IoCProvider.Resolve<ITextLanguageBinder>().GetText(message);
        }
    }
}
