// JalvaNex.Libraries.Droid, written for this project from its callers: a view pager whose pages are
// the fragments of its adapter's items.
using System;
using System.Collections;
using Android.Content;
using Android.Runtime;
using Android.Util;
using JalvaNex.Libraries.Droid.Support.V4.Components.Adapters;
using MvvmCross.Binding.Extensions;

namespace JalvaNex.Libraries.Droid.Support.V4.Components.Controls
{
    public class FragmentViewPager : Android.Support.V4.View.ViewPager
    {
        public FragmentViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            PageSelected += (sender, e) => CurrentPageChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Told when the page shown changes: a page the user turns to, or the first page of new items.</summary>
        public event EventHandler CurrentPageChanged;

        protected FragmentViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        private IEnumerable _itemsSource;

        /// <summary>The items of the pages: kept until an adapter is set, and handed to it.</summary>
        public IEnumerable ItemsSource
        {
            get => _itemsSource ?? (Adapter as FragmentViewPagerAdapter)?.ItemsSource ?? (Adapter as FragmentViewPagerStateAdapter)?.ItemsSource;
            set
            {
                _itemsSource = value;
                if (Adapter is FragmentViewPagerAdapter adapter)
                {
                    adapter.ItemsSource = value;
                }
                else if (Adapter is FragmentViewPagerStateAdapter stateAdapter)
                {
                    stateAdapter.ItemsSource = value;
                }

                if (ItemsSource.Count() > 0)
                {
                    CurrentPageChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The pages' adapter; it shows the items given before it.</summary>
        public new Android.Support.V4.View.PagerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                base.Adapter = value;
                if (_itemsSource != null)
                {
                    ItemsSource = _itemsSource;
                }
            }
        }

        /// <summary>The index of the page shown (a page the user turns to is told by PageSelected).</summary>
        public int CurrentPageIndex
        {
            get => CurrentItem;
            set => SetCurrentItem(value, true);
        }

        /// <summary>The item of the page shown.</summary>
        public object CurrentPage
        {
            get => ItemsSource.ElementAt(CurrentItem);
            set
            {
                var index = ItemsSource.GetPosition(value);
                if (index >= 0)
                {
                    SetCurrentItem(index, true);
                }
            }
        }
    }
}
