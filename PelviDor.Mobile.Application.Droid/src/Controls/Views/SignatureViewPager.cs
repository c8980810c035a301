using Android.Content;
using Android.Runtime;
using Android.Util;
using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
    /// <summary>
    /// Pager of the signature pages, one fragment a signature type of its adapter's items.
    /// </summary>
    public class SignatureViewPager : FragmentViewPager
    {
        public SignatureViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected SignatureViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Name of the property of each page's item that holds the page's title.
        /// </summary>
        public string TitlePropertyName { get; set; }
    }
}
