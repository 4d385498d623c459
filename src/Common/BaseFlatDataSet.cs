/*
 * Abstract base for data sets that pass TestId.Unknown to the base constructor.
 */
using Common.Data.Helpers;

namespace Common.Data.Common
{
    public abstract class BaseFlatDataSet : BaseDataSet
    {
        protected BaseFlatDataSet()
            : base(Interfaces.Enums.TestId.Unknown)
        {
        }
    }
}
