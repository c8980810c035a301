// Stand-in for MvvmCross's Android binding (MvvmCross.Platforms.Android.Binding.*) written for this
// project: the Android binding context that inflates layouts for a data context, the base of the
// app's own target bindings, weak event subscriptions of views, and the bindable list views.
// Inflating reads the app's layout files through the Android stand-in's inflater and binds each
// view's MvxBind attribute (MvxViewBinding.cs).
using System;
using System.Collections;
using System.Reflection;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Platforms.Android.Binding;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public interface IMvxLayoutInflaterHolder
    {
        LayoutInflater LayoutInflater { get; }
    }

    public class MvxSimpleLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        public MvxSimpleLayoutInflaterHolder(LayoutInflater inflater)
        {
            LayoutInflater = inflater;
        }

        public LayoutInflater LayoutInflater { get; }
    }

    /// <summary>A binding context that inflates layouts whose views bind to its data context.</summary>
    public interface IMvxAndroidBindingContext : IMvxBindingContext, IMvxLayoutInflaterHolder
    {
        IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        View BindingInflate(int resourceId, ViewGroup viewGroup);

        View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot);
    }

    public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
    {
        private readonly Context _droidContext;

        public MvxAndroidBindingContext(Context droidContext, IMvxLayoutInflaterHolder layoutInflaterHolder, object source = null)
            : base(source)
        {
            _droidContext = droidContext;
            LayoutInflaterHolder = layoutInflaterHolder;
        }

        public IMvxLayoutInflaterHolder LayoutInflaterHolder { get; set; }

        public LayoutInflater LayoutInflater => LayoutInflaterHolder?.LayoutInflater ?? LayoutInflater.From(_droidContext);

        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup)
        {
            return BindingInflate(resourceId, viewGroup, viewGroup != null);
        }

        /// <summary>Inflates the layout and binds each of its views that has an MvxBind attribute to this context's data.</summary>
        public virtual View BindingInflate(int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var inflated = new System.Collections.Generic.List<(View View, IAttributeSet Attrs)>();
            var inflater = LayoutInflater.CloneInContext(LayoutInflater.Context ?? _droidContext);
            inflater.ViewCreated = (created, attrs) => inflated.Add((created, attrs));
            View view;
            using (MvxAndroidBindingContextHelpers.Push(this))
            {
                view = inflater.Inflate(resourceId, viewGroup, attachToRoot);
            }

            if (view != null)
            {
                MvxAndroidBindingContextHelpers.SetTag(view, this);
            }

            foreach (var (created, attrs) in inflated)
            {
                MvxViewBinder.Bind(this, created, attrs);
            }

            return view;
        }
    }

    public static class MvxAndroidBindingContextHelpers
    {
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, IMvxAndroidBindingContext> _viewContexts =
            new System.Runtime.CompilerServices.ConditionalWeakTable<View, IMvxAndroidBindingContext>();

        [ThreadStatic]
        private static System.Collections.Generic.Stack<IMvxAndroidBindingContext> _current;

        /// <summary>The binding context whose layout is being inflated (what an adapter made in a layout takes).</summary>
        public static IMvxAndroidBindingContext Current()
        {
            return _current != null && _current.Count > 0 ? _current.Peek() : null;
        }

        public static IDisposable Push(IMvxAndroidBindingContext context)
        {
            (_current ?? (_current = new System.Collections.Generic.Stack<IMvxAndroidBindingContext>())).Push(context);
            return new PopOnDispose();
        }

        internal static void SetTag(View view, IMvxAndroidBindingContext context)
        {
            _viewContexts.AddOrUpdate(view, context);
        }

        /// <summary>The binding context a view was inflated by (its own or its parent's).</summary>
        public static IMvxAndroidBindingContext FindBindingContext(View view)
        {
            for (var current = view; current != null; current = current.Parent as View)
            {
                if (_viewContexts.TryGetValue(current, out var context))
                {
                    return context;
                }
            }

            return null;
        }

        private sealed class PopOnDispose : IDisposable
        {
            public void Dispose()
            {
                if (_current != null && _current.Count > 0)
                {
                    _current.Pop();
                }
            }
        }
    }

    /// <summary>BindingInflate on anything that owns an Android binding context (activities, fragments).</summary>
    public static class MvxBindingContextOwnerExtensions
    {
        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup)
        {
            return owner.BindingInflate(resourceId, viewGroup, viewGroup != null);
        }

        public static View BindingInflate(this IMvxBindingContextOwner owner, int resourceId, ViewGroup viewGroup, bool attachToRoot)
        {
            var context = (IMvxAndroidBindingContext)owner.BindingContext;
            return context.BindingInflate(resourceId, viewGroup, attachToRoot);
        }

        /// <summary>Gives a fragment a binding context that inflates with its activity's inflater.</summary>
        public static void EnsureBindingContextIsSet(this MvvmCross.Platforms.Android.Views.IMvxFragmentView fragment)
        {
            var activity = (fragment as global::Android.Support.V4.App.Fragment)?.Activity ?? (Context)(fragment as global::Android.App.Fragment)?.Activity;
            if (fragment.BindingContext == null)
            {
                fragment.BindingContext = new MvxAndroidBindingContext(activity ?? global::Android.App.Application.Context, null, fragment.DataContext);
            }

            if (activity != null && fragment.BindingContext is IMvxAndroidBindingContext androidContext && androidContext.LayoutInflaterHolder == null)
            {
                androidContext.LayoutInflaterHolder = new MvxSimpleLayoutInflaterHolder(LayoutInflater.From(activity));
            }
        }

        public static IMvxAndroidBindingContext AndroidBindingContext(this IMvxBindingContextOwner owner)
        {
            return owner.BindingContext as IMvxAndroidBindingContext;
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Target
{
    /// <summary>The base of the app's target bindings of Android views.</summary>
    public abstract class MvxAndroidTargetBinding : MvxConvertingTargetBinding
    {
        protected MvxAndroidTargetBinding(object target) : base(target)
        {
        }

        protected IMvxAndroidGlobals AndroidGlobals => Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
    }

    public abstract class MvxAndroidTargetBinding<TTarget, TValue> : MvxTargetBinding<TTarget, TValue>
        where TTarget : class
    {
        protected MvxAndroidTargetBinding(TTarget target) : base(target)
        {
        }

        protected IMvxAndroidGlobals AndroidGlobals => Mvx.IoCProvider.Resolve<IMvxAndroidGlobals>();
    }
}

namespace MvvmCross.Platforms.Android.WeakSubscription
{
    /// <summary>A subscription to an event of a view, undone on Dispose.</summary>
    public class MvxAndroidTargetEventSubscription<TSource, TEventArgs> : IDisposable
        where TSource : class
    {
        private readonly WeakReference<TSource> _source;
        private readonly EventInfo _eventInfo;
        private readonly EventHandler<TEventArgs> _handler;
        private readonly Delegate _registered;

        /// <summary>
        /// The handler is held strongly here, so the subscription keeps the handler's object alive
        /// for as long as it is subscribed. MvvmCross's weak subscriptions hold the handler's
        /// target only weakly.
        /// </summary>
        public MvxAndroidTargetEventSubscription(TSource source, string eventName, EventHandler<TEventArgs> eventHandler)
        {
            _source = new WeakReference<TSource>(source);
            _handler = eventHandler;
            _eventInfo = typeof(TSource).GetEvent(eventName) ?? source.GetType().GetEvent(eventName)
                         ?? throw new ArgumentException("No event " + eventName + " on " + typeof(TSource).Name);
            EventHandler<TEventArgs> relay = OnEvent;
            _registered = Delegate.CreateDelegate(_eventInfo.EventHandlerType, relay.Target, relay.Method);
            _eventInfo.AddEventHandler(source, _registered);
        }

        private void OnEvent(object sender, TEventArgs e)
        {
            _handler?.Invoke(sender, e);
        }

        public void Dispose()
        {
            if (_source.TryGetTarget(out var source))
            {
                _eventInfo.RemoveEventHandler(source, _registered);
            }
        }
    }

    public static class MvxWeakSubscriptionExtensions
    {
        public static MvxAndroidTargetEventSubscription<TSource, TEventArgs> WeakSubscribe<TSource, TEventArgs>(this TSource source, string eventName, EventHandler<TEventArgs> eventHandler)
            where TSource : class
        {
            return new MvxAndroidTargetEventSubscription<TSource, TEventArgs>(source, eventName, eventHandler);
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.ResourceHelpers
{
    /// <summary>Finds the app's Resource class.</summary>
    public interface IMvxAppResourceTypeFinder
    {
        Type Find();
    }

    public class MvxAppResourceTypeFinder : IMvxAppResourceTypeFinder
    {
        private readonly Assembly _assembly;

        public MvxAppResourceTypeFinder(Assembly assembly)
        {
            _assembly = assembly;
        }

        public Type Find()
        {
            var name = _assembly.GetName().Name;
            return _assembly.GetType(name + ".Resource") ?? Array.Find(_assembly.GetTypes(), t => t.Name == "Resource" && !t.IsNested);
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public static class MvxAttributeHelpers
    {
        /// <summary>The integer (a resource id) of one attribute of a styleable group, 0 when it is not set.</summary>
        public static int ReadAttributeValue(Context context, IAttributeSet attrs, int[] groupId, int requiredAttributeId)
        {
            if (attrs == null || groupId == null)
            {
                return 0;
            }

            var typedArray = context.ObtainStyledAttributes(attrs, groupId);
            try
            {
                var index = Array.IndexOf(groupId, requiredAttributeId);
                if (index < 0 || !typedArray.HasValue(index))
                {
                    index = requiredAttributeId;
                }

                if (index >= 0 && index < typedArray.Length() && typedArray.HasValue(index))
                {
                    return typedArray.GetResourceId(index, 0);
                }

                return 0;
            }
            finally
            {
                typedArray.Recycle();
            }
        }

        /// <summary>
        /// The context argument is unused here, and the template is read by attribute name with no
        /// namespace. MvvmCross reads it through the styled attributes of the context.
        /// </summary>
        public static int ReadListItemTemplateId(Context context, IAttributeSet attrs) => attrs?.GetAttributeResourceValue(null, "MvxItemTemplate", 0) ?? 0;

        public static int ReadDropDownListItemTemplateId(Context context, IAttributeSet attrs) => attrs?.GetAttributeResourceValue(null, "MvxDropDownItemTemplate", 0) ?? 0;
    }

    /// <summary>
    /// The adapter of a list view or spinner: one row a item of ItemsSource, inflated from the item
    /// template (the drop-down template for a spinner's open list) and bound to its item.
    /// </summary>
    public class MvxAdapter : BaseAdapter<object>
    {
        private readonly Context _context;
        private IEnumerable _itemsSource;

        public MvxAdapter(Context context)
        {
            _context = context;
        }

        public int ItemTemplateId { get; set; }

        public int DropDownItemTemplateId { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (_itemsSource is System.Collections.Specialized.INotifyCollectionChanged oldCollection)
                {
                    oldCollection.CollectionChanged -= OnCollectionChanged;
                }

                _itemsSource = value;
                if (_itemsSource is System.Collections.Specialized.INotifyCollectionChanged newCollection)
                {
                    newCollection.CollectionChanged += OnCollectionChanged;
                }

                NotifyDataSetChanged();
            }
        }

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) => NotifyDataSetChanged();

        public override int Count => MvvmCross.Binding.Extensions.MvxEnumerableExtensions.Count(_itemsSource);

        public override object this[int position] => MvvmCross.Binding.Extensions.MvxEnumerableExtensions.ElementAt(_itemsSource, position);

        public int GetPosition(object item) => MvvmCross.Binding.Extensions.MvxEnumerableExtensions.GetPosition(_itemsSource, item);

        public override long GetItemId(int position) => position;

        public override View GetView(int position, View convertView, ViewGroup parent) => GetBoundView(position, convertView, parent, ItemTemplateId);

        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => GetBoundView(position, convertView, parent, DropDownItemTemplateId != 0 ? DropDownItemTemplateId : ItemTemplateId);

        private View GetBoundView(int position, View convertView, ViewGroup parent, int templateId)
        {
            var item = this[position];
            if (templateId == 0)
            {
                var text = convertView as TextView ?? new TextView(parent?.Context ?? _context);
                text.Text = item?.ToString();
                return text;
            }

            var rowContext = convertView == null ? null : BindingContext.MvxAndroidBindingContextHelpers.FindBindingContext(convertView);
            if (rowContext != null)
            {
                rowContext.DataContext = item;
                return convertView;
            }

            return new BindingContext.MvxAndroidBindingContext(parent?.Context ?? _context, null, item).BindingInflate(templateId, parent, false);
        }
    }

    /// <summary>A list view whose rows come from ItemsSource through its MvxAdapter; ItemClick runs with the tapped item.</summary>
    public class MvxListView : ListView
    {
        public MvxListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Adapter = new MvxAdapter(context) { ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs) };
            base.ItemClick += (sender, e) =>
            {
                var item = ((MvxAdapter)Adapter)[e.Position];
                if (ItemClick != null && ItemClick.CanExecute(item))
                {
                    ItemClick.Execute(item);
                }
            };
        }

        public int ItemTemplateId
        {
            get => ((MvxAdapter)Adapter).ItemTemplateId;
            set => ((MvxAdapter)Adapter).ItemTemplateId = value;
        }

        public IEnumerable ItemsSource
        {
            get => ((MvxAdapter)Adapter).ItemsSource;
            set => ((MvxAdapter)Adapter).ItemsSource = value;
        }

        public new System.Windows.Input.ICommand ItemClick { get; set; }
    }

    /// <summary>A linear layout that makes one child a item of ItemsSource (inflated from the item template).</summary>
    public class MvxLinearLayout : LinearLayout
    {
        private IEnumerable _itemsSource;

        public MvxLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ItemTemplateId = MvxAttributeHelpers.ReadListItemTemplateId(context, attrs);
        }

        public int ItemTemplateId { get; set; }

        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            // Children are rebuilt only when ItemsSource is assigned, so changes inside an
            // observable collection do not reach them here. MvvmCross's MvxLinearLayout follows
            // collection changes through its adapter.
            set
            {
                _itemsSource = value;
                Rebuild();
            }
        }

        protected virtual void Rebuild()
        {
            RemoveAllViews();
            if (_itemsSource == null || ItemTemplateId == 0)
            {
                return;
            }

            foreach (var item in _itemsSource)
            {
                var context = new BindingContext.MvxAndroidBindingContext(Context, null, item);
                var child = context.BindingInflate(ItemTemplateId, null, false);
                if (child != null)
                {
                    AddView(child);
                }
            }
        }
    }
}
