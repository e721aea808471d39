/*
 * Adds bulk edits to the observable collection by writing to the inner Items list, which raises
 * nothing, and then raising one event by hand instead of one per item. Update is different: it
 * merges through the normal per-item Remove, Add and indexer, and matches items with a comparer
 * the caller supplies. Execute gives direct access to the inner list, and its edits raise no
 * events until NotifyReset raises a Reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Valnovik.Mobile.Components
{
    // https://stackoverflow.com/questions/670577/observablecollection-doesnt-support-addrange-method-so-i-get-notified-for-each

    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        public void AddRange(ICollection<T> newItems)
        {
            foreach (T item in newItems)
            {
                this.Items.Add(item);
            }

            // Empty input raises no event. Otherwise the start index is the old count: with 3
            // items and 2 added, Count becomes 5 and the event reports index 3.
            if (newItems.Count > 0)
            {
                this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, newItems.ToList(), Count - newItems.Count));
            }
        }

        public void Replace(ICollection<T> newItems)
        {
            this.Items.Clear();

            foreach (T item in newItems)
            {
                this.Items.Add(item);
            }

            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void NotifyReset()
        {
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void Update(IList<T> items, IEqualityComparer<T> comparer)
        {
            var originalItems = this.Items.ToList();

            foreach (var item in originalItems.Except(items, comparer).ToList())
            {
                base.Remove(item);
            }

            foreach (var item in items.Except(originalItems, comparer).ToList())
            {
                this.Add(item);
            }

            // Intersect and Except are set operations, so duplicates under the comparer collapse
            // into one. Items found in both lists keep their position but take the incoming
            // instance, and each one raises a Replace event.
            var updatedItems = items.Intersect(originalItems, comparer).ToList();

            foreach (var updatedItem in updatedItems)
            {
                int index = this.Items.IndexOf(this.Items.First(m => comparer.Equals(m, updatedItem)));

                this[index] = updatedItem;
            }
        }

        public void Execute(Action<IList<T>> action)
        {
            action.Invoke(this.Items);
        }
    }
}
