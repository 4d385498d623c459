// Stand-in for the Seldavex.MvvmTools toolkit: only the members Common.Data calls.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using Seldavex.MvvmTools.Collections.Interfaces;

namespace Seldavex.MvvmTools.Collections
{
    internal interface ISuppressibleCollection
    {
        bool SuppressNotifications { get; set; }

        void RaiseReset();
    }

    public class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>, IObservableCollection<T>, ISuppressibleCollection
    {
        public ObservableCollection()
        {
        }

        public ObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        internal bool SuppressNotifications { get; set; }

        bool ISuppressibleCollection.SuppressNotifications
        {
            get => SuppressNotifications;
            set => SuppressNotifications = value;
        }

        internal void RaiseReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void ISuppressibleCollection.RaiseReset() => RaiseReset();

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!SuppressNotifications)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!SuppressNotifications)
            {
                base.OnPropertyChanged(e);
            }
        }
    }

    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        private readonly SynchronizationContext m_context = SynchronizationContext.Current;

        public AsyncObservableCollection()
        {
        }

        public AsyncObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (m_context == null || m_context == SynchronizationContext.Current)
            {
                base.OnCollectionChanged(e);
            }
            else
            {
                m_context.Send(_ => base.OnCollectionChanged(e), null);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (m_context == null || m_context == SynchronizationContext.Current)
            {
                base.OnPropertyChanged(e);
            }
            else
            {
                m_context.Send(_ => base.OnPropertyChanged(e), null);
            }
        }
    }
}
