using System;

namespace PelviDor.Mobile.Plugins.Timer
{
    /// <summary>
    /// A periodic timer: calls back with the given state after a due time and then once every
    /// period, until it is changed or disposed.
    /// </summary>
    public interface ITimer : IDisposable
    {
        /// <summary>
        /// Starts (or restarts) the timer with this callback.
        /// </summary>
        void Start(Action<object> callback, object state, TimeSpan dueTime, TimeSpan period);

        /// <summary>
        /// Changes the due time and the period of a started timer.
        /// </summary>
        void Change(TimeSpan dueTime, TimeSpan period);
    }
}
