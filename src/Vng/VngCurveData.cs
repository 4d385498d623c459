/*
 * The concrete curve type; it inherits everything from BaseVngCurveData and adds nothing.
 */
namespace Common.Data.Vng
{
    public class VngCurveData : BaseVngCurveData
    {
    }
}
