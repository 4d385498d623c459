/*
 * A speech recognition curve with an optional SRT result, which is left out of the JSON when null.
 * Clone reuses the speech curve copy and then attaches the same result.
 */
using Newtonsoft.Json;
using System.Windows.Threading;

namespace Common.Data.Aud.Speech.SpeechRecognition
{
    [JsonObject]
    public class SpeechRecognitionCurveData : SpeechCurveData
    {
        public SpeechRecognitionCurveData()
        {
        }

        internal SpeechRecognitionCurveData(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public SrtScore SrtScore { get; set; }

        public override object Clone()
        {
            var curve = new SpeechRecognitionCurveData(Dispatcher);
            SetClone(curve);
            // SrtScore is a class, so the clone shares the same instance rather than a copy.
            curve.SrtScore = this.SrtScore;
            return curve;
        }
    }
}
