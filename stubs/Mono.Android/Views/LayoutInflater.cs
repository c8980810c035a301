// Stand-in for Mono.Android written for this project: android.view.LayoutInflater. It reads the
// app's layout files (Resources/layout/<name>.xml beside the app's assembly, where the app's build
// copies them) and builds their views, as Android's inflater does from the APK.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    /// <summary>
    /// Builds the views of a layout resource: the layout's name comes from the app's Resource
    /// classes, its file from Resources/layout beside the app's assembly. Each element becomes a view
    /// (plain names are android.widget/webkit/app/view classes, dotted names a class's full name),
    /// &lt;include&gt; inflates another layout in place and &lt;merge&gt; adds its children to the root.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNamespace = AttributeSet.AndroidNamespace;

        /// <summary>Where a plain tag name is looked for, in order (as PhoneLayoutInflater does).</summary>
        static readonly string[] ClassPrefixes = { "Android.Widget.", "Android.Webkit.", "Android.App.", "Android.Views." };

        static readonly Dictionary<string, Type> ClassesByName = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        readonly Context _context;

        protected LayoutInflater(Context context)
        {
            _context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);

        public Context Context => _context;

        public IFactory2 Factory2 { get; set; }

        /// <summary>
        /// Told of each view this inflater makes from a layout element, with the element's attributes
        /// (what a binding inflater reads its binding attributes from; not an Android member).
        /// </summary>
        public Action<View, IAttributeSet> ViewCreated { get; set; }

        Android.Content.Res.Resources Resources => _context?.Resources ?? Android.App.ActivityThread.Current.Resources;

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflate(Load(resource), resource, root, attachToRoot);

        public View Inflate(System.Xml.XmlReader parser, ViewGroup root) => Inflate(XElement.Load(parser), 0, root, root != null);

        /// <summary>A copy for another context that keeps this inflater's factory, as Android's does.</summary>
        public LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(newContext) { Factory2 = Factory2 };

        /// <summary>Makes a view of the given type for a context, with the constructor a layout uses.</summary>
        static View CreateView(Context context, Type type, IAttributeSet attrs)
        {
            if (type == null || type.IsAbstract || !typeof(View).IsAssignableFrom(type))
            {
                type = typeof(View);
            }
            if (type == typeof(ViewGroup))
            {
                type = typeof(Android.Widget.FrameLayout);
            }
            try
            {
                var withAttrs = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                if (withAttrs != null)
                {
                    return (View)withAttrs.Invoke(new object[] { context, attrs });
                }
                var plain = type.GetConstructor(new[] { typeof(Context) });
                if (plain != null)
                {
                    return (View)plain.Invoke(new object[] { context });
                }
            }
            catch (TargetInvocationException e)
            {
                throw new InflateException("Binary XML: Error inflating class " + type.FullName, e.InnerException);
            }
            return new View(context, attrs);
        }

        /// <summary>The root element of the layout file of a layout resource id.</summary>
        XElement Load(int resource)
        {
            var name = Resources.GetResourceEntryName(resource);
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources", "layout");
            var file = Directory.Exists(folder)
                ? Directory.EnumerateFiles(folder, "*.xml").FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
                : null;
            if (file == null)
            {
                throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + resource.ToString("x") + ": no layout file Resources/layout/" + name + ".xml in " + AppContext.BaseDirectory);
            }
            return XDocument.Load(file).Root;
        }

        View Inflate(XElement layout, int resource, ViewGroup root, bool attachToRoot)
        {
            if (layout.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                {
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                }
                InflateChildren(layout, root, false);
                return root;
            }
            var attrs = Attributes(layout);
            var view = CreateViewFromTag(root, layout, attrs);
            if (view is ViewGroup group)
            {
                group.LayoutResourceId = resource;
            }
            ViewGroup.LayoutParams @params = null;
            if (root != null)
            {
                @params = root.GenerateLayoutParams(attrs);
                if (!attachToRoot)
                {
                    view.LayoutParameters = @params;
                }
            }
            InflateChildren(layout, view, true);
            if (root != null && attachToRoot)
            {
                root.AddView(view, @params);
                return root;
            }
            return view;
        }

        /// <summary>Adds the views of an element's children to the parent in order, then finishes the parent.</summary>
        void InflateChildren(XElement element, View parent, bool finishInflate)
        {
            foreach (var child in element.Elements())
            {
                switch (child.Name.LocalName)
                {
                    case "requestFocus":
                        break;
                    case "tag":
                        parent.SetTag(ResourceId((string)child.Attribute(AndroidNamespace + "id")), new Java.Lang.String((string)child.Attribute(AndroidNamespace + "value")));
                        break;
                    case "include":
                        Include(child, (ViewGroup)parent);
                        break;
                    case "merge":
                        throw new InflateException("<merge /> must be the root element");
                    default:
                        var group = (ViewGroup)parent;
                        var attrs = Attributes(child);
                        var view = CreateViewFromTag(group, child, attrs);
                        var @params = group.GenerateLayoutParams(attrs);
                        InflateChildren(child, view, true);
                        group.AddView(view, @params);
                        break;
                }
            }
            if (finishInflate)
            {
                parent.RaiseFinishInflate();
            }
        }

        /// <summary>&lt;include layout="@layout/x"/&gt;: the views of x in place (its id and visibility from the include).</summary>
        void Include(XElement include, ViewGroup parent)
        {
            var reference = (string)include.Attribute("layout");
            var resource = ResourceId(reference);
            if (resource == 0)
            {
                throw new InflateException("You must specify a valid layout reference. The layout ID " + reference + " is not valid.");
            }
            var layout = Load(resource);
            if (layout.Name.LocalName == "merge")
            {
                InflateChildren(layout, parent, false);
                return;
            }
            var view = CreateViewFromTag(parent, layout, Attributes(layout));
            if (view is ViewGroup group)
            {
                group.LayoutResourceId = resource;
            }
            var @params = parent.GenerateLayoutParams(Attributes(include));
            InflateChildren(layout, view, true);
            if (include.Attribute(AndroidNamespace + "id") is XAttribute id)
            {
                view.Id = ViewId(id.Value);
            }
            if (include.Attribute(AndroidNamespace + "visibility") is XAttribute visibility)
            {
                SetVisibility(view, visibility.Value);
            }
            parent.AddView(view, @params);
        }

        View CreateViewFromTag(View parent, XElement element, IAttributeSet attrs)
        {
            var name = element.Name.LocalName;
            if (name == "view")
            {
                name = (string)element.Attribute("class");
            }
            var view = Factory2?.OnCreateView(parent, name, _context, attrs)
                       ?? CreateView(_context, ViewClass(name) ?? (element.HasElements ? typeof(ViewGroup) : typeof(View)), attrs);
            if (element.Attribute(AndroidNamespace + "id") is XAttribute id)
            {
                view.Id = ViewId(id.Value);
            }
            if (element.Attribute(AndroidNamespace + "tag") is XAttribute tag)
            {
                view.Tag = new Java.Lang.String(tag.Value);
            }
            if (element.Attribute(AndroidNamespace + "visibility") is XAttribute visibility)
            {
                SetVisibility(view, visibility.Value);
            }
            ViewCreated?.Invoke(view, attrs);
            if (view is Android.Widget.TextView textView)
            {
                if (element.Attribute(AndroidNamespace + "text") is XAttribute text && Text(text.Value) is string literal)
                {
                    textView.Text = literal;
                }
                if (element.Attribute(AndroidNamespace + "hint") is XAttribute hint && Text(hint.Value) is string hintText)
                {
                    textView.Hint = hintText;
                }
            }
            return view;
        }

        /// <summary>The view class of a tag: a plain name is an android.widget/webkit/app/view class, a dotted name a full class name.</summary>
        static Type ViewClass(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.IndexOf('.') < 0)
            {
                return ClassPrefixes.Select(prefix => typeof(View).Assembly.GetType(prefix + name, false)).FirstOrDefault(IsView);
            }
            lock (ClassesByName)
            {
                if (!ClassesByName.TryGetValue(name, out var type))
                {
                    type = FindClass(name.Replace('$', '+'));
                    ClassesByName[name] = type;
                }
                return type;
            }
        }

        /// <summary>
        /// A view class by full name (Java names have the namespace lowercased, so case is ignored) in
        /// the loaded assemblies, then in the other assemblies beside the app's (as a class loader finds it in the APK).
        /// </summary>
        static Type FindClass(string fullName)
        {
            var loaded = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToList();
            var type = loaded.Select(a => a.GetType(fullName, false, true)).FirstOrDefault(IsView);
            if (type != null)
            {
                return type;
            }
            var names = new HashSet<string>(loaded.Select(a => a.GetName().Name));
            foreach (var file in Directory.EnumerateFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(file);
                    if (names.Add(name.Name))
                    {
                        type = Assembly.Load(name).GetType(fullName, false, true);
                        if (IsView(type))
                        {
                            return type;
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is BadImageFormatException)
                {
                }
            }
            return null;
        }

        static bool IsView(Type type) => type != null && typeof(View).IsAssignableFrom(type);

        static AttributeSet Attributes(XElement element)
        {
            var attrs = new AttributeSet();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                attrs.Add(attribute.Name.LocalName, attribute.Value);
            }
            return attrs;
        }

        /// <summary>The id of a reference such as "@+id/name", "@id/name" or "@layout/name" (0 when there is none).</summary>
        int ResourceId(string reference)
        {
            if (reference == null || !reference.StartsWith("@"))
            {
                return 0;
            }
            return Resources.GetIdentifier(reference.Substring(1).Replace("+", string.Empty), null, null);
        }

        int ViewId(string reference)
        {
            var id = ResourceId(reference);
            return id == 0 ? View.NoId : id;
        }

        /// <summary>A text attribute's text: the literal, or the string a "@string/name" reference names.</summary>
        string Text(string value)
        {
            if (value.StartsWith("@string/"))
            {
                var id = ResourceId(value);
                return id == 0 ? null : Resources.GetString(id);
            }
            return value.StartsWith("@") || value.StartsWith("?") ? null : value;
        }

        static void SetVisibility(View view, string value)
        {
            switch (value)
            {
                case "visible":
                    view.Visibility = ViewStates.Visible;
                    break;
                case "invisible":
                    view.Visibility = ViewStates.Invisible;
                    break;
                case "gone":
                    view.Visibility = ViewStates.Gone;
                    break;
            }
        }

        public interface IFactory : IJavaObject
        {
            View OnCreateView(string name, Context context, IAttributeSet attrs);
        }

        public interface IFactory2 : IFactory
        {
            View OnCreateView(View parent, string name, Context context, IAttributeSet attrs);
        }
    }

    /// <summary>Thrown when a layout file can't be turned into views.</summary>
    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException(string message) : base(message)
        {
        }

        public InflateException(string message, Exception cause) : base(message, cause)
        {
        }
    }
}
