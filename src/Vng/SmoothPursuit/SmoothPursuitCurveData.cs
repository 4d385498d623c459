/*
 * A smooth pursuit kind of VngCurveData that adds no members.
 */
namespace Common.Data.Vng.SmoothPursuit
{
    public class SmoothPursuitCurveData : VngCurveData
    {
    }
}
