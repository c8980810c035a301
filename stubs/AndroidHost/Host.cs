// Host example written for this project: the screen on top and what a person does on the phone,
// one typed line an action.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.Provider;
using Android.Views;
using Android.Widget;
using SupportFragment = Android.Support.V4.App.Fragment;
using SupportFragmentActivity = Android.Support.V4.App.FragmentActivity;

namespace AndroidHost
{
    internal sealed partial class Host
    {
        private const string Help = @"Actions (one a line):
  show [Path]                  print the screen on top again, or the value at a path of its view model
  set <Property> <value>       set a property of the view model on top, as a bound view would
  run <Command> [argument]     run a command of the view model on top; @List[i] is an item of its list List
                               (names are paths, as in bindings: List[i].Name)
  select <List> <@item>        add the item to a list of the view model, as a tapped selectable list does
  views                        list the views of the screen (bound views, views with an id, lists and their rows)
                               a view below is its number in the listing, its id name or its text;
                               list.row.n is view n under a list's row (the list by number or id name):
  click <view>                 tap the view
  type <view> <text>           type the text into the view (done <view>: the keyboard's done key)
  item <list> <n>              tap row n of a list (or marker n of a map); choose <spinner> <n> picks item n
  swipe <pager> <n>            swipe the pager to page n
  drag <list> <from> <to>      drag row from of a list that sorts by drag to row to
  check <view> [on|off]        tick the check box or switch (or set it)
  slide <view> <value>         drag a slider (seek bar) to the value, or turn a number picker to it
  menu [n]                     list the options menu, or select its item n; home presses the home button
  answer <positive|negative|neutral|item n>   answer the open dialog
  date <yyyy-mm-dd> | time <hh:mm>   set the open date or time picker (then answer positive)
  back | background | foreground
  scan <code> [camera|honeywell|datawedge|datalogic|dorrora] [symbology]   read a barcode (default: the scanner
                               the app uses; the symbology as ZXing names it, default CODE_128, e.g. QR_CODE)
  gps <latitude> <longitude>   set the position
  gps off | gps on             turn the phone's GPS off or on (the app hears the providers change)
  photo | cancel               take the picture the app asked the camera for, or back out of the camera
  search <text>                type into the places search the app shows, which lists what it finds
  place <n>                    choose place n of the places search
  sign                         draw a signature on the signature pad of the screen
  push <json>                  a push message from the company's server: the JSON object's members are its data
  tap [id [n]]                 tap the notification the app shows (the last one, or the one with that id), or its button n
  wait [seconds]               let the app work
  quit";

        private readonly object _lock = new object();
        private readonly List<string> _shown = new List<string>();
        private (Activity Activity, Intent Intent, int RequestCode)? _pendingCamera;
        private (Activity Activity, int RequestCode)? _pendingSearch;
        private IList<Google.Places.Place> _places = new List<Google.Places.Place>();

        public Host()
        {
            System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new RequestCounter());
            ActivityThread.Current.MessageShown += (sender, message) =>
            {
                lock (_lock)
                {
                    _shown.Add(message.ToString());
                }
            };
            ActivityThread.Current.ExternalIntentHandler = (activity, intent, requestCode) =>
            {
                if (intent.Action == Google.Places.Autocomplete.Action)
                {
                    _pendingSearch = (activity, requestCode);
                    lock (_lock)
                    {
                        _shown.Add("[places] the app opened the places search: type search <text>");
                    }
                    return true;
                }
                if (intent.Action != MediaStore.ActionImageCapture)
                {
                    return false;
                }
                _pendingCamera = (activity, intent, requestCode);
                lock (_lock)
                {
                    _shown.Add("[camera] the app opened the camera: type photo or cancel");
                }
                return true;
            };
            // The app ends its process (Process.KillProcess): so does the host; when the app set an
            // alarm to start its launcher activity (a restart, as after a channel change), with the
            // exit code that has run.sh start a fresh process.
            ActivityThread.Current.ProcessKilled += (sender, e) =>
            {
                var launcher = ActivityThread.Current.LauncherActivity()?.FullName;
                var restart = AlarmManager.Scheduled.Any(a => a.Intent?.Component?.ClassName == launcher);
                Console.WriteLine(restart ? "=== the app ended its process; its alarm starts it again in a fresh one" : "=== the app ended its process");
                Console.Out.Flush();
                Environment.Exit(restart ? Program.RestartExitCode : 0);
            };
            Plugin.Media.MediaImplementation.CameraOpened += (sender, e) =>
            {
                lock (_lock)
                {
                    _shown.Add("[camera] the app opened the camera: type photo or cancel");
                }
            };
        }

