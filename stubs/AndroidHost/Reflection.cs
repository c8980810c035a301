// Host example written for this project: what the host reads from the app by reflection, the way a
// bound view would see it (view models of MvvmCross views, view ids from the app's Resource class).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;

namespace AndroidHost
{
    internal static class Reflection
    {
        private static Dictionary<int, string> _idNames;

        /// <summary>
        /// The types of the app and its libraries (every assembly beside the host is loaded first).
        /// </summary>
        public static IEnumerable<Type> AppTypes()
        {
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                }
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    yield return type;
                }
            }
        }

        /// <summary>
        /// The view model of an MvvmCross activity or fragment (its ViewModel property), or null (also for a null view model).
        /// </summary>
        public static object ViewModelOf(object view)
        {
            try
            {
                var viewModel = (view as MvvmCross.Views.IMvxView)?.ViewModel;
                return viewModel is MvvmCross.ViewModels.MvxNullViewModel ? null : viewModel;
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }

        public static IEnumerable<PropertyInfo> Properties(object viewModel)
        {
            return viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetIndexParameters().Length == 0)
                .OrderBy(p => p.Name);
        }

        public static bool IsCommand(PropertyInfo property) => typeof(ICommand).IsAssignableFrom(property.PropertyType);

        public static object Read(PropertyInfo property, object target)
        {
            try
            {
                return property.GetValue(target);
            }
            catch (TargetInvocationException e)
            {
                return "<" + e.InnerException?.GetType().Name + ">";
            }
        }

        /// <summary>
        /// One line for a value: lists give their count and first items.
        /// </summary>
        public static string Describe(object value, int depth = 0)
        {
            switch (value)
            {
                case null:
                    return "null";
                case string text:
                    return "\"" + text + "\"";
                case IEnumerable list when depth == 0:
                    var items = list.Cast<object>().ToList();
                    var shown = items.Take(5).Select((item, i) => $"[{i}] {Describe(item, 1)}");
                    return $"{items.Count} item(s)" + (items.Count > 0 ? ": " + string.Join("; ", shown) + (items.Count > 5 ? "; ..." : "") : "");
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            var type = value.GetType();
            if (depth > 0 && type.ToString() == value.ToString())
            {
                // An item without its own text: its simple properties stand for it.
                var fields = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.GetIndexParameters().Length == 0 && (p.PropertyType == typeof(string) || p.PropertyType.IsPrimitive || p.PropertyType.IsEnum))
                    .Select(p => $"{p.Name}={Read(p, value)}")
                    .Where(f => !f.EndsWith("=") && !f.EndsWith("=0") && !f.EndsWith("=False"))
                    .Take(6);
                return type.Name + " {" + string.Join(", ", fields) + "}";
            }
            return value.ToString();
        }

        /// <summary>
        /// Turns typed text into a value of the property's type, as an edit text or a switch bound
        /// to it would.
        /// </summary>
        public static object Convert(string text, Type type)
        {
            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(string) || target == typeof(object))
            {
                return text;
            }
            if (text == "null" && (!type.IsValueType || Nullable.GetUnderlyingType(type) != null))
            {
                return null;
            }
            if (target.IsEnum)
            {
                return Enum.Parse(target, text, true);
            }
            if (target == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }
            if (target == typeof(TimeSpan))
            {
                return TimeSpan.Parse(text, CultureInfo.InvariantCulture);
            }
            return System.Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// "@Name[i]" is the i-th item of the view model's list Name, "@Name" its value; other text
        /// is passed as it is.
        /// </summary>
        public static object Argument(object viewModel, string text)
        {
            return text == null || !text.StartsWith("@") ? text : Path(viewModel, text.Substring(1));
        }

        /// <summary>
        /// The value at a path of properties from the view model, as a binding's source path:
        /// "Name", "Name[i]" (the i-th item of a list), "Name[i].Other".
        /// </summary>
        public static object Path(object viewModel, string path)
        {
            var value = viewModel;
            foreach (var step in path.Split('.'))
            {
                var name = step;
                int? index = null;
                var open = name.IndexOf('[');
                if (open > 0 && name.EndsWith("]"))
                {
                    index = int.Parse(name.Substring(open + 1, name.Length - open - 2), CultureInfo.InvariantCulture);
                    name = name.Substring(0, open);
                }
                var property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                               ?? throw new ArgumentException($"{value.GetType().Name} has no property {name}.");
                value = property.GetValue(value);
                value = index.HasValue ? ((IEnumerable)value).Cast<object>().ElementAt(index.Value) : value;
            }
            return value;
        }

        /// <summary>
        /// The object holding the last property of a path, and that property's name.
        /// </summary>
        public static (object Owner, string Name) Owner(object viewModel, string path)
        {
            var dot = path.LastIndexOf('.');
            return dot < 0 ? (viewModel, path) : (Path(viewModel, path.Substring(0, dot)), path.Substring(dot + 1));
        }

        /// <summary>
        /// The name of a view id from the app's Resource.Id classes ("#123" without one).
        /// </summary>
        public static string IdName(int id)
        {
            if (_idNames == null)
            {
                _idNames = new Dictionary<int, string>();
                foreach (var type in AppTypes().Where(t => t.Name == "Id" && t.DeclaringType?.Name == "Resource"))
                {
                    foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                    {
                        var value = (int)field.GetValue(null);
                        if (!_idNames.ContainsKey(value))
                        {
                            _idNames[value] = field.Name;
                        }
                    }
                }
            }
            return _idNames.TryGetValue(id, out var name) ? name : "#" + id;
        }
    }
}
