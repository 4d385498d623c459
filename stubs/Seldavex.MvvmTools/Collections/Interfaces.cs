// Stand-in for the Seldavex.MvvmTools toolkit: only the members Common.Data calls.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Seldavex.MvvmTools.Collections.Interfaces
{
    public interface IObservableEnumerable<T> : IEnumerable<T>, INotifyCollectionChanged
    {
    }

    public interface IObservableCollection<T> : IList<T>, IObservableEnumerable<T>, INotifyPropertyChanged
    {
    }
}
