/*
 * One Stenger measurement: a frequency and a level for each ear. Each setter silently ignores the
 * write while the point is read-only. Otherwise it hands the value to SetProperty, which handles
 * storage and change notification.
 */
using Common.Data.Helpers;

namespace Common.Data.Aud.Stenger;

public class StengerDataPoint : ObservableData {

    private int    m_levelLeft;
    private int    m_levelRight;
    private int    m_frequency;

    public int Frequency {
        get => m_frequency;
        set {
            if(m_isReadOnly) return;
            SetProperty(value, ref m_frequency);
        }
    }

    public int LevelLeft {
        get => m_levelLeft;
        set {
            if(m_isReadOnly) return;
            SetProperty(value, ref m_levelLeft);
        }
    }

    public int LevelRight {
        get => m_levelRight;
        set {
            if(m_isReadOnly) return;
            SetProperty(value, ref m_levelRight);
        }
    }

}
