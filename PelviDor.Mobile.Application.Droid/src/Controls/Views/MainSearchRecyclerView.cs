/*
 * A RecyclerView bound through MvvmCross whose layout constructors hand the base class a fresh
 * MainSearchRecyclerViewAdapter, so items are shown through that adapter.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using PelviDor.Mobile.Application.Droid.Controls.Adapters;
using MvvmCross.Droid.Support.V7.RecyclerView;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Views
{
	public class MainSearchRecyclerView : MvxRecyclerView
	{
		/// <summary>
		/// Used by the runtime to wrap an existing Java object; unlike the other constructors it
		/// passes no adapter to the base.
		/// </summary>
		protected MainSearchRecyclerView(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}
		/// <summary>
		/// Layout inflation entry point; forwards with a default style of 0.
		/// </summary>
		public MainSearchRecyclerView(Context context, IAttributeSet attrs)
			: this(context, attrs, 0)
		{
		}
		public MainSearchRecyclerView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle, new MainSearchRecyclerViewAdapter())
		{
		}
	}
}
