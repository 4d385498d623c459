/*
 * A saccade kind of VngCurveData that adds no members.
 */
namespace Common.Data.Vng.Saccade
{
    public class SaccadeCurveData : VngCurveData
    {
    }
}
