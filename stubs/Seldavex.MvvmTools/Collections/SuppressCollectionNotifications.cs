// Stand-in for the Seldavex.MvvmTools toolkit: only the members Common.Data calls.
using System;
using System.Collections.Specialized;

namespace Seldavex.MvvmTools.Collections
{
    public sealed class SuppressCollectionNotifications : IDisposable
    {
        private readonly ISuppressibleCollection m_collection;
        private readonly bool m_raiseResetOnDispose;

        public SuppressCollectionNotifications(INotifyCollectionChanged collection, bool raiseResetOnDispose)
        {
            m_collection = collection as ISuppressibleCollection;
            m_raiseResetOnDispose = raiseResetOnDispose;
            if (m_collection != null)
            {
                m_collection.SuppressNotifications = true;
            }
        }

        public void Dispose()
        {
            if (m_collection == null)
            {
                return;
            }
            m_collection.SuppressNotifications = false;
            if (m_raiseResetOnDispose)
            {
                m_collection.RaiseReset();
            }
        }
    }
}