        public int Run(TextReader input)
        {
            Console.WriteLine("Type help for the actions.");
            Settle(TimeSpan.FromSeconds(120));
            Print();
            string line;
            while (Prompt() && (line = ReadLine(input)) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                if (line == "quit" || line == "exit")
                {
                    break;
                }
                try
                {
                    if (Perform(line))
                    {
                        Settle(TimeSpan.FromSeconds(120));
                        Print();
                    }
                }
                catch (Exception e)
                {
                    var inner = e is System.Reflection.TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                    Console.WriteLine($"! {inner.GetType().Name}: {inner.Message}");
                }
            }
            return 0;
        }

        private static bool Prompt()
        {
            Console.Write("> ");
            return true;
        }

        /// <summary>
        /// Does one action; false when there is nothing new to show.
        /// </summary>
        private bool Perform(string line)
        {
            var parts = line.Split(' ', 2);
            var verb = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : null;
            var top = ActivityThread.Current.TopActivity;
            switch (verb)
            {
                case "help":
                    Console.WriteLine(Help);
                    return false;
                case "show":
                    if (rest != null)
                    {
                        var value = Reflection.Path(TopViewModel(), rest);
                        Console.WriteLine(Reflection.Describe(value, value is IEnumerable && !(value is string) ? 0 : 1));
                        return false;
                    }
                    return true;
                case "select":
                    Select(rest);
                    return true;
                case "set":
                    SetProperty(rest);
                    return true;
                case "run":
                    RunCommand(rest);
                    return true;
                case "views":
                    PrintViews();
                    return false;
                case "click":
                    View(rest).PerformClick();
                    return true;
                case "type":
                    TypeInto(rest);
                    return true;
                case "item":
                    Item(rest);
                    return true;
                case "choose":
                    Item(rest);
                    return true;
                case "swipe":
                    Swipe(rest);
                    return true;
                case "drag":
                    Drag(rest);
                    return true;
                case "check":
                    Check(rest);
                    return true;
                case "slide":
                    Slide(rest);
                    return true;
                case "done":
                    ((TextView)View(rest)).OnEditorAction(Android.Views.InputMethods.ImeAction.Done);
                    return true;
                case "menu":
                    return Menu(top, rest);
                case "home":
                    top.SelectOptionsItem(new Android.Views.MenuItem(0, Android.Resource.Id.Home, 0, null));
                    return true;
                case "answer":
                    Answer(rest);
                    return true;
                case "date":
                case "time":
                    Pick(verb, rest);
                    return true;
                case "back":
                    ActivityThread.Current.Back();
                    return true;
                case "background":
                    ActivityThread.Current.Background();
                    return true;
                case "foreground":
                    ActivityThread.Current.Foreground();
                    return true;
                case "scan":
                    Scan(rest);
                    return true;
                case "gps":
                {
                    if (rest == "off" || rest == "on")
                    {
                        LocationManager.SetHostProviderEnabled(LocationManager.GpsProvider, rest == "on");
                        return true;
                    }
                    var position = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => double.Parse(p, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    LocationManager.SetHostLocation(position[0], position[1]);
                    Plugin.Geolocator.CrossGeolocator.SetPosition(position[0], position[1]);
                    return true;
                }
                case "photo":
                case "cancel":
                    Camera(verb == "photo");
                    return true;
                case "sign":
                    Sign();
                    return true;
                case "search":
                    Search(rest);
                    return true;
                case "place":
                    Choose(int.Parse(rest));
                    return true;
                case "push":
                    Push(rest);
                    return true;
                case "tap":
                    Tap(rest);
                    return true;
                case "wait":
                    var until = DateTime.UtcNow + TimeSpan.FromSeconds(rest == null ? 2 : double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
                    while (DateTime.UtcNow < until)
                    {
                        Thread.Sleep(100);
                        Android.OS.Looper.MainLooper.RunPending();
                    }
                    return true;
                default:
                    Console.WriteLine("Unknown action; type help.");
                    return false;
            }
        }

        #region The screen on top

        /// <summary>
        /// The screen's activity and its visible fragments, the newest last.
        /// </summary>
        private static IEnumerable<object> Screens(Activity activity)
        {
            yield return activity;
            var fragments = new List<object>();
            if (activity is SupportFragmentActivity supportActivity)
            {
                fragments.AddRange(VisibleFragments(supportActivity.SupportFragmentManager.Fragments));
            }
            fragments.AddRange(activity.FragmentManager.Fragments.Where(f => f.IsVisible));
            foreach (var fragment in fragments)
            {
                yield return fragment;
            }
        }

        private static IEnumerable<object> VisibleFragments(IEnumerable<SupportFragment> fragments)
        {
            foreach (var fragment in fragments.Where(f => f.IsVisible))
            {
                yield return fragment;
                foreach (var child in VisibleFragments(fragment.ChildFragmentManager?.Fragments ?? new List<SupportFragment>()))
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// The view model a person acts on: the newest visible fragment's, else the activity's (a
        /// placeholder MvxNullViewModel, as a pager's page may have, is none).
        /// </summary>
        private static object TopViewModel()
        {
            var top = ActivityThread.Current.TopActivity ?? throw new InvalidOperationException("No activity is running.");
            return Screens(top).Reverse().Select(Reflection.ViewModelOf).FirstOrDefault(vm => vm != null && !(vm is MvvmCross.ViewModels.MvxNullViewModel))
                   ?? throw new InvalidOperationException("The screen on top has no view model.");
        }

        private void Print()
        {
            var output = new StringBuilder();
            var top = ActivityThread.Current.TopActivity;
            if (top == null)
            {
                output.AppendLine("=== no activity: the app has ended");
            }
            else
            {
                foreach (var screen in Screens(top))
                {
                    output.AppendLine($"=== {(screen is Activity ? "activity" : "fragment")} {screen.GetType().Name}");
                    var viewModel = Reflection.ViewModelOf(screen);
                    if (viewModel == null)
                    {
                        continue;
                    }
                    output.AppendLine($"  view model {viewModel.GetType().Name}");
                    var commands = new List<string>();
                    foreach (var property in Reflection.Properties(viewModel))
                    {
                        if (Reflection.IsCommand(property))
                        {
                            var command = Reflection.Read(property, viewModel) as ICommand;
                            if (command != null)
                            {
                                commands.Add(CanExecute(command) ? property.Name : property.Name + " (disabled)");
                            }
                            continue;
                        }
                        output.AppendLine($"  {property.Name} = {Reflection.Describe(Reflection.Read(property, viewModel))}");
                    }
                    output.AppendLine("  commands: " + string.Join(", ", commands));
                }
            }
            foreach (var dialog in Dialog.Open.Where(d => d.IsShowing))
            {
                output.AppendLine("=== dialog " + DescribeDialog(dialog));
            }
            lock (_lock)
            {
                foreach (var message in _shown)
                {
                    output.AppendLine("  shown " + message);
                }
                _shown.Clear();
            }
            Console.Write(output.ToString());
        }

        private static bool CanExecute(ICommand command)
        {
            try
            {
                return command.CanExecute(null);
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// The next typed line; while the person types, the UI thread runs what the app posts to it.
        /// </summary>
        private static string ReadLine(TextReader input)
        {
            var line = System.Threading.Tasks.Task.Run(input.ReadLine);
            while (!line.Wait(100))
            {
                Android.OS.Looper.MainLooper.RunPending();
            }
            return line.Result;
        }

        private static string DescribeDialog(Dialog dialog)
        {
            var text = new StringBuilder(dialog.TitleText ?? string.Empty);
            if (dialog is AlertDialog alert)
            {
                if (!string.IsNullOrEmpty(alert.MessageText))
                {
                    text.Append(": " + alert.MessageText);
                }
                if (alert.Items != null)
                {
                    text.Append(" items: " + string.Join(" ", alert.Items.Select((item, i) => $"[{i}] {item}")));
                }
                var buttons = new[] { ("positive", DialogButtonType.Positive), ("negative", DialogButtonType.Negative), ("neutral", DialogButtonType.Neutral) }
                    .Select(b => (b.Item1, Button: alert.GetButton((int)b.Item2)))
                    .Where(b => b.Button.Visibility == ViewStates.Visible && b.Button.Text != null)
                    .Select(b => $"{b.Item1} \"{b.Button.Text}\"");
                text.Append(" buttons: " + string.Join(", ", buttons));
            }
            switch (dialog)
            {
                case DatePickerDialog date:
                    text.Append($" date {date.DatePicker.Year:D4}-{date.DatePicker.Month + 1:D2}-{date.DatePicker.DayOfMonth:D2}");
                    break;
                case TimePickerDialog time:
                    text.Append($" time {time.TimePicker.Hour:D2}:{time.TimePicker.Minute:D2}");
                    break;
            }
            return text.ToString();
        }

        /// <summary>
        /// Waits until the app stops changing what it shows (screens, properties, messages), at
        /// most the given time: work the app started in the background goes on meanwhile.
        /// </summary>
        private void Settle(TimeSpan most)
        {
            var end = DateTime.UtcNow + most;
            string last = null;
            var quiet = 0;
            while (DateTime.UtcNow < end && quiet < 20)
            {
                Thread.Sleep(100);
                Android.OS.Looper.MainLooper?.RunPending();
                var now = Snapshot();
                quiet = now == last && !Busy() ? quiet + 1 : 0;
                last = now;
            }
        }

        private static int _requests;

        /// <summary>
        /// Counts the app's HTTP requests in flight (its talks with the server are work going on).
        /// </summary>
        private sealed class RequestCounter : IObserver<System.Diagnostics.DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(System.Diagnostics.DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                {
                    listener.Subscribe(this);
                }
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    Interlocked.Increment(ref _requests);
                }
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref _requests);
                }
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }

        private readonly Dictionary<object, DateTime> _navigating = new Dictionary<object, DateTime>();
        private MvvmCross.Navigation.IMvxNavigationService _navigation;

        /// <summary>
        /// Follows the app's navigations (once its setup has made the navigation service): one is
        /// going on from its start until its view model is shown and initialized.
        /// </summary>
        private void WatchNavigation()
        {
            if (_navigation != null || MvvmCross.Mvx.IoCProvider == null || !MvvmCross.Mvx.IoCProvider.TryResolve(out _navigation))
            {
                return;
            }
            _navigation.WillNavigate += (sender, e) =>
            {
                lock (_navigating)
                {
                    _navigating[e.ViewModel ?? new object()] = DateTime.UtcNow;
                }
            };
            _navigation.DidNavigate += (sender, e) =>
            {
                lock (_navigating)
                {
                    _navigating.Remove(e.ViewModel ?? new object());
                }
            };
        }

        /// <summary>
        /// A navigation goes on until it ends; one that did not end (a refused or failed one) no
        /// longer counts a few seconds after its view model's initialization, or after two minutes.
        /// </summary>
        private static bool Navigating(object viewModel, TimeSpan age)
        {
            var initialized = (viewModel as MvvmCross.ViewModels.IMvxViewModel)?.InitializeTask?.IsCompleted == true;
            return age < TimeSpan.FromMinutes(2) && !(initialized && age > TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Whether the app is still starting, talking with the server or navigating, or a view model of the screen shows that it is working or is
        /// still initializing.
        /// </summary>
        private bool Busy()
        {
            WatchNavigation();
            if (Volatile.Read(ref _requests) > 0)
            {
                return true;
            }
            // A dialog with buttons or items waits for the person: the work behind it (a
            // navigation whose screen asks as it opens) waits too.
            if (Dialog.Open.Any(d => d.IsShowing && d is AlertDialog alert && (alert.Items != null
                    || new[] { DialogButtonType.Positive, DialogButtonType.Negative, DialogButtonType.Neutral }.Select(b => alert.GetButton((int)b)).Any(b => b.Visibility == ViewStates.Visible && b.Text != null))))
            {
                return false;
            }
            lock (_navigating)
            {
                if (_navigation == null || _navigating.Any(n => Navigating(n.Key, DateTime.UtcNow - n.Value)))
                {
                    return true;
                }
            }
            var top = ActivityThread.Current.TopActivity;
            if (top is MvvmCross.Platforms.Android.Views.MvxSplashScreenActivity)
            {
                return true;
            }
            return top != null && Screens(top).Select(Reflection.ViewModelOf)
                .Any(vm => vm?.GetType().GetProperty("IsBusy")?.GetValue(vm) is true
                         || (vm as MvvmCross.ViewModels.IMvxViewModel)?.InitializeTask?.IsCompleted == false);
        }

        private string Snapshot()
        {
            try
            {
                var top = ActivityThread.Current.TopActivity;
                var text = new StringBuilder(top?.GetType().FullName ?? "-");
                if (top != null)
                {
                    foreach (var screen in Screens(top))
                    {
                        text.Append('|').Append(screen.GetType().Name);
                        var viewModel = Reflection.ViewModelOf(screen);
                        if (viewModel != null)
                        {
                            foreach (var property in Reflection.Properties(viewModel).Where(p => !Reflection.IsCommand(p)))
                            {
                                text.Append(';').Append(Reflection.Describe(Reflection.Read(property, viewModel)));
                            }
                        }
                    }
                }
                lock (_lock)
                {
                    text.Append('#').Append(_shown.Count).Append('#').Append(Dialog.Open.Count);
                }
                return text.ToString();
            }
            catch (Exception e)
            {
                // A list the app changes while it is read: not settled yet.
                return e.GetType().Name + DateTime.UtcNow.Ticks;
            }
        }

        #endregion

        #region Actions

        private static void SetProperty(string text)
        {
            var parts = (text ?? string.Empty).Split(' ', 2);
            var viewModel = TopViewModel();
            var (owner, name) = Reflection.Owner(viewModel, parts[0]);
            var property = owner.GetType().GetProperty(name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase)
                           ?? throw new ArgumentException($"{owner.GetType().Name} has no property {name}.");
            var value = parts.Length > 1 ? parts[1] : string.Empty;
            property.SetValue(owner, value.StartsWith("@") ? Reflection.Argument(viewModel, value) : Reflection.Convert(value, property.PropertyType));
        }

        /// <summary>
        /// Adds an item to a list of the view model, as a selectable list view does when it is tapped.
        /// </summary>
        private static void Select(string text)
        {
            var parts = (text ?? string.Empty).Split(' ', 2);
            var viewModel = TopViewModel();
            var list = Reflection.Path(viewModel, parts[0]) as IList ?? throw new ArgumentException($"{parts[0]} is not a list.");
            list.Add(Reflection.Argument(viewModel, parts.Length > 1 ? parts[1] : null));
        }

        private static void RunCommand(string text)
        {
            var parts = (text ?? string.Empty).Split(' ', 2);
            var viewModel = TopViewModel();
            var command = Reflection.Path(viewModel, parts[0]) as ICommand
                          ?? throw new ArgumentException($"{parts[0]} is not a command.");
            var argument = Reflection.Argument(viewModel, parts.Length > 1 ? parts[1] : null);
            var parameterType = command.GetType().GetInterfaces().Concat(new[] { command.GetType() })
                .SelectMany(t => t.IsGenericType ? t.GetGenericArguments() : Type.EmptyTypes)
                .FirstOrDefault();
            if (argument is string typed && parameterType != null && parameterType != typeof(string) && parameterType != typeof(object))
            {
                argument = Reflection.Convert(typed, parameterType);
            }
            if (!command.CanExecute(argument))
            {
                Console.WriteLine($"{parts[0]} can't run now.");
                return;
            }
            command.Execute(argument);
        }

        private static bool Menu(Activity top, string item)
        {
            // Opening the menu prepares it again, as Android does each time it is shown.
            top.InvalidateOptionsMenu();
            var menu = top.OptionsMenu;
            if (menu == null || menu.Size() == 0)
            {
                Console.WriteLine("The screen has no options menu.");
                return false;
            }
            if (item == null)
            {
                for (var i = 0; i < menu.Size(); i++)
                {
                    var entry = menu.GetItem(i);
                    if (entry.IsVisible)
                    {
                        Console.WriteLine($"{i,3} {entry.TitleFormatted} ({Reflection.IdName(entry.ItemId)})");
                    }
                }
                return false;
            }
            top.SelectOptionsItem(menu.GetItem(int.Parse(item)));
            return true;
        }

        private static void Answer(string answer)
        {
            var dialog = Dialog.Open.LastOrDefault(d => d.IsShowing) as AlertDialog
                         ?? throw new InvalidOperationException("No question is open.");
            var words = (answer ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case "positive":
                    dialog.ClickButton((int)DialogButtonType.Positive);
                    break;
                case "negative":
                    dialog.ClickButton((int)DialogButtonType.Negative);
                    break;
                case "neutral":
                    dialog.ClickButton((int)DialogButtonType.Neutral);
                    break;
                case "item":
                    dialog.ClickItem(int.Parse(words[1]));
                    break;
                default:
                    throw new ArgumentException("answer positive, negative, neutral or item <n>");
            }
        }

        /// <summary>
        /// Sets the open date picker (yyyy-mm-dd) or time picker (hh:mm), as a person turns its wheels.
        /// </summary>
        private static void Pick(string kind, string value)
        {
            var dialog = Dialog.Open.LastOrDefault(d => d.IsShowing);
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            switch (dialog)
            {
                case DatePickerDialog date when kind == "date":
                    var day = DateTime.ParseExact(value ?? string.Empty, "yyyy-MM-dd", culture);
                    date.UpdateDate(day.Year, day.Month - 1, day.Day);
                    break;
                case TimePickerDialog time when kind == "time":
                    var hour = TimeSpan.ParseExact(value ?? string.Empty, "h\\:mm", culture);
                    time.UpdateTime(hour.Hours, hour.Minutes);
                    break;
                default:
                    throw new InvalidOperationException($"No {kind} picker is open.");
            }
        }

        /// <summary>
        /// The barcode goes to the scanner the app uses: a camera scan that waits, the claimed
        /// Honeywell readers, the DataWedge profile the app set up, else the Datalogic and Dorrora
        /// devices' listeners. Naming a scanner sends it there only. The symbology (as ZXing names it,
        /// CODE_128 by default) goes to each scanner under its own name for it.
        /// </summary>
        private static void Scan(string text)
        {
            var parts = (text ?? throw new ArgumentException("scan <code> [scanner] [symbology]")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var code = parts[0];
            var scanners = new[] { "camera", "honeywell", "datawedge", "datalogic", "dorrora" };
            var format = Enum.Parse<ZXing.BarcodeFormat>(parts.Skip(1).FirstOrDefault(p => !scanners.Contains(p)) ?? "CODE_128", true);
            // Datalogic's and DataWedge's names: QRCODE, LABEL-TYPE-QRCODE; Honeywell's: its constant Qr.
            var name = format.ToString().Replace("_", string.Empty);
            var honeywell = (uint?)typeof(Honeywell.AIDC.CrossPlatform.BarcodeSymbologies).GetFields()
                .FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase) || string.Equals(f.Name + "CODE", name, StringComparison.OrdinalIgnoreCase))
                ?.GetValue(null) ?? Honeywell.AIDC.CrossPlatform.BarcodeSymbologies.Code128;
            switch (parts.Skip(1).FirstOrDefault(scanners.Contains))
            {
                case "camera":
                    ZXing.Mobile.MobileBarcodeScanner.Deliver(code, format);
                    return;
                case "honeywell":
                    Honeywell.AIDC.HoneywellScanner.Scan(code, honeywell);
                    return;
                case "datawedge":
                    Symbol.DataWedge.DataWedgeService.Scan(code, "LABEL-TYPE-" + name);
                    return;
                case "datalogic":
                    Com.Datalogic.DatalogicScanner.Scan(code, name);
                    return;
                case "dorrora":
                    Android.Barcode.Device.DorroraScanner.Scan(code);
                    return;
            }
            if ((ZXing.Mobile.MobileBarcodeScanner.IsScanning && ZXing.Mobile.MobileBarcodeScanner.Deliver(code, format))
                || Honeywell.AIDC.HoneywellScanner.Scan(code, honeywell) > 0
                || Symbol.DataWedge.DataWedgeService.Scan(code, "LABEL-TYPE-" + name))
            {
                return;
            }
            Com.Datalogic.DatalogicScanner.Scan(code, name);
            Android.Barcode.Device.DorroraScanner.Scan(code);
        }

        /// <summary>
        /// The camera screen the app opened answers: with a picture written where the app asked
        /// for it, or backed out of.
        /// </summary>
        private void Camera(bool take)
        {
            if (_pendingCamera == null && Plugin.Media.MediaImplementation.PressShutter(take))
            {
                return;
            }
            var pending = _pendingCamera ?? throw new InvalidOperationException("The app has not opened the camera.");
            _pendingCamera = null;
            if (!take)
            {
                ActivityThread.Current.DeliverResult(pending.Activity, pending.RequestCode, Result.Canceled, null);
                return;
            }
            var output = pending.Intent.GetParcelableExtra(MediaStore.ExtraOutput) as Android.Net.Uri;
            using (var bitmap = Bitmap.CreateBitmap(1280, 960, Bitmap.Config.Argb8888))
            {
                // A real camera app returns the photo it took. Here the picture is always a 1280
                // by 960 light gray JPEG at quality 90, with a dark gray 400 by 400 square whose
                // left edge is 400 plus five times the current second. At second 10 the square
                // runs from x 450 to 850, so pictures taken in different seconds differ.
                var canvas = new Canvas(bitmap);
                canvas.DrawColor(Color.LightGray);
                canvas.DrawRect(400 + DateTime.Now.Second * 5, 300, 800 + DateTime.Now.Second * 5, 700, new Paint { Color = Color.DarkGray });
                // Without EXTRA_OUTPUT, Android's camera apps return a small thumbnail bitmap in
                // the result's data extra. Here the JPEG goes into a MemoryStream that is then
                // dropped, and the result is an empty Intent, so an app that reads the thumbnail
                // finds none.
                using (var stream = output != null ? ActivityThread.Current.ContentResolver.OpenOutputStream(output) : new MemoryStream())
                {
                    bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                }
            }
            ActivityThread.Current.DeliverResult(pending.Activity, pending.RequestCode, Result.Ok, new Intent());
        }

        /// <summary>
        /// Types into the places search the app opened, else into the search box of the screen on
        /// top, and lists the places found; a box that finds none tells the app so.
        /// </summary>
        private void Search(string text)
        {
            _places = Google.Places.PlacesHost.Search(text);
            for (var i = 0; i < _places.Count; i++)
            {
                Console.WriteLine($"{i,3} {_places[i].Address}");
            }
            if (_places.Count == 0)
            {
                Console.WriteLine("No places found.");
                if (_pendingSearch == null)
                {
                    SearchBox().Fail(new Android.Gms.Common.Apis.Statuses(Android.Gms.Common.Apis.CommonStatusCodes.Error, "ZERO_RESULTS"));
                }
            }
        }

        /// <summary>Chooses a place the last search listed.</summary>
        private void Choose(int index)
        {
            var place = _places[index];
            if (_pendingSearch is var (activity, requestCode))
            {
                _pendingSearch = null;
                ActivityThread.Current.DeliverResult(activity, requestCode, Result.Ok, Google.Places.Autocomplete.ResultFor(place));
                return;
            }
            SearchBox().SelectPlace(place);
        }

        private static Google.Places.AutocompleteSupportFragment SearchBox()
        {
            var top = ActivityThread.Current.TopActivity ?? throw new InvalidOperationException("No activity is running.");
            return Screens(top).OfType<SupportFragment>().SelectMany(f => new[] { f }.Concat(f.ChildFragmentManager.Fragments))
                       .OfType<Google.Places.AutocompleteSupportFragment>().LastOrDefault()
                   ?? throw new InvalidOperationException("The screen shows no places search.");
        }

        /// <summary>
        /// Draws a stroke on the signature pad of the screen on top.
        /// </summary>
        private void Sign()
        {
            PrintViewsQuietly();
            var pad = _views.OfType<SignaturePad.SignaturePadView>().FirstOrDefault()
                      ?? throw new InvalidOperationException("The screen has no signature pad.");
            var stroke = Enumerable.Range(0, 40).Select(i => new System.Drawing.PointF(20 + i * 12, 120 + (float)(Math.Sin(i / 3.0) * 60))).ToArray();
            pad.AddStroke(stroke);
        }

        /// <summary>
        /// Delivers a push message to the app's messaging service, as Firebase does; a member that
        /// is not a string (an object, a number) is given as its JSON text.
        /// </summary>
        private static void Push(string json)
        {
            var data = System.Text.Json.JsonDocument.Parse(json).RootElement.EnumerateObject()
                .ToDictionary(p => p.Name, p => p.Value.ValueKind == System.Text.Json.JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText());
            Firebase.Messaging.FirebaseMessaging.Deliver(new Firebase.Messaging.RemoteMessage(data));
        }

        /// <summary>
        /// Taps a notification of the app, or one of its buttons: its intent is sent, as the
        /// system does. Without such a notification the ones shown are listed.
        /// </summary>
        private static void Tap(string rest)
        {
            var manager = (NotificationManager)ActivityThread.Current.Application.GetSystemService(Context.NotificationService);
            var words = rest?.Split(' ', StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
            var notification = words.Length == 0
                ? manager.Active.Values.LastOrDefault()
                : manager.Active.GetValueOrDefault(int.Parse(words[0]));
            var intent = words.Length > 1
                ? notification?.Actions.ElementAtOrDefault(int.Parse(words[1])).Value
                : notification?.ContentIntent;
            if (intent == null)
            {
                Console.WriteLine("No such notification or button. The app shows:");
                foreach (var shown in manager.Active)
                {
                    Console.WriteLine($"  {shown.Key} {shown.Value.Title}: {shown.Value.Text}" + string.Concat(shown.Value.Actions.Select((a, i) => $" [{i} {a.Key}]")));
                }
                return;
            }
            intent.Send();
        }

        #endregion
    }
}
