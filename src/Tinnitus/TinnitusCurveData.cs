/*
 * JSON-serializable curve of TinnitusPoint items; Clone builds the copy on the same dispatcher.
 */
using System.Windows.Threading;
using Common.Data.Aud.Common;
using Common.Data.Common;
using Newtonsoft.Json;

namespace Common.Data.Tinnitus
{
    [JsonObject]
    public class TinnitusCurveData : BaseAudiometryCurveData<TinnitusPoint>
    {
        public TinnitusCurveData()
        {
        }

        internal TinnitusCurveData(Dispatcher dispatcher)
            : base(dispatcher)
        {
        }

        public override object Clone()
        {
            var data = new TinnitusCurveData(Dispatcher);
            SetClone(data);
            // Each point is cloned and appended only when SetClone left the copy with a different
            // point count.
            if (data.Count != Count)
            {
                foreach (var audiometryPoint in this)
                {
                    data.Add((TinnitusPoint)audiometryPoint.Clone());
                }
            }
            return data;
        }
    }
}
