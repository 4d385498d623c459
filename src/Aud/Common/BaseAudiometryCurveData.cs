/*
 * Holds the test conditions of one audiometry curve on top of an observable collection of points
 * of type T. The conditions are ear side, signal type, pulsed flag, audio mode, aided flag,
 * transducer and a comment. Every setter goes through SetProperty and is silently ignored while
 * IsReadOnly is true. SetClone copies these conditions onto another curve, and derived curves
 * override it to add their own fields.
 */
using System.Windows.Threading;
using Common.Data.Helpers;
using Common.Interfaces.Core.Session;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Newtonsoft.Json;

namespace Common.Data.Aud.Common
{
    /// <summary>
    /// Base audiometry data. 
    /// Contain information about test condition.
    /// </summary>
    [JsonObject]
    public class BaseAudiometryCurveData<T> : AsyncObservableDataCollection<T>, IBaseAudiometryCurveData
        where T : class, IData
    {
        #region Variables.

        protected SignalType m_signal;
        protected bool m_isPulsed;

        protected string m_comment;
        protected bool m_isAided;

        private TransducerData m_transducerData;

        /// <summary>
        /// Defaults are no ear side and FIELD mode until they are set.
        /// </summary>
        protected Earside m_earside = Earside.NONE;
        protected AudioMode m_audioMode = AudioMode.FIELD;

        #endregion

        public BaseAudiometryCurveData()
        {
        }

        /// <summary>
        /// Hands the Dispatcher to the base collection. The constructor is internal, so only this
        /// assembly creates curves bound to a dispatcher.
        /// </summary>
        internal BaseAudiometryCurveData(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        #region Public properties.

        public Earside Earside
        {
            get { return m_earside; }

            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_earside);
            }
        }

        public SignalType Signal
        {
            get { return m_signal; }

            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_signal);
            }
        }

        public bool IsPulsed
        {
            get { return m_isPulsed; }

            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_isPulsed);
            }
        }

        public AudioMode AudioMode
        {
            get { return m_audioMode; }

            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_audioMode);
            }
        }

        public bool IsAided
        {
            get { return m_isAided; }

            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_isAided);
            }
        }

        public TransducerData TransducerData
        {
            get { return m_transducerData; }
            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_transducerData);
            }
        }

        #region ICurveDataComment.

        public string Comment
        {
            get { return m_comment; }
            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_comment);
            }
        }

        #endregion

        #endregion



        #region Private methods.

        /// <summary>
        /// Copies the conditions through the clone's public setters, so a clone that is already
        /// read-only keeps its own values. The transducer reference is shared rather than copied.
        /// string.Clone returns the same string instance. The points themselves are not copied
        /// here.
        /// </summary>
        protected virtual void SetClone(BaseAudiometryCurveData<T> clone)
        {
            clone.TransducerData = m_transducerData;
            clone.Comment = (string)Comment?.Clone();

            clone.Earside = Earside;
            clone.AudioMode = AudioMode;
            clone.Signal = Signal;
            clone.IsPulsed = IsPulsed;
            clone.IsAided = IsAided;
        }

        #endregion
    }
}
