// Stand-in for MvvmCross's Android platform written for this project: the current top activity,
// the Android globals (application context, executable assembly) and the task base that starts
// activities for results.
using System;
using System.Reflection;
using Android.App;
using Android.Content;

namespace MvvmCross.Platforms.Android
{
    /// <summary>The activity on top of the app (the one the user sees).</summary>
    public interface IMvxAndroidCurrentTopActivity
    {
        Activity Activity { get; }
    }

    /// <summary>The application context and the app's executable assembly.</summary>
    public interface IMvxAndroidGlobals
    {
        string ExecutableNamespace { get; }

        Assembly ExecutableAssembly { get; }

        Context ApplicationContext { get; }
    }

    /// <summary>The top activity as the system keeps it (the stand-in's activity stack).</summary>
    public class MvxAndroidCurrentTopActivity : IMvxAndroidCurrentTopActivity
    {
        public Activity Activity => ActivityThread.Current.TopActivity;
    }

    public class MvxAndroidGlobals : IMvxAndroidGlobals
    {
        readonly Context _applicationContext;

        public MvxAndroidGlobals(Context applicationContext, Assembly executableAssembly)
        {
            _applicationContext = applicationContext;
            ExecutableAssembly = executableAssembly;
        }

        public string ExecutableNamespace => ExecutableAssembly?.GetName().Name;

        public Assembly ExecutableAssembly { get; }

        public Context ApplicationContext => _applicationContext ?? Application.Context;
    }
}

namespace MvvmCross.Platforms.Android.Views.Base
{
    public class MvxIntentResultEventArgs : EventArgs
    {
        public MvxIntentResultEventArgs(int requestCode, Result resultCode, Intent data)
        {
            RequestCode = requestCode;
            ResultCode = resultCode;
            Data = data;
        }

        public int RequestCode { get; }

        public Result ResultCode { get; }

        public Intent Data { get; }
    }
}

namespace MvvmCross.Platforms.Android
{
    /// <summary>
    /// A task that starts an activity for a result from the top activity; the result comes back to
    /// ProcessMvxIntentResult.
    /// </summary>
    public class MvxAndroidTask
    {
        protected void StartActivity(Intent intent)
        {
            var activity = new MvxAndroidCurrentTopActivity().Activity;
            if (activity == null)
            {
                Application.Context.StartActivity(intent.AddFlags(ActivityFlags.NewTask));
                return;
            }
            activity.StartActivity(intent);
        }

        protected void StartActivityForResult(int requestCode, Intent intent)
        {
            var activity = new MvxAndroidCurrentTopActivity().Activity;
            if (activity == null)
            {
                return;
            }
            ActivityResultRelay.Register(activity, requestCode, (code, result, data) => ProcessMvxIntentResult(new Views.Base.MvxIntentResultEventArgs(code, result, data)));
            activity.StartActivityForResult(intent, requestCode);
        }

        protected virtual bool ProcessMvxIntentResult(Views.Base.MvxIntentResultEventArgs result) => false;
    }

    /// <summary>Results of activities started by tasks, handed back when the starting activity gets them.</summary>
    internal static class ActivityResultRelay
    {
        static readonly System.Collections.Generic.Dictionary<int, Action<int, Result, Intent>> _pending = new System.Collections.Generic.Dictionary<int, Action<int, Result, Intent>>();

        public static void Register(Activity activity, int requestCode, Action<int, Result, Intent> callback)
        {
            lock (_pending)
            {
                _pending[requestCode] = callback;
            }
        }

        /// <summary>Called by the platform's activity bases from OnActivityResult; true when a task took it.</summary>
        public static bool Deliver(int requestCode, Result resultCode, Intent data)
        {
            Action<int, Result, Intent> callback;
            lock (_pending)
            {
                if (!_pending.TryGetValue(requestCode, out callback))
                {
                    return false;
                }
                _pending.Remove(requestCode);
            }
            callback(requestCode, resultCode, data);
            return true;
        }
    }
}
