/*
 * Masked audiometry curve data, adding no members to IBaseAudiometryCurveData.
 */
using Common.Interfaces.Data;

namespace Common.Interfaces.Core.Session
{
    public interface IBaseAudiometryMaskedCurveData : IBaseAudiometryCurveData
    {
    }
}
