/*
 * Adds the masking side to the curve conditions: masking ear, masking signal and masking
 * transducer. Like the base properties, these are ignored while the curve is read-only. HaveMasked
 * is derived from the masking ear. SetClone copies the masking fields after the base conditions,
 * but only when the clone is also a masked curve.
 */
using System.Windows.Threading;
using Common.Interfaces.Core.Session;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;
using Newtonsoft.Json;

namespace Common.Data.Aud.Common
{
    public class BaseMaskedAudiometryCurveData<T> : BaseAudiometryCurveData<T>,
            IBaseAudiometryMaskedCurveData
        where T : class, IData
    {
        #region Variables.

        protected SignalType m_maskingSignal;
        protected TransducerData m_maskingTransducerData;

        protected Earside m_maskingEarside = Earside.NONE;

        #endregion

        public BaseMaskedAudiometryCurveData()
        {
        }

        internal BaseMaskedAudiometryCurveData(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        #region Public properties.

        /// <summary>
        /// True whenever a masking ear is set. The protected setter does nothing, so derived
        /// classes can change this value only by overriding the property.
        /// </summary>
        public virtual bool HaveMasked
        {
            get { return m_maskingEarside != Earside.NONE; }
            protected set
            {
            }
        }

        public Earside MaskingEarside
        {
            get { return m_maskingEarside; }

            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_maskingEarside);
            }
        }

        public SignalType MaskingSignal
        {
            get { return m_maskingSignal; }

            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_maskingSignal);
            }
        }

        public TransducerData MaskingTransducerData
        {
            get { return m_maskingTransducerData; }
            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_maskingTransducerData);
            }
        }

        #endregion

        #region Private methods.

        protected override void SetClone(BaseAudiometryCurveData<T> clone)
        {
            base.SetClone(clone);

            // A clone that is only a plain curve receives the base conditions and nothing more.
            if (!(clone is BaseMaskedAudiometryCurveData<T> maskedClone))
                return;

            maskedClone.MaskingEarside = m_maskingEarside;
            maskedClone.MaskingSignal = m_maskingSignal;

            // The masking transducer is shared by reference with the clone.
            maskedClone.MaskingTransducerData = m_maskingTransducerData;
        }

        #endregion
    }
}
