/*
 * A VNG curve that also stores an integer speed, raising a change notice when the speed is set.
 */
namespace Common.Data.Vng.Optokinetic
{
    public class OptokineticCurveData : VngCurveData
    {
        private int m_speed;

        public OptokineticCurveData()
        {
        }

        public OptokineticCurveData(int speed)
        {
            m_speed = speed;
        }

        public int Speed
        {
            get => m_speed;
            set => SetProperty(value, ref m_speed);
        }
    }
}
