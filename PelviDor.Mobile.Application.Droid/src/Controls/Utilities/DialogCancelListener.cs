/*
 * Cancel listener that signals an AutoResetEvent when its dialog is cancelled, waking a thread
 * waiting on that event; with a null event cancelling does nothing.
 */
using Android.Runtime;
using System;
using System.Threading;

namespace PelviDor.Mobile.Application.Droid.Controls.Utilities
{
    public class DialogCancelListener : Java.Lang.Object, Android.Content.IDialogInterfaceOnCancelListener
    {
        private readonly AutoResetEvent _resetEvent;

        public DialogCancelListener(AutoResetEvent resetEvent)
        {
            _resetEvent = resetEvent;
        }

        public void OnCancel(Android.Content.IDialogInterface dialog)
        {
            if (_resetEvent != null)
            {
                _resetEvent.Set(); // release anyone blocking on this
            }
        }
    }
}
