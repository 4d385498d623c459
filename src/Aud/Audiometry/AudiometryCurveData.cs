using System.Linq;
using System.Windows.Threading;
using Common.Data.Aud.Common;
using Common.Interfaces.Enums;
using Newtonsoft.Json;

namespace Common.Data.Aud.Audiometry
{
    /// <summary>
    /// An audiogram curve: thresholds of one ear and threshold type, in frequency order.
    /// </summary>
    [JsonObject]
    public class AudiometryCurveData : BaseMaskedAudiometryCurveData<AudiometryDataPoint>
    {
        private ThresholdType m_thresholdType;

        public AudiometryCurveData()
        {
        }

        internal AudiometryCurveData(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        public ThresholdType ThresholdType
        {
            get { return m_thresholdType; }
            set
            {
                if (!IsReadOnly)
                    SetProperty(value, ref m_thresholdType);
            }
        }

        /// <summary>
        /// Inserts before the first point of a higher frequency, so equal frequencies keep their
        /// arrival order.
        /// </summary>
        public void Add(AudiometryDataPoint dataPoint)
        {
            var point = this.FirstOrDefault(n => n.Frequency > dataPoint.Frequency);
            if (point == null)
                base.Add(dataPoint);
            else
                Insert(IndexOf(point), dataPoint);
        }

        public override object Clone()
        {
            var curve = new AudiometryCurveData(Dispatcher);
            SetClone(curve);
            curve.ThresholdType = m_thresholdType;
            foreach (var point in this.ToList())
            {
                curve.Add((AudiometryDataPoint)point.Clone());
            }
            return curve;
        }
    }
}
