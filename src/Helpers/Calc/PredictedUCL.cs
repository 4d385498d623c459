/*
 * Builds a predicted uncomfortable-level curve from an audiometry curve. Each valid-like point
 * maps to a level at the same frequency and status.
 */
namespace Common.Data.Helpers.Calc
{
    using System;

    using global::Common.Data.Aud.Audiometry;
    using global::Common.Interfaces.Enums;

    public class PredictedUCL
    {

        public static AudiometryCurveData? CalcPredictedUCL(AudiometryCurveData? audData)
        {
            // Null or empty input yields null, not an empty curve.
            if (audData == null || audData.Count == 0)
            {
                return null;
            }

            AudiometryCurveData plotData = new AudiometryCurveData
            {
                ThresholdType = ThresholdType.UncomfThreshold,
                Earside = audData.Earside,
            };

            foreach (AudiometryDataPoint data in audData)
            {
                // Levels below 40 map to 110. Above that, the level rises by half the excess, so
                // 60 gives 120 and 65 gives 122.5, which Math.Round's default to-even rounding
                // makes 122.
                if (data.Status.IsLikeValid())
                {
                    // Predicted UCL based on [ISO EN 532]
                    int ucl = data.Level < 40 ? 110 : (int)Math.Round(((data.Level - 40.0) / 2.0) + 110.0);

                    plotData.Add(new AudiometryDataPoint(data.Frequency, ucl, data.Status));
                }
            }

            return plotData;
        }
    }
}
