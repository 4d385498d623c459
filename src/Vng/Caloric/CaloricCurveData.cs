/*
 * A VNG curve tagged with the ear side and caloric type it belongs to. Both values raise change
 * notices when set through their properties.
 */
using Common.Interfaces.Enums;

namespace Common.Data.Vng.Caloric
{
    public class CaloricCurveData : VngCurveData
    {
        private Earside m_earside;
        private CaloricType m_caloricType;

        public CaloricCurveData()
        {
        }

        public CaloricCurveData(Earside earside, CaloricType caloricType)
        {
            // The constructor writes the fields directly, so no change notice is raised during
            // construction.
            m_earside = earside;
            m_caloricType = caloricType;
        }

        public Earside Earside
        {
            get => m_earside;
            set => SetProperty(value, ref m_earside);
        }

        public CaloricType CaloricType
        {
            get => m_caloricType;
            set => SetProperty(value, ref m_caloricType);
        }
    }
}
