// Host example written for this project: the views of the screen on top as a person sees them (the
// bound views, the views the app's code finds by id, lists with their rows, pagers, maps) and what a
// person does with them (click, type, tap a row, swipe a pager, check a box, choose a spinner item,
// slide a seek bar).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding;
using RecyclerView = Android.Support.V7.Widget.RecyclerView;
using SupportFragment = Android.Support.V4.App.Fragment;
using ViewPager = Android.Support.V4.View.ViewPager;

namespace AndroidHost
{
    internal sealed partial class Host
    {
        private List<View> _views = new List<View>();

        /// <summary>
        /// Lists the views of the screen on top (its activity, its visible fragments, open dialogs),
        /// numbered for the actions: bound views, views with an id, lists with one line a row and,
        /// under a row, the views a person acts on in it, numbered list.row.n.
        /// </summary>
        private void PrintViews()
        {
            var top = ActivityThread.Current.TopActivity ?? throw new InvalidOperationException("No activity is running.");
            _views = new List<View>();
            // The activity's content, the views of the visible fragments (but a pager's pages, which
            // it shows itself), the open dialogs.
            var roots = new[] { top.ContentView }
                .Concat(Screens(top).OfType<SupportFragment>().Select(f => f.View).Where(v => v != null && !(v.Parent is ViewPager)))
                .Concat(Dialog.Open.Where(d => d.IsShowing).Select(d => d.ContentView))
                .Where(v => v != null)
                .Distinct();
            var listed = new HashSet<View>();
            foreach (var root in roots)
            {
                Collect(root, 0, listed);
            }
        }

        private void Collect(View view, int depth, HashSet<View> listed)
        {
            if (view.Visibility != ViewStates.Visible || !listed.Add(view))
            {
                return;
            }
            var shown = MvxViewBinder.BindingText(view) != null || view.Id > 0 || IsList(view);
            if (shown)
            {
                _views.Add(view);
                Console.WriteLine($"{_views.Count - 1,3} {new string(' ', depth * 2)}{Describe(view)}");
                depth++;
            }
            var rows = Rows(view);
            if (rows != null)
            {
                for (var i = 0; i < rows.Count; i++)
                {
                    if (rows[i].Visibility != ViewStates.Visible)
                    {
                        continue;
                    }
                    Console.WriteLine($"    {new string(' ', depth * 2)}[{i}] {string.Join(" | ", Texts(rows[i]))}");
                    var inRow = RowViews(rows[i]).ToList();
                    for (var k = 0; k < inRow.Count; k++)
                    {
                        Console.WriteLine($"    {new string(' ', depth * 2 + 4)}{_views.Count - 1}.{i}.{k} {Describe(inRow[k])}");
                    }
                }
                return;
            }
            if (view is ViewGroup group)
            {
                // A pager shows its current page only.
                var pager = view as ViewPager;
                foreach (var child in group.ChildViews.Where(c => pager?.CurrentPageObject == null || pager.Adapter.IsViewFromObject(c, pager.CurrentPageObject)))
                {
                    Collect(child, depth, listed);
                }
            }
        }

        private static bool IsList(View view) => view is RecyclerView || view is AdapterView || view is ViewPager || view is Android.Gms.Maps.MapView;

