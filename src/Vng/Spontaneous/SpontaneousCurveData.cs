/*
 * A spontaneous kind of VngCurveData that adds no members.
 */
namespace Common.Data.Vng.Spontaneous
{
    public class SpontaneousCurveData : VngCurveData
    {
    }
}
