using MvvmCross.WeakSubscription;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PelviDor.Mobile.Business.Logic.Common
{
	/// <summary>
	/// Generic group item based on an observable collection of its own 
	/// items (notifies changes on its children).
	/// </summary>
	/// <remarks>
	/// Implements <see cref="Model"/>.
	/// Implements <see cref="IGroupItem"/>.
	/// </remarks>
	public class GroupItem<T> : Model, IGroupItem, IExpandableItem
	{
		/// <summary>
		/// The children changed subscription.
		/// </summary>
		private MvxNotifyPropertyChangedEventSubscription _childChangedSubscription;

		/// <summary>
		/// The icon visibility.
		/// </summary>
		/// <remarks>
		/// Defaults to 'false'.
		/// </remarks>
		/// <value>
		/// A value indicating whether is icon visible or not.
		/// </value>
		public bool IsIconVisible
			=> !Icon.IsNullOrEmpty();

		/// <summary>
		/// The unique identifier.
		/// </summary>
		private readonly string _id;
		/// <summary>
		/// Gets the unique identifier.
		/// </summary>
		/// <value>
		/// The unique identifier.
		/// </value>
		public string Id => _id;

		/// <summary>
		/// The setter always stores a new ObservableCollection, so ChildrenAsObservable is never
		/// null when read through Children.
		/// </summary>
		private IEnumerable _children = new ObservableCollection<T>();

		/// <summary>
		/// Gets or sets the children.
		/// </summary>
		/// <value>
		/// The children.
		/// </value>
		/// <remarks>This shares who elements have notifying bindings with collection types.</remarks>
		public IEnumerable Children
		{
			get
			{
				return _children;
			}
			set
			{
				if (_children != value)
				{
					// The input is copied, and an existing subscription is moved to the new
					// collection, so its changes keep refreshing Counter.
					_children = new ObservableCollection<T>(value as IEnumerable<T>);

					if (_childChangedSubscription != null)
					{
						_childChangedSubscription.Dispose();
						_childChangedSubscription = ChildrenAsObservable.WeakSubscribe(OnChildrenChanged);
					}

					RaisePropertyChanged(() => Children);
				}
			}
		}

		/// <summary>
		/// Counter and the add/remove helpers depend on this cast.
		/// </summary>
		public ObservableCollection<T> ChildrenAsObservable
			=> Children as ObservableCollection<T>;

		/// <summary>
		/// Gets the counter.
		/// </summary>
		/// <value>
		/// The counter as 'ChildrenAsObservable.Count'
		/// </value>
		public int Counter
			=> ChildrenAsObservable?.Count ?? 0;

		/// <summary>
		/// Gets a value indicating whether is counter visible.
		/// </summary>
		/// <value>
		/// 'true' if 'Counter &gt; 0',
		/// 'false' otherwise.
		/// </value>
		public virtual bool IsCounterVisible
			=> Counter > 0;

		/// <summary>
		/// The icon.
		/// </summary>
		private string _icon;

		/// <summary>
		/// Gets or sets the icon.
		/// </summary>
		/// <value>
		/// The icon.
		/// </value>
		public string Icon
		{
			get
			{
				return _icon;
			}
			set
			{
				if (_icon != value)
				{
					_icon = value;

					RaisePropertyChanged(() => Icon);
				}
			}
		}

		/// <summary>
		/// The visibility.
		/// </summary>
		private bool _isVisible;
		/// <summary>
		/// Gets or sets a value indicating whether is visible.
		/// </summary>
		/// <value>
		/// A value indicating whether is visible or not.
		/// </value>
		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				if (_isVisible != value)
				{
					_isVisible = value;

					RaisePropertyChanged(() => IsVisible);
				}
			}
		}

		/// <summary>
		/// The order.
		/// </summary>
		private int _order;
		/// <summary>
		/// Gets or sets the order the group item is displayed to the user.
		/// </summary>
		/// <value>
		/// The order.
		/// </value>
		public int Order
		{
			get
			{
				return _order;
			}
			set
			{
				if (_order != value)
				{
					_order = value;

					RaisePropertyChanged(() => Order);
				}
			}
		}

		/// <summary>
		/// The title.
		/// </summary>
		private string _title;

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>
		/// The title.
		/// </value>
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				if (_title != value)
				{
					_title = value;

					RaisePropertyChanged(() => Title);
				}
			}
		}

		/// <summary>
		/// The visibility for the whole title label.
		/// </summary>
		private bool _isTitleVisible;
		/// <summary>
		/// Gets or sets a value indicating whether is 'Title' visible.
		/// </summary>
		/// <value>
		/// A value indicating whether is the whole 'Title' label visible or not.
		/// </value>
		public bool IsTitleVisible
		{
			get
			{
				return _isTitleVisible;
			}
			set
			{
				if (_isTitleVisible != value)
				{
					_isTitleVisible = value;

					RaisePropertyChanged(() => IsTitleVisible);
				}
			}
		}

		/// <summary>
		/// The initial expansion state.
		/// </summary>
		private bool _isInitiallyExpanded;
		/// <summary>
		/// Gets or sets a value indicating whether is initially expanded.
		/// </summary>
		/// <value>
		/// The value used for the initial expansion state is the <see cref="IsExpanded"/> property.
		/// </value>
		public bool IsInitiallyExpanded
		{
			get
			{
				return _isInitiallyExpanded;
			}
			set
			{
				if (_isInitiallyExpanded != value)
				{
					_isInitiallyExpanded = value;

					RaisePropertyChanged(() => IsInitiallyExpanded);
				}
			}
		}

		/// <summary>
		/// The expansion state.
		/// </summary>
		private bool _isExpanded;
		/// <summary>
		/// Gets or sets a value indicating whether is expanded.
		/// </summary>
		/// <value>
		/// A value indicating which state is the expansion of the RecyclerView is.
		/// </value>
		public virtual bool IsExpanded
		{
			get
			{
				return _isExpanded;
			}
			set
			{
				if (_isExpanded != value)
				{
					_isExpanded = value;

					// Notify expansion state change.
					RaisePropertyChanged(() => IsExpanded);
				}
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GroupItem&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="title">The title.</param>
		/// <param name="order">The display order position.</param>
		/// <param name="listenChildrenChanges"><c>true</c>, to setup the children 
		/// changes subscription,
		/// <c>false</c> otherwise.</param>
		/// <param name="icon">The code of the icon that must be placed in the left end of the group header.</param>
		public GroupItem(string id, string title,
			 int order = 0, bool listenChildrenChanges = true, string icon = "")
		{
			if (id.IsNullOrEmpty())
			{
				throw new ArgumentException("The parameter 'id' cannot be empty.");
			}

			if (title.IsNullOrEmpty())
			{
				throw new ArgumentException("The parameter 'title' cannot be empty.");
			}

			_id = id;
			_icon = icon;
			_title = title;
			_order = order;

			if (listenChildrenChanges)
			{
				// Setup a children subscription for notify changes on its children.
				_childChangedSubscription = ChildrenAsObservable.WeakSubscribe(OnChildrenChanged);
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GroupItem&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="title">The title.</param>
		/// <param name="collection">The children collection.</param>
		/// <param name="order">The display order position.</param>
		/// <param name="icon">The code of the icon that must be placed in the left end of the group header.</param>
		public GroupItem(string id, string title, IEnumerable<T> collection,
			 int order = 0, string icon = "")
				: this(id, title, order, false, icon)
		{
			// Add children.
			ChildrenAsObservable.SafeAddRange(collection);

			// Setup a children subscription for notify changes on its children.
			_childChangedSubscription = ChildrenAsObservable.WeakSubscribe(OnChildrenChanged);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="GroupItem&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="groupItemToCopy">The group item to copy.</param>
		public GroupItem(GroupItem<T> groupItemToCopy)
			: this(groupItemToCopy.Id, groupItemToCopy.Title,
				   groupItemToCopy.ChildrenAsObservable, groupItemToCopy.Order,
				   groupItemToCopy.Icon)
		{
			IsExpanded = groupItemToCopy.IsExpanded;
			IsInitiallyExpanded = groupItemToCopy.IsInitiallyExpanded;
			IsVisible = groupItemToCopy.IsVisible;
			IsTitleVisible = groupItemToCopy.IsTitleVisible;
		}

		/// <summary>
		/// Removes the child provided.
		/// </summary>
		/// <param name="child">The child.</param>
		public void RemoveChild(T child)
		{
			if (!ChildrenAsObservable.SafeContains(child))
			{
				return;
			}

			// Collection changes are marshalled to the UI thread because bound views observe this
			// collection.
			InvokeOnMainThread(() =>
			{
				// Remove.
				ChildrenAsObservable.Remove(child);
			});
		}

		/// <summary>
		/// Removes the children provided.
		/// </summary>
		/// <param name="children">The children.</param>
		public void RemoveChildren(IEnumerable<T> children)
		{
			// The check is on the current children; a null children argument still throws inside
			// the loop.
			if (ChildrenAsObservable.IsNullOrEmpty())
			{
				return;
			}

			InvokeOnMainThread(() =>
			{
				foreach (T child in children)
				{
					// Remove.
					RemoveChild(child);
				}
			});
		}

		/// <summary>
		/// Adds the child provided.
		/// </summary>
		/// <param name="child">The child.</param>
		public void AddChild(T child)
		{
			// Duplicates are ignored, so each child appears at most once when added through this
			// method.
			if (ChildrenAsObservable.SafeContains(child))
			{
				return;
			}

			InvokeOnMainThread(() =>
			{
				// Add.
				ChildrenAsObservable.Add(child);
			});
		}

		/// <summary>
		/// Raises the Children changed event.
		/// </summary>
		/// <param name="sender">The object which is the publisher of the event.</param>
		/// <param name="e">The event data.</param>
		private void OnChildrenChanged(object sender, PropertyChangedEventArgs e)
		{
			// Counter is notified only while the title is shown, because that is the only place
			// the count is displayed.
			if (IsTitleVisible)
			{
				RaisePropertyChanged(() => Counter);
			}

			RaisePropertyChanged(() => Children);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		protected override void DisposeManagedResources()
		{
			// The weak subscription is disposed so it no longer calls back after the item is
			// released.
			base.DisposeManagedResources();

			// Release.
			_childChangedSubscription?.Dispose();
			_childChangedSubscription = null;
		}
	}
}
