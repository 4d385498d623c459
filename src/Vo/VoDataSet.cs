/*
 * A collection data set of VO images; every constructor sets TestId to VoDataSet.
 */
using System.Data;
using Common.Data.Common;
using Common.Interfaces.Data;
using Common.Interfaces.Enums;

namespace Common.Data.Vo
{
    public class VoDataSet : CollectionDataSet<VoDataImage>
    {

        public VoDataSet() : this(null, null)
        {
        }

        internal VoDataSet(ISession session, DataRow dataRow) : base(session, dataRow)
        {
            TestId = TestId.VoDataSet;
        }
    }
}
