// JalvaNex.Libraries.Droid, written for this project from its callers: a floating action button
// whose click runs a bound command.
using System;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace JalvaNex.Libraries.Droid.Support.V7.Views
{
    public class BindableFloatingActionButton : Android.Support.Design.Widget.FloatingActionButton
    {
        public BindableFloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Click += OnButtonClick;
        }

        protected BindableFloatingActionButton(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ICommand Command { get; set; }

        private void OnButtonClick(object sender, EventArgs e)
        {
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }
    }
}