        /// <summary>The rows a list shows (null for a view that is not a list).</summary>
        private static List<View> Rows(View view)
        {
            switch (view)
            {
                case RecyclerView recycler:
                    return recycler.ViewHolders.Select(h => h.ItemView).ToList();
                case AdapterView list:
                    return list.ChildViews.ToList();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The visible views of a list's row that a person acts on (text fields, check boxes and
        /// switches, spinners, buttons, any other view that takes a tap), but those of lists inside it.
        /// </summary>
        private static IEnumerable<View> RowViews(View row)
        {
            foreach (var child in (row as ViewGroup)?.ChildViews ?? Enumerable.Empty<View>())
            {
                if (child.Visibility != ViewStates.Visible)
                {
                    continue;
                }
                if (child is EditText || child is Button || child is AbsSpinner || child.HasOnClickListeners)
                {
                    yield return child;
                }
                else if (!IsList(child))
                {
                    foreach (var inner in RowViews(child))
                    {
                        yield return inner;
                    }
                }
            }
        }

        /// <summary>The texts a view shows, its own and its children's.</summary>
        private static IEnumerable<string> Texts(View view)
        {
            if (view.Visibility != ViewStates.Visible)
            {
                yield break;
            }
            if (view is TextView text && !string.IsNullOrEmpty(text.Text))
            {
                yield return view is CompoundButton box ? (box.Checked ? "[x] " : "[ ] ") + text.Text : text.Text;
            }
            if (view is ViewGroup group)
            {
                foreach (var child in group.ChildViews.SelectMany(Texts))
                {
                    yield return child;
                }
            }
        }

        /// <summary>One line for a view: its class, id name and what it shows (a text field's error too).</summary>
        private static string Describe(View view)
        {
            var line = view.GetType().Name + (view.Id > 0 ? " " + Reflection.IdName(view.Id) : string.Empty);
            switch (view)
            {
                case CompoundButton box:
                    line += (box.Checked ? " [x]" : " [ ]") + $" \"{box.Text}\"";
                    break;
                case EditText edit:
                    line += $" \"{edit.Text}\"" + (string.IsNullOrEmpty(edit.Text) && !string.IsNullOrEmpty(edit.Hint) ? $" (hint \"{edit.Hint}\")" : string.Empty)
                            + (edit.Error != null ? $" (error \"{edit.Error}\")" : string.Empty);
                    break;
                case TextView text when !string.IsNullOrEmpty(text.Text):
                    line += $" \"{text.Text}\"";
                    break;
                case RecyclerView recycler:
                    line += $" {recycler.ViewHolders.Count} row(s)";
                    break;
                case Spinner spinner:
                    line += $" {spinner.Count} item(s), chosen {spinner.SelectedItemPosition}" + (spinner.SelectedView != null ? $" \"{string.Join(" ", Texts(spinner.SelectedView))}\"" : string.Empty);
                    break;
                case AdapterView list:
                    line += $" {list.Count} row(s)";
                    break;
                case ViewPager pager:
                    line += $" page {pager.CurrentItem} of {pager.Adapter?.Count ?? 0}";
                    break;
                case Android.Gms.Maps.MapView map:
                    line += $" {map.Map.Markers.Count} marker(s)" + string.Concat(map.Map.Markers.Select((m, i) => $" [{i}] {m.Title}"));
                    break;
                case ImageView image when image.Bitmap != null:
                    line += $" (picture {image.Bitmap.Width}x{image.Bitmap.Height})";
                    break;
                case Android.Gms.Maps.StreetViewPanoramaView street:
                    line += $" {street.Panorama.Location?.Position?.ToString() ?? "(no position)"}";
                    break;
                case SeekBar seekBar:
                    line += $" {seekBar.Progress} of {seekBar.Max}";
                    break;
                case NumberPicker picker:
                    line += $" {picker.Value} of {picker.MinValue}..{picker.MaxValue}";
                    break;
                case SignaturePad.SignaturePadView pad:
                    line += pad.IsBlank ? " (blank)" : " (signed)";
                    break;
                case ViewGroup group when MvxViewBinder.BindingText(view) != null && Texts(group).Any():
                    line += " \"" + string.Join(" | ", Texts(group)) + "\"";
                    break;
            }
            if (!view.Enabled)
            {
                line += " (disabled)";
            }
            return line;
        }

        /// <summary>
        /// A view by its number in the "views" listing of the screen as it is now, or by its id name
        /// or text; list.row.n is view n of a list's row (the list by its number or id name).
        /// </summary>
        private View View(string key)
        {
            PrintViewsQuietly();
            var inRow = key.Split('.');
            if (inRow.Length == 3 && int.TryParse(inRow[1], out var row) && int.TryParse(inRow[2], out var inRowIndex))
            {
                var rows = Rows(View(inRow[0])) ?? throw new ArgumentException($"{inRow[0]} is not a list.");
                return RowViews(rows.ElementAtOrDefault(row) ?? throw new ArgumentException($"No row {row} in {inRow[0]}."))
                           .ElementAtOrDefault(inRowIndex) ?? throw new ArgumentException($"No view {key} on the screen; type views.");
            }
            if (int.TryParse(key, out var index))
            {
                return index >= 0 && index < _views.Count ? _views[index] : throw new ArgumentException($"No view {key} on the screen; type views.");
            }
            return _views.FirstOrDefault(v => v.Id > 0 && Reflection.IdName(v.Id) == key)
                   ?? _views.FirstOrDefault(v => v is TextView t && t.Text == key)
                   ?? throw new ArgumentException($"No view {key} on the screen; type views.");
        }

        private void PrintViewsQuietly()
        {
            var output = Console.Out;
            Console.SetOut(TextWriter.Null);
            try
            {
                PrintViews();
            }
            finally
            {
                Console.SetOut(output);
            }
        }

        /// <summary>"type view text": the text goes into the view (or the edit text inside it).</summary>
        private void TypeInto(string text)
        {
            var typed = (text ?? string.Empty).Split(' ', 2);
            var view = View(typed[0]);
            var edit = view as TextView ?? Descendants(view).OfType<EditText>().FirstOrDefault()
                       ?? throw new ArgumentException($"{typed[0]} takes no text.");
            edit.RequestFocus();
            edit.Text = typed.Length > 1 ? typed[1] : string.Empty;
        }

        /// <summary>"item list n": taps row n of a list, chooses item n of a spinner, taps marker n of a map.</summary>
        private void Item(string text)
        {
            var parts = (text ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var view = View(parts[0]);
            var index = int.Parse(parts[1]);
            switch (view)
            {
                case AbsSpinner spinner:
                    spinner.SetSelection(index);
                    break;
                case AdapterView list:
                    list.PerformItemClick(list.GetChildAt(index), index, list.GetItemIdAtPosition(index));
                    break;
                case RecyclerView recycler:
                    recycler.ViewHolders[index].ItemView.PerformClick();
                    break;
                case Android.Gms.Maps.MapView map:
                    map.Map.ClickMarker(map.Map.Markers[index]);
                    break;
                default:
                    throw new ArgumentException($"{parts[0]} is not a list.");
            }
        }

        /// <summary>"swipe pager n": the pager shows page n, as a person swipes to it.</summary>
        private void Swipe(string text)
        {
            var parts = (text ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var pager = View(parts[0]) as ViewPager ?? throw new ArgumentException($"{parts[0]} is not a pager.");
            pager.SetCurrentItem(int.Parse(parts[1]), true);
        }

        /// <summary>
        /// "drag list from to": drags row from to row to, as a person does on a list sorted by drag:
        /// the list's touch helper reports each row the dragged one passes.
        /// </summary>
        private void Drag(string text)
        {
            var parts = (text ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var list = View(parts[0]) as RecyclerView ?? throw new ArgumentException($"{parts[0]} is not a list.");
            var helper = Enumerable.Range(0, list.ItemDecorationCount).Select(list.GetItemDecorationAt).OfType<Android.Support.V7.Widget.Helper.ItemTouchHelper>().FirstOrDefault()
                         ?? throw new ArgumentException($"{parts[0]} is not sorted by drag.");
            var from = int.Parse(parts[1]);
            var to = int.Parse(parts[2]);
            for (var step = Math.Sign(to - from); from != to; from += step)
            {
                helper.Move(from, from + step);
            }
        }

        /// <summary>"check box [on|off]": ticks the box (or sets it).</summary>
        private void Check(string text)
        {
            var parts = (text ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var view = View(parts[0]);
            var box = view as CompoundButton ?? Descendants(view).OfType<CompoundButton>().FirstOrDefault()
                      ?? throw new ArgumentException($"{parts[0]} is not a check box.");
            box.Checked = parts.Length > 1 ? parts[1] == "on" : !box.Checked;
        }

        /// <summary>
        /// "slide seekbar value": drags the slider's thumb to the value, as a person does: the seek
        /// bar tells its listeners of the touch and of the change as the user's. A number picker's
        /// wheel is turned to the value (within its limits).
        /// </summary>
        private void Slide(string text)
        {
            var parts = (text ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var view = View(parts[0]);
            if (view is NumberPicker picker)
            {
                picker.Value = int.Parse(parts[1]);
                return;
            }
            var seekBar = view as SeekBar ?? throw new ArgumentException($"{parts[0]} is not a slider.");
            seekBar.Slide(int.Parse(parts[1]));
        }

        private static IEnumerable<View> Descendants(View view)
        {
            if (view is ViewGroup group)
            {
                foreach (var child in group.ChildViews)
                {
                    yield return child;
                    foreach (var descendant in Descendants(child))
                    {
                        yield return descendant;
                    }
                }
            }
        }
    }
}
