// Replacement for MvvmCross's portable binding names (MvvmCross.Binding.*) written for this project:
// binding modes, the target binding bases with their update calls, the target factory registry and
// the binding context that carries a view's data context.
using System;
using System.Collections.Generic;
using MvvmCross.Logging;

namespace MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }

    /// <summary>The binding log (the app's log provider, else the console).</summary>
    public static class MvxBindingLog
    {
        private static IMvxLog _instance;

        public static IMvxLog Instance
        {
            get
            {
                if (_instance == null)
                {
                    IMvxLogProvider provider = null;
                    Mvx.IoCProvider?.TryResolve(out provider);
                    _instance = (provider ?? new MvxTextWriterLogProvider()).GetLogFor("MvxBind");
                }

                return _instance;
            }
        }
    }
}

namespace MvvmCross.Binding.Bindings
{
    public abstract class MvxBinding : IDisposable
    {
        ~MvxBinding()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }
}

namespace MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    /// <summary>One property of a view that a view model property is bound to.</summary>
    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }

        MvxBindingMode DefaultMode { get; }

        void SetValue(object value);

        void SubscribeToEvents();

        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    public abstract class MvxTargetBinding : MvvmCross.Binding.Bindings.MvxBinding, IMvxTargetBinding
    {
        private readonly WeakReference _target;

        protected MvxTargetBinding(object target)
        {
            _target = new WeakReference(target);
        }

        protected object Target => _target.Target;

        public abstract Type TargetType { get; }

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        public virtual void SubscribeToEvents()
        {
        }

        public abstract void SetValue(object value);

        /// <summary>Tells the binding that the view changed the value (the view model's side is updated).</summary>
        protected virtual void FireValueChanged(object newValue)
        {
            ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                ValueChanged = null;
            }

            base.Dispose(isDisposing);
        }
    }

    public abstract class MvxTargetBinding<TTarget, TValue> : MvxTargetBinding
        where TTarget : class
    {
        protected MvxTargetBinding(TTarget target) : base(target)
        {
        }

        protected new TTarget Target => base.Target as TTarget;

        public override Type TargetType => typeof(TValue);

        /// <summary>
        /// A value that is not a TValue, null included, becomes default(TValue) in this stub,
        /// whereas MvvmCross casts it, which throws on a mismatched type.
        /// </summary>
        public override void SetValue(object value)
        {
            SetValue(value is TValue typed ? typed : default(TValue));
        }

        protected abstract void SetValue(TValue value);
    }

    /// <summary>A target binding that skips values while the view is updating itself and hands the rest to SetValueImpl.</summary>
    public abstract class MvxConvertingTargetBinding : MvxTargetBinding
    {
        private bool _isUpdatingSource;

        protected MvxConvertingTargetBinding(object target) : base(target)
        {
        }

        protected bool IsUpdatingSource => _isUpdatingSource;

        protected virtual bool ShouldSkipSetValueForViewSpecificReasons(object target, object value) => false;

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null || _isUpdatingSource)
            {
                return;
            }

            if (value == MvxBindingConstant.UnsetValue || value == MvxBindingConstant.DoNothing)
            {
                value = null;
            }

            if (ShouldSkipSetValueForViewSpecificReasons(target, value))
            {
                return;
            }

            SetValueImpl(target, value);
        }

        /// <summary>
        /// Only the updating-source flag is kept here, so a ValueChanged raised from inside
        /// SetValueImpl is passed on. MvvmCross's converting binding also tracks an updating-target
        /// flag and drops such events.
        /// </summary>
        protected override void FireValueChanged(object newValue)
        {
            _isUpdatingSource = true;
            try
            {
                base.FireValueChanged(newValue);
            }
            finally
            {
                _isUpdatingSource = false;
            }
        }

        protected abstract void SetValueImpl(object target, object value);
    }
}

namespace MvvmCross.Binding.Bindings.Target.Construction
{
    using MvvmCross.Binding.Bindings.Target;

    public interface IMvxTargetBindingFactory
    {
        IEnumerable<MvxTypeAndNamePair> SupportedTypes { get; }

        IMvxTargetBinding CreateBinding(object target, string targetName);
    }

    public class MvxTypeAndNamePair
    {
        public MvxTypeAndNamePair(Type type, string name)
        {
            Type = type;
            Name = name;
        }

        public Type Type { get; }

        public string Name { get; }
    }

    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterFactory(IMvxTargetBindingFactory factory);

        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    /// <summary>Makes the custom binding of one property name on views of type T.</summary>
    public class MvxCustomBindingFactory<T> : IMvxTargetBindingFactory
        where T : class
    {
        private readonly string _targetName;
        private readonly Func<T, IMvxTargetBinding> _targetBindingCreator;

        public MvxCustomBindingFactory(string targetName, Func<T, IMvxTargetBinding> targetBindingCreator)
        {
            _targetName = targetName;
            _targetBindingCreator = targetBindingCreator;
        }

        public IEnumerable<MvxTypeAndNamePair> SupportedTypes => new[] { new MvxTypeAndNamePair(typeof(T), _targetName) };

        public IMvxTargetBinding CreateBinding(object target, string targetName)
        {
            return target is T typed && targetName == _targetName ? _targetBindingCreator(typed) : null;
        }
    }

    /// <summary>The registered factories, looked up by view type (most derived first) and property name.</summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<string, IMvxTargetBindingFactory> _factories = new Dictionary<string, IMvxTargetBindingFactory>();

        private static string Key(Type type, string name) => type.FullName + ":" + name;

        public void RegisterFactory(IMvxTargetBindingFactory factory)
        {
            foreach (var pair in factory.SupportedTypes)
            {
                _factories[Key(pair.Type, pair.Name)] = factory;
            }
        }

        /// <summary>
        /// Only factories registered for the target's own type or one of its base classes are
        /// tried. Interfaces are not searched and there is no fallback, so an unregistered name
        /// gives false. MvvmCross instead falls back to a reflection binding on a public property
        /// of that name.
        /// </summary>
        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            binding = null;
            if (target == null)
            {
                return false;
            }

            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                if (_factories.TryGetValue(Key(type, targetName), out var factory))
                {
                    binding = factory.CreateBinding(target, targetName);
                    if (binding != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingContext : MvvmCross.Base.IMvxDataConsumer
    {
        event EventHandler DataContextChanged;

        void RegisterBinding(object target, IDisposable binding);

        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    /// <summary>Keeps a view's data context and the bindings made against it.</summary>
    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<KeyValuePair<object, IDisposable>> _bindings = new List<KeyValuePair<object, IDisposable>>();
        private object _dataContext;

        public MvxBindingContext()
        {
        }

        public MvxBindingContext(object dataContext)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        public object DataContext
        {
            get => _dataContext;
            // Setting a new data context here only raises DataContextChanged, and the registered
            // bindings are not handed the new value. MvvmCross's binding context pushes it into
            // each of them.
            set
            {
                if (ReferenceEquals(_dataContext, value))
                {
                    return;
                }

                _dataContext = value;
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void RegisterBinding(object target, IDisposable binding)
        {
            _bindings.Add(new KeyValuePair<object, IDisposable>(target, binding));
        }

        public void ClearAllBindings()
        {
            foreach (var pair in _bindings)
            {
                pair.Value.Dispose();
            }

            _bindings.Clear();
        }
    }
}

namespace MvvmCross.Binding.Attributes
{
    /// <summary>
    /// The app imports this namespace but uses none of its attributes; a namespace only exists in an
    /// assembly through a type.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
