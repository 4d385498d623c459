// Stand-in for the Seldavex.MvvmTools toolkit: only the members Common.Data calls.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Seldavex.MvvmTools.Collections
{
    public class CollectionElementPropertyObserver<T> : IDisposable where T : class
    {
        private readonly IEnumerable<T> m_collection;
        private readonly PropertyChangedEventHandler m_handler;
        private readonly List<T> m_items = new List<T>();

        public CollectionElementPropertyObserver(IEnumerable<T> collection, PropertyChangedEventHandler handler)
        {
            m_collection = collection;
            m_handler = handler;
            AddAll();
            if (m_collection is INotifyCollectionChanged notifier)
            {
                notifier.CollectionChanged += OnCollectionChanged;
            }
        }

        public void Dispose()
        {
            if (m_collection is INotifyCollectionChanged notifier)
            {
                notifier.CollectionChanged -= OnCollectionChanged;
            }
            RemoveAll();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                RemoveAll();
                AddAll();
                return;
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    Remove(item as T);
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    Add(item as T);
                }
            }
        }

        private void AddAll()
        {
            foreach (var item in m_collection)
            {
                Add(item);
            }
        }

        private void RemoveAll()
        {
            foreach (var item in m_items)
            {
                ((INotifyPropertyChanged)item).PropertyChanged -= m_handler;
            }
            m_items.Clear();
        }

        private void Add(T item)
        {
            if (item is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged += m_handler;
                m_items.Add(item);
            }
        }

        private void Remove(T item)
        {
            if (item is INotifyPropertyChanged notifier && m_items.Remove(item))
            {
                notifier.PropertyChanged -= m_handler;
            }
        }
    }
}
