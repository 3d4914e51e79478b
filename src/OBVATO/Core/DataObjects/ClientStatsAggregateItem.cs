/*
 * Exposes one row of an aggregated client statistics report as typed, read-only properties. Each
 * property reads its value from the attribute collection passed to BaseReportItem every time it is
 * accessed, so nothing is stored in this class.
 */
namespace OBVATO.Core.DataObjects
{
    using OBVATO.Core.DataAccess;
    using OBVATO.Utilities.Extensions;

    public class ClientStatsAggregateItem : BaseReportItem
    {
        public ClientStatsAggregateItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        public int GroupId => Attributes[ClientStatsAggregateAttributes.GroupId].CastTo<int>();
        public string GroupName => Attributes[ClientStatsAggregateAttributes.GroupName].CastTo<string>();
        public int NbrClient => Attributes[ClientStatsAggregateAttributes.NbrClient].CastTo<int>();
        public int NbrMatter => Attributes[ClientStatsAggregateAttributes.NbrMatter].CastTo<int>();
        public decimal Fee => Attributes[ClientStatsAggregateAttributes.Fee].CastTo<decimal>();
    }
}
