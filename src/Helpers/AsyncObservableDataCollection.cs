using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows.Threading;
using Common.Interfaces.Data;
using Seldavex.MvvmTools.Helpers.Implementations;
using Newtonsoft.Json;

namespace Common.Data.Helpers;

/// <summary>
/// A list of data items bound to a dispatcher, on whose thread it raises its collection changes.
/// It tracks new data as ObservableData does: a change of the list, of one of its properties or
/// inside one of its items marks it as having new data and as modified. In JSON it is an object
/// holding its properties and its items under "Items".
/// </summary>
[JsonObject]
public class AsyncObservableDataCollection<T> : Collection<T>, IObservableData, INotifyCollectionChanged
{
    private const string IndexerName = "Item[]";

    protected bool m_hasNewData;
    protected bool m_isModified;
    protected bool m_isReadOnly;

    public AsyncObservableDataCollection() : this(Dispatcher.CurrentDispatcher)
    {
    }

    public AsyncObservableDataCollection(Dispatcher dispatcher)
    {
        Dispatcher = dispatcher;
    }

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public event PropertyChangedEventHandler PropertyChanged;

    [JsonIgnore]
    public Dispatcher Dispatcher { get; }

    /// <summary>
    /// JSON reads the items straight into the list, without change events; OnItemsDeserialized
    /// then follows them.
    /// </summary>
    [JsonProperty("Items")]
    private List<T> JsonItems => (List<T>)Items;

    [JsonIgnore]
    public virtual bool IsReadOnly
    {
        get { return m_isReadOnly; }
        set { SetProperty(value, ref m_isReadOnly); }
    }

    [JsonIgnore]
    public virtual bool HasData => Count > 0;

    [JsonIgnore]
    public virtual bool HasNewData
    {
        get { return m_hasNewData; }
        set { SetProperty(value, ref m_hasNewData); }
    }

    [JsonIgnore]
    public virtual bool IsModified
    {
        get { return m_isModified; }
        set { SetProperty(value, ref m_isModified); }
    }

    /// <summary>
    /// Copies the properties through the generic clone, then the items, each cloned when it can be.
    /// </summary>
    public virtual object Clone()
    {
        var clone = this.CloneObject();
        foreach (var item in this)
        {
            clone.Add(item is ICloneable cloneable ? (T)cloneable.Clone() : item);
        }
        clone.HasNewData = HasNewData;
        clone.IsModified = IsModified;
        return clone;
    }

    protected bool SetProperty<TValue>(TValue value, ref TValue field, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<TValue>.Default.Equals(field, value))
            return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        if (!ObservableData.IsStateProperty(propertyName))
        {
            HasNewData = true;
            IsModified = true;
        }
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        Follow(item, true);
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
    }

    protected override void RemoveItem(int index)
    {
        var item = this[index];
        base.RemoveItem(index);
        Follow(item, false);
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
    }

    protected override void SetItem(int index, T item)
    {
        var oldItem = this[index];
        base.SetItem(index, item);
        Follow(oldItem, false);
        Follow(item, true);
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, oldItem, index));
    }

    protected override void ClearItems()
    {
        foreach (var item in this)
        {
            Follow(item, false);
        }
        base.ClearItems();
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    private void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
    {
        if (Dispatcher != null && !Dispatcher.CheckAccess())
        {
            Dispatcher.Invoke(new Action<NotifyCollectionChangedEventArgs>(OnCollectionChanged), args);
            return;
        }
        OnPropertyChanged(nameof(Count));
        OnPropertyChanged(IndexerName);
        OnPropertyChanged(nameof(HasData));
        CollectionChanged?.Invoke(this, args);
    }

    private void Follow(T item, bool follow)
    {
        if (item is not INotifyPropertyChanged notifier)
            return;
        notifier.PropertyChanged -= OnItemPropertyChanged;
        if (follow)
            notifier.PropertyChanged += OnItemPropertyChanged;
    }

    /// <summary>
    /// A change inside an item is a change of the list's content.
    /// </summary>
    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (!ObservableData.IsStateProperty(args.PropertyName))
            OnPropertyChanged(IndexerName);
    }

    [OnDeserialized]
    private void OnItemsDeserialized(StreamingContext context)
    {
        foreach (var item in this)
        {
            Follow(item, true);
        }
    }
}
