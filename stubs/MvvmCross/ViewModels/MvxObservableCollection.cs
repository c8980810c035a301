// Replacement for MvvmCross written for this project: an observable collection with range
// operations that raise one notification each.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace MvvmCross.ViewModels
{
    public class MvxObservableCollection<T> : ObservableCollection<T>
    {
        private int _suppressEvents;

        public MvxObservableCollection()
        {
        }

        public MvxObservableCollection(IEnumerable<T> items)
            : base(items)
        {
        }

        /// <summary>
        /// While the returned object is not disposed, no change is notified; disposing it raises
        /// one Reset.
        /// </summary>
        public IDisposable SuppressEvents()
        {
            _suppressEvents++;
            return new Resumer(this);
        }

        protected bool EventsAreSuppressed => _suppressEvents > 0;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!EventsAreSuppressed)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!EventsAreSuppressed)
            {
                base.OnPropertyChanged(e);
            }
        }

        /// <summary>
        /// Here the added items are announced only by the single Reset that disposing the
        /// suppression raises, together with Count and Item[] changes; MvvmCross's AddRange instead
        /// raises an Add notification that carries the new items and the index of the first one.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            using (SuppressEvents())
            {
                foreach (var item in items)
                {
                    Add(item);
                }
            }
        }

        public void RemoveRange(IEnumerable<T> items)
        {
            RemoveItems(items);
        }

        public void RemoveItems(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            using (SuppressEvents())
            {
                foreach (var item in items.ToList())
                {
                    Remove(item);
                }
            }
        }

        public void RemoveRange(int start, int count)
        {
            using (SuppressEvents())
            {
                for (var i = 0; i < count; i++)
                {
                    RemoveAt(start);
                }
            }
        }

        public void ReplaceWith(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            using (SuppressEvents())
            {
                Clear();
                foreach (var item in items)
                {
                    Add(item);
                }
            }
        }

        public void ReplaceRange(IEnumerable<T> items, int firstIndex, int oldSize)
        {
            using (SuppressEvents())
            {
                for (var i = 0; i < oldSize; i++)
                {
                    RemoveAt(firstIndex);
                }

                var index = firstIndex;
                foreach (var item in items)
                {
                    Insert(index++, item);
                }
            }
        }

        public void SwitchTo(IEnumerable<T> items)
        {
            var list = items.ToList();
            using (SuppressEvents())
            {
                foreach (var old in this.Except(list).ToList())
                {
                    Remove(old);
                }

                foreach (var item in list.Except(this).ToList())
                {
                    Add(item);
                }
            }
        }

        private void ResumeEvents()
        {
            if (--_suppressEvents > 0)
            {
                return;
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private sealed class Resumer : IDisposable
        {
            private MvxObservableCollection<T> _owner;

            public Resumer(MvxObservableCollection<T> owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                _owner?.ResumeEvents();
                _owner = null;
            }
        }
    }
}
