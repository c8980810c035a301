// Stand-in for Firebase written for this project: FirebaseApp keeps the apps initialized,
// FirebaseInstanceId gives a token, and FirebaseMessaging delivers the push messages the host
// example sends to the app's FirebaseMessagingService (started like the system starts it).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Firebase
{
    public sealed class FirebaseOptions : Java.Lang.Object
    {
        public string ApplicationId { get; private set; }

        public string ApiKey { get; private set; }

        public string DatabaseUrl { get; private set; }

        public string StorageBucket { get; private set; }

        public string GcmSenderId { get; private set; }

        public string ProjectId { get; private set; }

        public sealed class Builder : Java.Lang.Object
        {
            readonly FirebaseOptions _options = new FirebaseOptions();

            public Builder SetApplicationId(string applicationId)
            {
                _options.ApplicationId = applicationId;
                return this;
            }

            public Builder SetApiKey(string apiKey)
            {
                _options.ApiKey = apiKey;
                return this;
            }

            public Builder SetDatabaseUrl(string databaseUrl)
            {
                _options.DatabaseUrl = databaseUrl;
                return this;
            }

            public Builder SetStorageBucket(string storageBucket)
            {
                _options.StorageBucket = storageBucket;
                return this;
            }

            public Builder SetGcmSenderId(string gcmSenderId)
            {
                _options.GcmSenderId = gcmSenderId;
                return this;
            }

            public Builder SetProjectId(string projectId)
            {
                _options.ProjectId = projectId;
                return this;
            }

            public FirebaseOptions Build()
            {
                if (string.IsNullOrEmpty(_options.ApplicationId))
                {
                    throw new Java.Lang.IllegalStateException("ApplicationId must be set.");
                }
                // Build hands back the same options object every time, so a setter called after
                // Build changes options already handed out. Firebase's builder makes a new options
                // object on each build.
                return _options;
            }
        }
    }

    public sealed class FirebaseApp : Java.Lang.Object
    {
        public const string DefaultAppName = "[DEFAULT]";

        static readonly List<FirebaseApp> _apps = new List<FirebaseApp>();

        FirebaseApp(string name, FirebaseOptions options)
        {
            Name = name;
            Options = options;
        }

        public string Name { get; }

        public FirebaseOptions Options { get; }

        public static FirebaseApp Instance => _apps.FirstOrDefault(a => a.Name == DefaultAppName) ?? throw new Java.Lang.IllegalStateException("Default FirebaseApp is not initialized in this process.");

        public static IList<FirebaseApp> GetApps(Context context)
        {
            lock (_apps)
            {
                return _apps.ToList();
            }
        }

        public static FirebaseApp InitializeApp(Context context, FirebaseOptions options) => InitializeApp(context, options, DefaultAppName);

        public static FirebaseApp InitializeApp(Context context, FirebaseOptions options, string name)
        {
            lock (_apps)
            {
                if (_apps.Any(a => a.Name == name))
                {
                    throw new Java.Lang.IllegalStateException("FirebaseApp name " + name + " already exists!");
                }
                var app = new FirebaseApp(name, options);
                _apps.Add(app);
                return app;
            }
        }

        /// <summary>
        /// This overload always returns null and registers no app, so Instance still throws
        /// afterwards. Firebase builds the default app from the options in the app's resources and
        /// returns null only when those resources are missing.
        /// </summary>
        public static FirebaseApp InitializeApp(Context context) => null;
    }
}

namespace Firebase.Iid
{
    /// <summary>The app instance's push token: stable for the app's data folder.</summary>
    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        static readonly FirebaseInstanceId _instance = new FirebaseInstanceId();
        string _token;

        public static FirebaseInstanceId Instance => _instance;

        /// <summary>
        /// The app argument is ignored and the one shared instance is returned. Firebase keeps a
        /// separate instance for each app.
        /// </summary>
        public static FirebaseInstanceId GetInstance(Firebase.FirebaseApp app) => _instance;

        public string Id => Token?.Substring(0, 11);

        /// <summary>Null until a FirebaseApp is initialized, as on a phone before registration.</summary>
        public string Token
        {
            get
            {
                if (Firebase.FirebaseApp.GetApps(null).Count == 0)
                {
                    return null;
                }
                if (_token == null)
                {
                    var path = System.IO.Path.Combine(ActivityThread.Current.DataDirectory, "firebase_token");
                    if (!System.IO.File.Exists(path))
                    {
                        System.IO.File.WriteAllText(path, Guid.NewGuid().ToString("N") + ":APA91b" + Guid.NewGuid().ToString("N"));
                    }
                    _token = System.IO.File.ReadAllText(path).Trim();
                }
                return _token;
            }
        }

        /// <summary>
        /// Only the cached value is dropped. The token file stays, so the next read of Token gives
        /// the same token. Firebase deletes the instance ID with its tokens, and a later request
        /// gets a new one.
        /// </summary>
        public void DeleteInstanceId() => _token = null;
    }
}

namespace Firebase.Messaging
{
    public sealed class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data, string from = null, Notification notification = null)
        {
            Data = new Dictionary<string, string>(data ?? new Dictionary<string, string>());
            From = from;
            MessageId = Guid.NewGuid().ToString("N");
            SentTime = Java.Lang.JavaSystem.CurrentTimeMillis();
            NotificationValue = notification;
        }

        public IDictionary<string, string> Data { get; }

        public string From { get; }

        public string MessageId { get; }

        public long SentTime { get; }

        Notification NotificationValue { get; }

        public Notification GetNotification() => NotificationValue;

        public sealed class Notification : Java.Lang.Object
        {
            public Notification(string title, string body)
            {
                Title = title;
                Body = body;
            }

            public string Title { get; }

            public string Body { get; }
        }
    }

    /// <summary>The app's push service base: the host example's messages reach OnMessageReceived.</summary>
    public class FirebaseMessagingService : Service
    {
        public FirebaseMessagingService()
        {
        }

        protected FirebaseMessagingService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }

        /// <summary>
        /// Nothing here calls this, not even when Token first writes a token file. Firebase calls
        /// it each time a new token is generated.
        /// </summary>
        public virtual void OnNewToken(string p0)
        {
        }

        public virtual void OnDeletedMessages()
        {
        }

        public override Android.OS.IBinder OnBind(Intent intent) => null;
    }

    public sealed class FirebaseMessaging : Java.Lang.Object
    {
        public const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        /// <summary>Delivers a push message to the app's messaging services (the classes derived from FirebaseMessagingService).</summary>
        public static int Deliver(RemoteMessage message)
        {
            var count = 0;
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(SafeTypes).Where(t => typeof(FirebaseMessagingService).IsAssignableFrom(t) && t != typeof(FirebaseMessagingService) && !t.IsAbstract))
            {
                var service = (FirebaseMessagingService)Activator.CreateInstance(type, true);
                service.OnCreate();
                // Firebase calls OnMessageReceived on a worker thread of its own, while the app's
                // main thread goes on running what is posted to it.
                var received = System.Threading.Tasks.Task.Run(() => service.OnMessageReceived(message));
                while (!received.IsCompleted)
                {
                    Android.OS.Looper.MainLooper?.RunPending();
                    System.Threading.Thread.Sleep(10);
                }
                received.GetAwaiter().GetResult();
                service.OnDestroy();
                count++;
            }
            return count;
        }

        static IEnumerable<Type> SafeTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}
