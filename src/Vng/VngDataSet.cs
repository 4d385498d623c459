/*
 * A generic VNG data set that holds a collection of curve data. VngDataSet fixes the element type
 * to IVngCurveData. The public constructors pass a null session and row to the internal ones, and
 * the parameterless VngDataSet uses the Spontaneous test id.
 */
using System.Data;
using Common.Data.Common;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;

namespace Common.Data.Vng
{
    /// <summary>
    ///     Собиательный класс для всех VNG обследований
    /// </summary>
    public class BaseVngDataSet<TCurveData> : CollectionDataSet<TCurveData>, IDataSet
        where TCurveData : class, IData, IVngCurveData
    {
        #region Constructors

        public BaseVngDataSet(TestId testId) : this(testId, null, null)
        {
        }

        internal BaseVngDataSet(TestId testId, ISession session, DataRow dataRow) : base(testId, session, dataRow)
        {
        }

        #endregion
    }

    public class VngDataSet : BaseVngDataSet<IVngCurveData>
    {
        #region Constructors

        public VngDataSet(TestId testId) : this(testId, null, null)
        {
        }

        internal VngDataSet(TestId testId, ISession session, DataRow dataRow) : base(testId, session, dataRow)
        {
        }

        public VngDataSet() : base(TestId.Spontaneous, null, null)
        {
        }

        #endregion
    }
}
