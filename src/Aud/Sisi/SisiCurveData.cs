/*
 * Keeps a SISI curve's data points sorted by ascending frequency and stores a threshold type that
 * cannot be changed while the curve is read-only. Points added through Add are placed in frequency
 * order. Clone builds a new curve on the same dispatcher, copies the base state and threshold
 * type, and adds a clone of each point, so the copy keeps the sorted order.
 */
using Common.Interfaces.Enums;
using Newtonsoft.Json;
using System.Linq;
using System.Windows.Threading;
using Common.Data.Aud.Common;

namespace Common.Data.Aud.Sisi
{
    [JsonObject]
    public class SisiCurveData : BaseAudiometryCurveData<SisiDataPoint>
    {
        private ThresholdType m_thresholdType;

        public SisiCurveData()
        {
        }

        internal SisiCurveData(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        public ThresholdType ThresholdType
        {
            get { return this.m_thresholdType; }
            set
            {
                if (IsReadOnly)
                {
                    return;
                }
                if (this.m_thresholdType == value)
                {
                    return;
                }
                this.m_thresholdType = value;
                OnPropertyChanged(nameof(ThresholdType));
            }
        }

        /// <summary>
        /// Inserts before the first point whose frequency is strictly higher, so a new point goes
        /// after any points with an equal frequency. For example, with frequencies 500, 1000 and
        /// 2000, a new 1000 point goes in at index 2.
        /// </summary>
        public void Add(SisiDataPoint dataPoint)
        {
            var point = this.FirstOrDefault(n => n.Frequency > dataPoint.Frequency);
            if (point == null)
            {
                base.Add(dataPoint);
            }
            else
            {
                var index = IndexOf(point);
                Insert(index, dataPoint);
            }
        }

        public override object Clone()
        {
            var curve = new SisiCurveData(Dispatcher);
            SetClone(curve);
            curve.ThresholdType = this.m_thresholdType;
            // Iterates over a snapshot list of this curve, and each clone goes through the sorted
            // Add of the copy.
            var list = this.ToList();
            foreach (var item in list)
            {
                curve.Add((SisiDataPoint)item.Clone());
            }
            return curve;
        }
    }
}
