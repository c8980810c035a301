// Stand-in for the Java side of the easypermissions library (pub.devrel.easypermissions) written for
// this project: the project's 002 part binds it through JNI; these are the Java methods its binding
// calls. Permissions are granted or denied as the host example set them on ActivityThread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Runtime;

namespace Android.JavaLibraries
{
    internal static class EasyPermissionsJava
    {
        const string EasyPermissions = "pub/devrel/easypermissions/EasyPermissions";
        const string Request = "pub/devrel/easypermissions/PermissionRequest";
        const string Builder = "pub/devrel/easypermissions/PermissionRequest$Builder";

        internal static void Install()
        {
            JavaClasses.Register(EasyPermissions, "hasPermissions", null, (target, args) => Strings(args[1]).All(Granted));
            JavaClasses.Register(EasyPermissions, "somePermissionDenied", null, (target, args) => Strings(args[1]).Any(p => !Granted(p)));
            // Always false in this stub, whatever the arguments. The library returns true for a
            // permission the user has denied and chosen never to be asked about again, so code
            // that offers the settings screen never runs here.
            JavaClasses.Register(EasyPermissions, "permissionPermanentlyDenied", null, (target, args) => false);
            JavaClasses.Register(EasyPermissions, "somePermissionPermanentlyDenied", null, (target, args) => false);
            // The rationale string in args[1] is ignored. The library first shows a rationale
            // dialog when the system says one should be shown, while this stub always asks for the
            // permissions directly.
            JavaClasses.Register(EasyPermissions, "requestPermissions", "(Landroid/app/Activity;Ljava/lang/String;I[Ljava/lang/String;)V", (target, args) =>
            {
                RequestPermissions(args[0], Convert.ToInt32(args[2]), Strings(args[3]));
                return null;
            });
            JavaClasses.Register(EasyPermissions, "requestPermissions", "(Landroid/support/v4/app/Fragment;Ljava/lang/String;I[Ljava/lang/String;)V", (target, args) =>
            {
                RequestPermissions(args[0], Convert.ToInt32(args[2]), Strings(args[3]));
                return null;
            });
            JavaClasses.Register(EasyPermissions, "requestPermissions", "(Lpub/devrel/easypermissions/PermissionRequest;)V", (target, args) =>
            {
                var request = args[0];
                RequestPermissions(Field(request, "host", "Helper", "Host", "Activity"), Convert.ToInt32(Field(request, "requestCode", "RequestCode") ?? 0), Strings(Field(request, "perms", "Perms", "Permissions")));
                return null;
            });
            JavaClasses.Register(EasyPermissions, "onRequestPermissionsResult", null, (target, args) =>
            {
                // Unlike the library, this only calls the receivers' OnPermissionsGranted and
                // OnPermissionsDenied, which it finds by name and signature through reflection. It
                // never runs methods marked with AfterPermissionGranted.
                OnResult(Convert.ToInt32(args[0]), Strings(args[1]), ((IEnumerable)args[2] ?? new int[0]).Cast<object>().Select(Convert.ToInt32).ToArray(), ((IEnumerable)args[3] ?? new object[0]).Cast<object>());
                return null;
            });

            // PermissionRequest.Builder(Activity|Fragment host, int requestCode, String... perms) and its build().
            JavaClasses.Register(Builder, "<init>", null, (target, args) =>
            {
                var builder = (JavaInstance)target;
                builder.Fields["host"] = args.Length > 0 ? args[0] : null;
                builder.Fields["requestCode"] = args.Length > 1 ? args[1] : 0;
                builder.Fields["perms"] = args.Length > 2 ? args[2] : new string[0];
                return null;
            });
            foreach (var setter in new[] { "setRationale", "setPositiveButtonText", "setNegativeButtonText", "setTheme" })
            {
                var name = setter;
                JavaClasses.Register(Builder, name, null, (target, args) =>
                {
                    ((JavaInstance)target).Fields[name] = args.Length > 0 ? args[0] : null;
                    return target;
                });
            }
            JavaClasses.Register(Builder, "build", null, (target, args) =>
            {
                var request = new JavaInstance(Request);
                foreach (var field in ((JavaInstance)target).Fields)
                {
                    request.Fields[field.Key] = field.Value;
                }
                return request;
            });
            JavaClasses.Register(Request, "getRequestCode", null, (target, args) => ((JavaInstance)target).Fields["requestCode"]);
            JavaClasses.Register(Request, "getPerms", null, (target, args) => ((JavaInstance)target).Fields["perms"]);
        }

        static bool Granted(string permission) => ActivityThread.Current.CheckPermission(permission) == Permission.Granted;

        static string[] Strings(object value)
        {
            if (value is string[] strings)
            {
                return strings;
            }
            return value is IEnumerable items ? items.Cast<object>().Select(i => i?.ToString()).ToArray() : new string[0];
        }

        static object Field(object request, params string[] names)
        {
            var instance = request as JavaInstance ?? JNIEnv.JavaSideOf(request);
            if (instance != null)
            {
                foreach (var name in names)
                {
                    object value;
                    if (instance.Fields.TryGetValue(name, out value))
                    {
                        return value;
                    }
                }
                return null;
            }
            foreach (var name in names)
            {
                var property = request?.GetType().GetProperty(name);
                if (property != null)
                {
                    return property.GetValue(request);
                }
            }
            return null;
        }

        /// <summary>
        /// As the library does: with every permission already granted the host's callbacks hear it at
        /// once; otherwise the system asks for them and the host's OnRequestPermissionsResult gets the answer.
        /// </summary>
        static void RequestPermissions(object host, int requestCode, string[] perms)
        {
            if (perms.All(Granted))
            {
                OnResult(requestCode, perms, perms.Select(p => (int)Permission.Granted).ToArray(), new[] { host });
                return;
            }
            var activity = host as Activity ?? host?.GetType().GetProperty("Activity")?.GetValue(host) as Activity;
            var fragmentRequest = host?.GetType().GetMethod("RequestPermissions", new[] { typeof(string[]), typeof(int) });
            if (activity == null && fragmentRequest != null)
            {
                fragmentRequest.Invoke(host, new object[] { perms, requestCode });
                return;
            }
            activity?.RequestPermissions(perms, requestCode);
        }

        static void OnResult(int requestCode, string[] perms, int[] grants, IEnumerable<object> receivers)
        {
            var granted = new List<string>();
            var denied = new List<string>();
            for (var i = 0; i < perms.Length; i++)
            {
                (i < grants.Length && grants[i] == (int)Permission.Granted ? granted : denied).Add(perms[i]);
            }
            foreach (var receiver in receivers.Where(r => r != null))
            {
                if (granted.Count > 0)
                {
                    Call(receiver, "OnPermissionsGranted", requestCode, granted);
                }
                if (denied.Count > 0)
                {
                    Call(receiver, "OnPermissionsDenied", requestCode, denied);
                }
            }
        }

        static void Call(object receiver, string name, int requestCode, IList<string> perms)
        {
            var method = receiver.GetType().GetMethod(name, new[] { typeof(int), typeof(IList<string>) });
            method?.Invoke(receiver, new object[] { requestCode, perms });
        }
    }
}
