/*
 * A word recognition curve with an optional WR result, which is left out of the JSON when null.
 * Clone reuses the speech curve copy and attaches the same result.
 */
using Common.Data.Aud.Speech;
using Newtonsoft.Json;
using System.Windows.Threading;

namespace Common.Data.Aud.WordRecognition
{
    [JsonObject]
    public class WordRecognitionCurveData : SpeechCurveData
    {
        public WordRecognitionCurveData()
        {
        }

        internal WordRecognitionCurveData(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public WrScore WrScore { get; set; }

        public override object Clone()
        {
            var curve = new WordRecognitionCurveData(Dispatcher);
            SetClone(curve);
            // WrScore is a class, so the clone shares the same instance rather than a copy.
            curve.WrScore = WrScore;
            return curve;
        }
    }
}
