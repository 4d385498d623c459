/*
 * Describes the transducer used for a measurement: the transducer object, its type, its serial and
 * its calibration date. Each of these raises PropertyChanged through SetProperty. One constructor
 * reads the serial and calibration date from the transducer's calibration for a given ear; the
 * other takes them as arguments. Type is a stored copy that the Transducer setter refreshes, while
 * IsType and IsSubType query the transducer itself.
 */
using System;
using Common.Data.Helpers;
using Common.Interfaces.Core.Aud;
using Common.Interfaces.Enums;
using Seldavex.MvvmTools.Helpers.Implementations;
using Newtonsoft.Json;

namespace Common.Data.Aud.Common
{
    /// <summary>
    /// Information about transducer.
    /// </summary>
    public class TransducerData : PropertyChangeHelper
    {

        #region Variables.

        private ITransducer m_transducer;
        private DateTime? m_calibrationDate;
        private string m_serial;

        private TransducerType m_type;

        #endregion

        #region Constructors.

        public TransducerData()
        {
        }

        /// <summary>
        /// Serial and date come from the calibration for this ear. Both stay null when the
        /// transducer or its Calibration is null.
        /// </summary>
        public TransducerData(ITransducer transducer, Earside earside)
        {
            m_transducer = transducer;

            if (transducer != null)
            {
                m_calibrationDate = transducer.Calibration?.GetTime(earside);
                m_serial = transducer.Calibration?.GetSerial(earside);
                m_type = m_transducer.Type;
            }

        }

        public TransducerData(ITransducer transducer, string serial = null, DateTime? calibrationTime = null)
        {
            m_transducer = transducer;

            m_serial = serial;
            m_calibrationDate = calibrationTime;

            if (transducer != null)
            {
                m_type = m_transducer.Type;
            }
        }

        #endregion

        #region Public properties.

        public ITransducer Transducer
        {
            get { return m_transducer; }

            set
            {
                // Type is updated only when the reference actually changes and the new transducer
                // reports a known type. Setting null, or a transducer of Unknown type, keeps the
                // previous Type.
                if (SetProperty(value, ref m_transducer)
                    && m_transducer != null && m_transducer.Type != TransducerType.Unknown)
                    Type = m_transducer.Type;
            }
        }

        public string Serial
        {
            get { return m_serial; }
            set { SetProperty(value, ref m_serial); }
        }

        public DateTime? CalibrationDate
        {
            get { return m_calibrationDate; }
            set { SetProperty(value, ref m_calibrationDate); }
        }

        public TransducerType Type
        {
            get { return m_type; }

            set { SetProperty(value, ref m_type); }
        }

        #endregion

        #region Public methods.

        /// <summary>
        /// Checks the live transducer, not the stored Type. It therefore returns false when
        /// Transducer is null, even if Type matches.
        /// </summary>
        public bool IsType(TransducerType type)
        {
            return m_transducer?.Type == type;
        }

        public bool IsSubType(TransducerSubType subType)
        {
            return m_transducer?.SubType == subType;
        }

        #endregion
    }
}
