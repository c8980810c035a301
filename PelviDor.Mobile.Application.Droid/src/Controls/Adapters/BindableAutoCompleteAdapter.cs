/*
 * Backs an auto-complete list with two string arrays: AllItems is the full source and MatchItems
 * is what the list currently shows. Count, GetItem and GetView all read MatchItems. The nested
 * filter builds its results on the current top activity's UI thread. It matches AllItems against
 * the typed text, stores the matches in MatchItems and fills the FilterResults. PublishResults
 * then notifies the adapter, also on the UI thread, so the list redraws from the new MatchItems.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Droid.Text.Style;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    public class BindableAutoCompleteAdapter : ArrayAdapter
    {
        LayoutInflater inflater;
        Filter filter;
        /// <summary>
        /// Searched on every filter pass; the filter reads this array but never writes it.
        /// </summary>
        public string[] AllItems;
        /// <summary>
        /// Replaced by each filter pass with a new array, so positions passed to GetItem and
        /// GetView refer to this subset, not to AllItems.
        /// </summary>
        public string[] MatchItems;

        /// <summary>
        /// Both arrays start as the same items, so every item shows until the first filter pass.
        /// </summary>
        public BindableAutoCompleteAdapter(Activity context, int txtViewResourceId, string[] items) : base(context, txtViewResourceId, items)
        {
            inflater = context.LayoutInflater;
            filter = new CustomFilter(this);
            AllItems = items;
            MatchItems = items;
        }

        /// <summary>
        /// Reports the match count, not the base ArrayAdapter's item count, so the list only asks
        /// for positions inside MatchItems.
        /// </summary>
        public override int Count => MatchItems.Length;

        public override Java.Lang.Object GetItem(int position)
        {
            // Wraps the managed string in a Java string because the Java-side adapter API returns
            // Java objects.
            return new Java.Lang.String(MatchItems[position]);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var myView = convertView;
            // Reuses a recycled row when one is given and inflates the popup item layout only when
            // none is available.
            if (myView == null)
            {
                myView = inflater.Inflate(Resource.Layout.listitem_button_popup_item, null);
            }

            myView.FindViewById<TextView>(Resource.Id.TextView_ItemList_Item).Text = MatchItems[position];
            // Forces each row to reserve at least three lines of text, even for short items.
            myView.FindViewById<TextView>(Resource.Id.TextView_ItemList_Item).SetMinLines(3);

            return myView;
        }

        public override Filter Filter => filter;

        private class CustomFilter : Filter
        {
            private BindableAutoCompleteAdapter customAdapter;

            public CustomFilter(BindableAutoCompleteAdapter adapter)
            {
                customAdapter = adapter;
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                try
                {
                    var results = new FilterResults();
                    // Resolves the current top activity through MvvmCross IoC and runs GetResults
                    // on its UI thread, which fills this results object.
                    Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() => GetResults(constraint, results));
                    return results;
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("CustomFilter_PerformFiltering_Exception: {0}", ex.Message);
                    throw;
                }
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                // Redraws on the UI thread, because the adapter's data changes are published from
                // the filter's callback.
                Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() => customAdapter.NotifyDataSetChanged());
            }

            private void GetResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                try
                {
                    // A null constraint leaves both MatchItems and the results untouched.
                    if (constraint != null)
                    {
                        var searchFor = constraint.ToString();
                        List<String> subItemList = new List<string>();
                        var itemList = customAdapter.AllItems;
                        // Uses a culture-sensitive, case-sensitive substring match and skips null
                        // entries. For example, with items "Alpha" and "Beta", the text "ta" keeps
                        // only "Beta".
                        var fillSpace = from i in itemList
                                        where i != null && (i.IndexOf(searchFor) >= 0)
                                        select i;

                        // When nothing matches, every item is shown instead of an empty list. For
                        // example, the text "x" on "Alpha" and "Beta" yields both items.
                        if ((fillSpace != null && !fillSpace.Any()))
                        {
                            if (itemList != null)
                            {
                                subItemList.AddRange(itemList);
                            }
                        }
                        else
                        {
                            subItemList.AddRange(fillSpace);
                        }

                        // MatchItems is swapped before the results are built, so Count and GetView
                        // already see the new subset when the adapter is notified.
                        customAdapter.MatchItems = subItemList.ToArray();

                        // Mirrors the match list as Java strings, keeping results.Values and
                        // results.Count the same length as MatchItems.
                        var resultObjects = new Java.Lang.Object[subItemList.Count];
                        for (int i = 0; i < subItemList.Count; i++)
                        {
                            resultObjects[i] = new Java.Lang.String(subItemList[i]);
                        }

                        results.Values = resultObjects;
                        results.Count = subItemList.Count;
                    }
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine("CustomFilter_PerformFiltering_Exception: {0}", ex.Message);
                    throw;
                }
            }
        }
    }
}
