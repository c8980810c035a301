// JalvaNex.Libraries.Droid, written for this project from its callers: a selectable recycler view
// whose rows the user drags to another place; each row a drag passes moves its item in the bound
// list.
using System;
using System.Collections;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Util;

namespace JalvaNex.Libraries.Droid.Support.V7.Components.Controls
{
    public class DragSortSelectableRecyclerView : SelectableRecyclerView
    {
        public DragSortSelectableRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            new ItemTouchHelper(new DragSortCallback(this)).AttachToRecyclerView(this);
        }

        protected DragSortSelectableRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Rows are dragged up and down (a long press starts the drag); none is swiped away.
        /// </summary>
        private sealed class DragSortCallback : ItemTouchHelper.SimpleCallback
        {
            private readonly DragSortSelectableRecyclerView _list;

            public DragSortCallback(DragSortSelectableRecyclerView list) : base(ItemTouchHelper.Up | ItemTouchHelper.Down, 0)
            {
                _list = list;
            }

            /// <summary>
            /// The dragged row passed the target row: its item takes the target's place in the list.
            /// </summary>
            public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
            {
                if (!(_list.ItemsSource is IList items))
                {
                    return false;
                }

                var from = viewHolder.AdapterPosition;
                var to = target.AdapterPosition;
                var item = items[from];
                items.RemoveAt(from);
                items.Insert(to, item);
                return true;
            }

            public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
            {
            }
        }
    }
}
