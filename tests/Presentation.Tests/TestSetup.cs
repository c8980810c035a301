using System.Collections.Generic;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using MvvmCross;
using MvvmCross.IoC;
using MvvmCross.Localization;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Presentation.Tests
{
    /// <summary>
    /// A fresh notification service and the texts the presentations use, registered over the
    /// app environment's container when a test class has set one up (it is set up once a run).
    /// </summary>
    internal static class TestSetup
    {
        public static NotificationService Reset(IDictionary<string, string> texts = null)
        {
            MvxIoCProvider.Initialize();
            var notifications = new NotificationService();
            Mvx.IoCProvider.RegisterSingleton<INotificationService>(notifications);
            var binder = new DictionaryBinder(texts ?? new Dictionary<string, string>());
            Mvx.IoCProvider.RegisterSingleton<ITextLanguageBinder>(binder);
            Mvx.IoCProvider.RegisterSingleton<IMvxLanguageBinder>(binder);
            return notifications;
        }

        /// <summary>
        /// Texts of a test, by key.
        /// </summary>
        private sealed class DictionaryBinder : ITextLanguageBinder
        {
            private readonly IDictionary<string, string> _texts;

            public DictionaryBinder(IDictionary<string, string> texts)
            {
                _texts = texts;
            }

            public string GetText(string entryKey) => _texts.TryGetValue(entryKey, out var text) ? text : string.Empty;

            public string GetText(string entryKey, params object[] args) => string.Format(GetText(entryKey), args);
        }
    }
}
