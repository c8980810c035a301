// Stand-in for MvvmCross's Android platform written for this project: the view dispatcher, which
// runs main thread work on Android's UI thread (the main looper's), as MvvmCross's Android half does.
using System;
using Android.OS;
using MvvmCross.Presenters;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>
    /// Runs an action at once when asked on the UI thread; from another thread it posts the action
    /// to the main looper, whose thread runs it in its turn.
    /// </summary>
    public class MvxAndroidViewDispatcher : MvxViewDispatcher
    {
        public MvxAndroidViewDispatcher(IMvxViewPresenter presenter) : base(presenter)
        {
        }

        public override bool IsOnMainThread => Looper.MyLooper() == Looper.MainLooper;

        public override bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            if (IsOnMainThread)
            {
                ExceptionMaskedAction(action, maskExceptions);
            }
            else
            {
                new Handler(Looper.MainLooper).Post(() => ExceptionMaskedAction(action, maskExceptions));
            }

            return true;
        }
    }
}
