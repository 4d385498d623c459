/*
 * One timed sample in a tone decay run. It records the time, the level, whether the response
 * button was down and whether the signal was being presented. Each setter ignores writes while the
 * sample is read-only. A setter returns early when the value is unchanged. Otherwise it stores the
 * value and raises PropertyChanged for that property alone.
 */
using Common.Data.Helpers;

namespace Common.Data.Aud.ToneDecay;

public class ToneDecayTimePoint : ObservableData {
    private int  m_time;
    private int  m_level;
    private bool m_isButtonDown;
    private bool m_isSignalPresented;

    public int Time {
        get => m_time;
        set {
            if(m_isReadOnly)
                return;
            if(value == m_time)
                return;
            m_time = value;
            OnPropertyChanged(nameof(Time));
        }
    }

    public int Level {
        get => m_level;
        set {
            if(m_isReadOnly)
                return;
            if(value == m_level)
                return;
            m_level = value;
            OnPropertyChanged(nameof(Level));
        }
    }

    public bool IsButtonDown {
        get => m_isButtonDown;
        set {
            if(m_isReadOnly)
                return;
            if(value == m_isButtonDown)
                return;
            m_isButtonDown = value;
            OnPropertyChanged(nameof(IsButtonDown));
        }
    }

    public bool IsSignalPresented {
        get => m_isSignalPresented;
        set {
            if(m_isReadOnly)
                return;
            if(value == m_isSignalPresented)
                return;
            m_isSignalPresented = value;
            OnPropertyChanged(nameof(IsSignalPresented));
        }
    }
}
