using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Common.Interfaces.Data;
using Seldavex.MvvmTools.Helpers.Implementations;
using Newtonsoft.Json;

namespace Common.Data.Helpers;

/// <summary>
/// Any property change other than the four flag properties marks the object as having new data and
/// as modified.
/// </summary>
public class ObservableData : PropertyChangeHelper, IObservableData
{
    /// <summary>
    /// Objects start out as holding data.
    /// </summary>
    protected bool m_hasData = true;
    protected bool m_hasNewData;
    protected bool m_isModified;
    protected bool m_isReadOnly;

    /// <summary>   
    /// Gets or sets a value indicating whether this object is read only. 
    /// </summary>
    /// <value>true if this object is read only, false if not. </value>
    [JsonIgnore]
    public virtual bool IsReadOnly
    {
        get { return m_isReadOnly; }
        set { SetProperty( value, ref m_isReadOnly ); }
    }

    [JsonIgnore]
    [XmlIgnore]
    public virtual bool HasData
    {
        get { return m_hasData; }

       protected set
        {
            SetProperty( value, ref m_hasData );
        }
    }

    [JsonIgnore]
    public virtual bool HasNewData
    {
        get { return m_hasNewData; }

        set
        {
            SetProperty( value, ref m_hasNewData );
        }
    }

    /// <summary>   
    /// Gets or sets a value indicating whether this object is modified. 
    /// </summary>
    /// <value>true if this object is modified, false if not. </value>
    [JsonIgnore]
    public virtual bool IsModified
    {
        get { return m_isModified; }

        set
        {
            SetProperty( value, ref m_isModified );
        }
    }

    protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        // Excluding the flags stops their own change events from setting them again. Without it,
        // setting HasNewData would recurse, and clearing IsModified would immediately undo itself.
        if ( (propertyName != nameof(HasData)) && (propertyName != nameof(HasNewData)) && (propertyName != nameof(IsModified)) && (propertyName != nameof(IsReadOnly)))
        {
            HasNewData = true;
            IsModified = true;
        }
        base.OnPropertyChanged( propertyName );
    }

    /// <summary>
    /// The four flag properties, whose changes are state rather than data.
    /// </summary>
    internal static bool IsStateProperty(string propertyName)
    {
        return propertyName == nameof(HasData) || propertyName == nameof(HasNewData) || propertyName == nameof(IsModified) || propertyName == nameof(IsReadOnly);
    }

    public virtual object Clone()
    {
        // The flags are copied explicitly so the clone reports the same state. Backup depends on
        // this for its snapshot.
        var clone = (ObservableData?)this.CloneObject();
        clone.IsModified = IsModified;
        clone.HasNewData = HasNewData;
        return clone;
    }
}
