// Stand-in for MvvmCross's Android binding engine, written for this project (a small replacement,
// not MvvmCross's code): reads the MvxBind attribute of each inflated view in MvvmCross's form
// ("Target Source, Converter=Name, ConverterParameter=Value, FallbackValue=Value, Mode=TwoWay,
// CommandParameter=Value; Target2 Source2") and binds the view to its binding context's data context. Sources are property
// paths ("A.B", "List[0].Name", "." for the data context itself) followed through
// INotifyPropertyChanged/INotifyCollectionChanged; targets are the target bindings the app
// registers (Setup.FillTargetFactories), else a command to the view's event of that name (Click,
// LongClick), else the view's property of that name (two-way where the view tells its changes).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Converters;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace MvvmCross.Platforms.Android.Binding
{
    /// <summary>One "Target Source, Key=Value" part of an MvxBind attribute.</summary>
    public class MvxBindingDescription
    {
        public string TargetName { get; set; }

        public string SourcePath { get; set; }

        public string Converter { get; set; }

        public string ConverterParameter { get; set; }

        public string FallbackValue { get; set; }

        public string CommandParameter { get; set; }

        public MvxBindingMode Mode { get; set; }

        /// <summary>The parts of an MvxBind text, separated by ';' (quoted text keeps its ';' and ',').</summary>
        public static List<MvxBindingDescription> Parse(string text)
        {
            var descriptions = new List<MvxBindingDescription>();
            foreach (var part in Split(text ?? string.Empty, ';').Where(p => p.Trim().Length > 0))
            {
                var clauses = Split(part, ',');
                var head = clauses[0].Trim();
                var space = head.IndexOfAny(new[] { ' ', '\t', '\n', '\r' });
                var description = new MvxBindingDescription
                {
                    TargetName = space < 0 ? head : head.Substring(0, space),
                    SourcePath = space < 0 ? "." : head.Substring(space).Trim()
                };
                foreach (var clause in clauses.Skip(1))
                {
                    var equals = clause.IndexOf('=');
                    var key = (equals < 0 ? clause : clause.Substring(0, equals)).Trim();
                    var value = equals < 0 ? null : Unquote(clause.Substring(equals + 1).Trim());
                    switch (key)
                    {
                        case "Converter":
                            description.Converter = value;
                            break;
                        case "ConverterParameter":
                            description.ConverterParameter = value;
                            break;
                        case "FallbackValue":
                            description.FallbackValue = value;
                            break;
                        case "CommandParameter":
                            description.CommandParameter = value;
                            break;
                        case "Mode":
                            description.Mode = (MvxBindingMode)Enum.Parse(typeof(MvxBindingMode), value, true);
                            break;
                    }
                }

                descriptions.Add(description);
            }

            return descriptions;
        }

        private static List<string> Split(string text, char separator)
        {
            var parts = new List<string>();
            var start = 0;
            char? quote = null;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (quote != null)
                {
                    quote = c == quote ? null : quote;
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == separator)
                {
                    parts.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }

            parts.Add(text.Substring(start));
            return parts;
        }

        private static string Unquote(string value)
        {
            return value.Length >= 2 && (value[0] == '\'' || value[0] == '"') && value[value.Length - 1] == value[0]
                ? value.Substring(1, value.Length - 2)
                : value;
        }
    }

    /// <summary>Binds the views a binding inflater made (their MvxBind attributes) to the context's data.</summary>
    public static class MvxViewBinder
    {
        public const string BindAttribute = "MvxBind";

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<View, string> _bound =
            new System.Runtime.CompilerServices.ConditionalWeakTable<View, string>();

        /// <summary>The MvxBind text a view was bound by (null: the view is not bound).</summary>
        public static string BindingText(View view) => view != null && _bound.TryGetValue(view, out var text) ? text : null;

        public static void Bind(IMvxAndroidBindingContext context, View view, IAttributeSet attrs)
        {
            var text = attrs?.GetAttributeValue(null, BindAttribute);
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            _bound.AddOrUpdate(view, text);

            // All the view's bindings listen before any takes its first value, so a target that
            // tells of a change when another one is set (a pager's page when its items come) is heard.
            var bindings = new List<MvxViewBinding>();
            foreach (var description in MvxBindingDescription.Parse(text))
            {
                try
                {
                    bindings.Add(new MvxViewBinding(context, view, attrs, description));
                    context.RegisterBinding(view, bindings[bindings.Count - 1]);
                }
                catch (Exception exception)
                {
                    MvxBindingLog.Instance.Warn("Binding of {0}.{1} to {2} failed: {3}", view.GetType().Name, description.TargetName, description.SourcePath, exception.Message);
                }
            }

            bindings.ForEach(b => b.Start());
        }
    }

    /// <summary>One target of a view bound to one source path of the data context.</summary>
    public class MvxViewBinding : IDisposable
    {
        private readonly IMvxAndroidBindingContext _context;
        private readonly MvxBindingDescription _description;
        private readonly IMvxTargetBinding _target;
        private readonly IMvxValueConverter _converter;
        private readonly MvxSourcePath _source;
        private readonly MvxBindingMode _mode;
        private bool _updating;

        public MvxViewBinding(IMvxAndroidBindingContext context, View view, IAttributeSet attrs, MvxBindingDescription description)
        {
            _context = context;
            _description = description;
            _target = CreateTarget(view, attrs, description.TargetName);
            if (description.Converter != null && Mvx.IoCProvider.TryResolve(out IMvxValueConverterLookup converters))
            {
                _converter = converters.Find(description.Converter);
                if (_converter == null)
                {
                    MvxBindingLog.Instance.Warn("No value converter {0}", description.Converter);
                }
            }

            _mode = description.Mode != MvxBindingMode.Default ? description.Mode : _target.DefaultMode;
            _source = new MvxSourcePath(description.SourcePath, () =>
            {
                if (_mode != MvxBindingMode.OneTime)
                {
                    OnSourceChanged();
                }
            });
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
            {
                _target.SubscribeToEvents();
                _target.ValueChanged += OnTargetChanged;
            }

        }

        /// <summary>Takes the data context's value and follows the data context from now on.</summary>
        public void Start()
        {
            _context.DataContextChanged += OnDataContextChanged;
            OnDataContextChanged(this, EventArgs.Empty);
        }

        /// <summary>The app's target binding of that name, else a command to the view's event, else its property.</summary>
        private static IMvxTargetBinding CreateTarget(View view, IAttributeSet attrs, string name)
        {
            if (Mvx.IoCProvider.TryResolve(out IMvxTargetBindingFactoryRegistry registry) && registry.TryCreateBinding(view, name, out var binding))
            {
                return binding;
            }

            switch (name)
            {
                case "Visible":
                case "Hidden":
                    return new MvxVisibleTargetBinding(view, name == "Hidden");
            }

            var property = MvxValueTypes.Property(view.GetType(), name);
            // A plain ListView or Spinner gets ItemsSource, SelectedItem and ItemClick here,
            // through an MvxAdapter that is put on the view. In MvvmCross these bind only on views
            // that declare them, such as MvxListView and MvxSpinner.
            if (view is AdapterView list && (name == "ItemsSource" || name == "SelectedItem" || name == "ItemClick") && property?.CanWrite != true)
            {
                return new MvxAdapterViewTargetBinding(list, attrs, name);
            }

            var @event = view.GetType().GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
            if (@event != null && (property == null || !property.CanWrite))
            {
                return new MvxEventCommandTargetBinding(view, @event);
            }

            if (property != null && property.CanWrite)
            {
                return new MvxPropertyTargetBinding(view, property);
            }

            throw new ArgumentException($"{view.GetType().Name} has no bindable {name}");
        }

        private void OnDataContextChanged(object sender, EventArgs e)
        {
            _source.Root = _context.DataContext;
            if (_mode == MvxBindingMode.OneWayToSource)
            {
                return;
            }

            // A new data context is no echo of this binding's own change: its value is taken even
            // while the binding sets its source (a row that change rebuilds is bound again).
            var updating = _updating;
            _updating = false;
            try
            {
                OnSourceChanged();
            }
            finally
            {
                _updating = updating;
            }
        }

        private void OnSourceChanged()
        {
            if (_updating)
            {
                return;
            }

            var value = _source.Value;
            if (value == MvxBindingConstant.UnsetValue)
            {
                value = _description.FallbackValue;
            }
            else if (_converter != null)
            {
                value = _converter.Convert(value, _target.TargetType, _description.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == MvxBindingConstant.DoNothing)
                {
                    return;
                }

                if (value == MvxBindingConstant.UnsetValue)
                {
                    value = _description.FallbackValue;
                }
            }

            if (_description.CommandParameter != null && value is ICommand command)
            {
                value = new MvxParameterCommand(command, _description.CommandParameter);
            }

            _updating = true;
            try
            {
                _target.SetValue(value);
            }
            catch (Exception exception)
            {
                MvxBindingLog.Instance.Warn("Setting {0} from {1} failed: {2}", _description.TargetName, _description.SourcePath, exception.Message);
            }
            finally
            {
                _updating = false;
            }
        }

        private void OnTargetChanged(object sender, MvxTargetChangedEventArgs e)
        {
            if (_updating)
            {
                return;
            }

            var value = e.Value;
            if (_converter != null)
            {
                value = _converter.ConvertBack(value, _source.ValueType ?? typeof(object), _description.ConverterParameter, CultureInfo.CurrentUICulture);
                if (value == MvxBindingConstant.DoNothing || value == MvxBindingConstant.UnsetValue)
                {
                    return;
                }
            }

            _updating = true;
            try
            {
                _source.SetValue(value);
            }
            finally
            {
                _updating = false;
            }
        }

        public void Dispose()
        {
            _context.DataContextChanged -= OnDataContextChanged;
            _target.ValueChanged -= OnTargetChanged;
            _target.Dispose();
            _source.Dispose();
        }
    }

    /// <summary>
    /// A property path from a root object ("A.B[2].C", "." the root itself) whose value is read and
    /// written, telling of every change along the path.
    /// </summary>
    public class MvxSourcePath : IDisposable
    {
        private readonly List<(string Name, string Index)> _steps = new List<(string, string)>();
        private readonly Action _changed;
        private readonly List<Action> _unsubscribe = new List<Action>();
        private object _root;

        public MvxSourcePath(string path, Action changed)
        {
            _changed = changed;
            foreach (var part in (path ?? ".").Trim().Split('.').Where(p => p.Length > 0))
            {
                var open = part.IndexOf('[');
                _steps.Add(open < 0 ? (part, null) : (part.Substring(0, open), part.Substring(open + 1).TrimEnd(']')));
            }
        }

        public object Root
        {
            get => _root;
            set
            {
                _root = value;
                Subscribe();
            }
        }

        /// <summary>The type of the last property of the path (null when the path can't be followed now).</summary>
        public Type ValueType { get; private set; }

        /// <summary>The value at the end of the path, UnsetValue when a step on the way is missing.</summary>
        public object Value
        {
            get
            {
                var current = _root;
                foreach (var step in _steps)
                {
                    if (current == null)
                    {
                        return MvxBindingConstant.UnsetValue;
                    }

                    if (!TryStep(current, step, out current))
                    {
                        return MvxBindingConstant.UnsetValue;
                    }
                }

                return current;
            }
        }

        public void SetValue(object value)
        {
            if (_steps.Count == 0)
            {
                return;
            }

            var owner = _root;
            foreach (var step in _steps.Take(_steps.Count - 1))
            {
                if (owner == null || !TryStep(owner, step, out owner))
                {
                    return;
                }
            }

            var last = _steps[_steps.Count - 1];
            var property = owner == null ? null : MvxValueTypes.Property(owner.GetType(), last.Name);
            if (property == null)
            {
                return;
            }

            if (last.Index != null)
            {
                if (property.GetValue(owner) is IList list)
                {
                    list[int.Parse(last.Index, CultureInfo.InvariantCulture)] = value;
                }

                return;
            }

            if (property.CanWrite)
            {
                property.SetValue(owner, MvxValueTypes.ConvertTo(value, property.PropertyType));
            }
        }

        private bool TryStep(object owner, (string Name, string Index) step, out object value)
        {
            value = null;
            var property = MvxValueTypes.Property(owner.GetType(), step.Name);
            if (property == null)
            {
                return false;
            }

            try
            {
                value = property.GetValue(owner);
            }
            catch (TargetInvocationException)
            {
                // A getter that throws leaves the binding unset, as MvvmCross's source binding does.
                return false;
            }

            ValueType = property.PropertyType;
            if (step.Index == null)
            {
                return true;
            }

            if (value is IDictionary dictionary)
            {
                value = dictionary.Contains(step.Index) ? dictionary[step.Index] : null;
                return value != null;
            }

            var index = int.Parse(step.Index, CultureInfo.InvariantCulture);
            var items = (value as IEnumerable)?.Cast<object>().ToList();
            if (items == null || index < 0 || index >= items.Count)
            {
                return false;
            }

            value = items[index];
            ValueType = value?.GetType();
            return true;
        }

        /// <summary>Listens to each object along the path; a change anywhere follows the path again.</summary>
        private void Subscribe()
        {
            // Changes may come on several threads at once: the path is followed again by one at a time.
            lock (_unsubscribe)
            {
                SubscribePath();
            }
        }

        private void SubscribePath()
        {
            Unsubscribe();
            var current = _root;
            foreach (var step in _steps)
            {
                if (current == null)
                {
                    break;
                }

                if (current is INotifyPropertyChanged notifying)
                {
                    var name = step.Name;
                    PropertyChangedEventHandler handler = (sender, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        {
                            Subscribe();
                            _changed();
                        }
                    };
                    notifying.PropertyChanged += handler;
                    _unsubscribe.Add(() => notifying.PropertyChanged -= handler);
                }

                var property = MvxValueTypes.Property(current.GetType(), step.Name);
                object next;
                try
                {
                    next = property?.GetValue(current);
                }
                catch (TargetInvocationException)
                {
                    next = null;
                }

                if (step.Index != null && next is INotifyCollectionChanged collection)
                {
                    NotifyCollectionChangedEventHandler handler = (sender, e) =>
                    {
                        Subscribe();
                        _changed();
                    };
                    collection.CollectionChanged += handler;
                    _unsubscribe.Add(() => collection.CollectionChanged -= handler);
                }

                current = next != null && TryStep(current, step, out var stepped) ? stepped : null;
            }
        }

        private void Unsubscribe()
        {
            lock (_unsubscribe)
            {
                foreach (var undo in _unsubscribe)
                {
                    undo();
                }

                _unsubscribe.Clear();
            }
        }

        public void Dispose()
        {
            Unsubscribe();
            _root = null;
        }
    }

    internal static class MvxValueTypes
    {
        /// <summary>The public instance property of that name, the most derived one where a class hides its base's.</summary>
        public static PropertyInfo Property(Type type, string name)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                var property = current.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    return property;
                }
            }

            return null;
        }

        /// <summary>A value as the given type, as bindings convert (text to numbers, null to the default).</summary>
        public static object ConvertTo(object value, Type type)
        {
            if (type == null || type == typeof(object))
            {
                return value;
            }

            var target = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }

            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            if (target == typeof(string))
            {
                return value.ToString();
            }

            if (target.IsEnum)
            {
                return value is string text ? Enum.Parse(target, text, true) : Enum.ToObject(target, value);
            }

            if (target == typeof(Java.Lang.ICharSequence))
            {
                return new Java.Lang.String(value.ToString());
            }

            if (value is string empty && empty.Length == 0 && target.IsValueType)
            {
                return Activator.CreateInstance(target);
            }

            return value is IConvertible ? System.Convert.ChangeType(value, target, CultureInfo.CurrentCulture) : value;
        }
    }

    /// <summary>A property of the view; two-way where the view raises an event when it changes.</summary>
    public class MvxPropertyTargetBinding : MvxTargetBinding
    {
        /// <summary>The events that tell of a change of a property, where the name alone does not say it.</summary>
        private static readonly Dictionary<string, string[]> ChangeEvents = new Dictionary<string, string[]>
        {
            ["Text"] = new[] { "AfterTextChanged" },
            ["Checked"] = new[] { "CheckedChange" },
            ["CurrentItem"] = new[] { "PageSelected" },
            ["CurrentPageIndex"] = new[] { "CurrentPageChanged", "PageSelected" },
            ["CurrentPage"] = new[] { "CurrentPageChanged", "PageSelected" },
            ["SelectedItem"] = new[] { "ItemSelected", "SelectedItemChanged" },
            ["SelectedItemPosition"] = new[] { "ItemSelected" },
            ["Progress"] = new[] { "ProgressChanged" },
            ["Rating"] = new[] { "RatingBarChange" },
            ["Value"] = new[] { "ValueChanged" }
        };

        private readonly PropertyInfo _property;
        private readonly EventInfo _changeEvent;
        private Delegate _handler;

        public MvxPropertyTargetBinding(object target, PropertyInfo property) : base(target)
        {
            _property = property;
            var names = ChangeEvents.TryGetValue(property.Name, out var known) ? known : new string[0];
            _changeEvent = names.Concat(new[] { property.Name + "Changed" })
                .Select(n => target.GetType().GetEvent(n, BindingFlags.Public | BindingFlags.Instance))
                .FirstOrDefault(e => e != null);
        }

        public override Type TargetType => _property.PropertyType;

        public override MvxBindingMode DefaultMode => _changeEvent != null ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        public override void SetValue(object value)
        {
            if (Target == null || value == MvxBindingConstant.DoNothing)
            {
                return;
            }

            value = value == MvxBindingConstant.UnsetValue ? null : value;
            if (value == null && _property.PropertyType == typeof(string))
            {
                value = string.Empty;
            }

            _property.SetValue(Target, MvxValueTypes.ConvertTo(value, _property.PropertyType));
        }

        public override void SubscribeToEvents()
        {
            if (_changeEvent == null || Target == null || _handler != null)
            {
                return;
            }

            _handler = MvxEventHandlers.Create(_changeEvent, e => FireValueChanged(_property.GetValue(Target)));
            _changeEvent.AddEventHandler(Target, _handler);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _handler != null && Target != null)
            {
                _changeEvent.RemoveEventHandler(Target, _handler);
            }

            base.Dispose(isDisposing);
        }
    }

    /// <summary>An event of the view (Click, LongClick) that runs the bound command; Click also follows CanExecute.</summary>
    public class MvxEventCommandTargetBinding : MvxTargetBinding
    {
        private readonly EventInfo _event;
        private readonly Delegate _handler;
        private ICommand _command;

        public MvxEventCommandTargetBinding(object target, EventInfo @event) : base(target)
        {
            _event = @event;
            _handler = MvxEventHandlers.Create(@event, Execute);
            _event.AddEventHandler(target, _handler);
        }

        public override Type TargetType => typeof(ICommand);

        public override void SetValue(object value)
        {
            if (_command != null)
            {
                _command.CanExecuteChanged -= OnCanExecuteChanged;
            }

            _command = value as ICommand;
            if (_command != null && _event.Name == "Click")
            {
                _command.CanExecuteChanged += OnCanExecuteChanged;
            }

            OnCanExecuteChanged(this, EventArgs.Empty);
        }

        private void OnCanExecuteChanged(object sender, EventArgs e)
        {
            if (_event.Name == "Click" && Target is View view)
            {
                view.Enabled = _command == null || _command.CanExecute(null);
            }
        }

        /// <summary>Runs the command; an event that tells of a position (a page, a row) gives it as the parameter.</summary>
        private void Execute(EventArgs e)
        {
            // In this stub, an event whose arguments carry a Position, such as a page or a row,
            // passes it as the command parameter. MvvmCross's event-name binding checks and runs
            // the command with a null parameter.
            var parameter = e?.GetType().GetProperty("Position")?.GetValue(e);
            if (_command != null && _command.CanExecute(parameter))
            {
                _command.Execute(parameter);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (Target != null)
                {
                    _event.RemoveEventHandler(Target, _handler);
                }

                if (_command != null)
                {
                    _command.CanExecuteChanged -= OnCanExecuteChanged;
                }
            }

            base.Dispose(isDisposing);
        }
    }

    /// <summary>A bound command that always runs with the binding's CommandParameter.</summary>
    public class MvxParameterCommand : ICommand
    {
        private readonly ICommand _command;
        private readonly object _parameter;

        public MvxParameterCommand(ICommand command, object parameter)
        {
            _command = command;
            _parameter = parameter;
        }

        public event EventHandler CanExecuteChanged
        {
            add => _command.CanExecuteChanged += value;
            remove => _command.CanExecuteChanged -= value;
        }

        public bool CanExecute(object parameter) => _command.CanExecute(_parameter);

        public void Execute(object parameter) => _command.Execute(_parameter);
    }

    /// <summary>Visible (Hidden): a true value shows (hides) the view, else it is gone.</summary>
    public class MvxVisibleTargetBinding : MvxTargetBinding
    {
        private readonly bool _hidden;

        public MvxVisibleTargetBinding(View target, bool hidden) : base(target)
        {
            _hidden = hidden;
        }

        public override Type TargetType => typeof(bool);

        public override void SetValue(object value)
        {
            var on = value is bool flag ? flag
                : value is string text ? text.Length > 0 && !bool.FalseString.Equals(text, StringComparison.OrdinalIgnoreCase)
                : value is IConvertible number && !(value is Enum) ? System.Convert.ToDouble(number, CultureInfo.InvariantCulture) != 0
                : value != null && value != MvxBindingConstant.UnsetValue;
            if (Target is View view)
            {
                view.Visibility = on != _hidden ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }

    internal static class MvxEventHandlers
    {
        /// <summary>A handler of the event's delegate type that runs the action with the event's arguments.</summary>
        public static Delegate Create(EventInfo @event, Action<EventArgs> action)
        {
            var relay = new Relay(action);
            EventHandler<EventArgs> handler = relay.Handle;
            return Delegate.CreateDelegate(@event.EventHandlerType, relay, handler.Method);
        }

        private sealed class Relay
        {
            private readonly Action<EventArgs> _action;

            public Relay(Action<EventArgs> action)
            {
                _action = action;
            }

            public void Handle(object sender, EventArgs e) => _action(e);
        }
    }

    /// <summary>
    /// ItemsSource, SelectedItem (two-way) and ItemClick of a list view or spinner without such
    /// properties: its rows through an MvxAdapter with the view's MvxItemTemplate/MvxDropDownItemTemplate.
    /// </summary>
    public class MvxAdapterViewTargetBinding : MvxTargetBinding
    {
        private readonly string _name;
        private readonly Views.MvxAdapter _adapter;
        private ICommand _command;

        public MvxAdapterViewTargetBinding(AdapterView view, IAttributeSet attrs, string name) : base(view)
        {
            _name = name;
            var adapterProperty = MvxValueTypes.Property(view.GetType(), "Adapter");
            _adapter = adapterProperty.GetValue(view) as Views.MvxAdapter;
            if (_adapter == null)
            {
                _adapter = new Views.MvxAdapter(view.Context)
                {
                    ItemTemplateId = Views.MvxAttributeHelpers.ReadListItemTemplateId(view.Context, attrs),
                    DropDownItemTemplateId = Views.MvxAttributeHelpers.ReadDropDownListItemTemplateId(view.Context, attrs)
                };
                adapterProperty.SetValue(view, _adapter);
            }

            view.ItemClick += OnItemClick;
        }

        private AdapterView View => Target as AdapterView;

        public override Type TargetType => _name == "ItemsSource" ? typeof(IEnumerable) : _name == "ItemClick" ? typeof(ICommand) : typeof(object);

        public override MvxBindingMode DefaultMode => _name == "SelectedItem" ? MvxBindingMode.TwoWay : MvxBindingMode.OneWay;

        public override void SetValue(object value)
        {
            switch (_name)
            {
                case "ItemsSource":
                    _adapter.ItemsSource = value as IEnumerable;
                    break;
                case "SelectedItem":
                    var position = _adapter.GetPosition(value);
                    if (position >= 0 && View != null)
                    {
                        View.SetSelection(position);
                    }

                    break;
                case "ItemClick":
                    _command = value as ICommand;
                    break;
            }
        }

        public override void SubscribeToEvents()
        {
            if (_name == "SelectedItem" && View != null)
            {
                View.ItemSelected += OnItemSelected;
            }
        }

        private void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e) => FireValueChanged(_adapter[e.Position]);

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var item = _adapter[e.Position];
            if (_command != null && _command.CanExecute(item))
            {
                _command.Execute(item);
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && View != null)
            {
                View.ItemSelected -= OnItemSelected;
                View.ItemClick -= OnItemClick;
            }

            base.Dispose(isDisposing);
        }
    }
}
