/*
 * Collects court data for a matter report: the matter's court number and one RpLawyerItem for each
 * lawyer relation of every adverse party. CreateWithCache can reuse results per matter id and
 * context.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpMatterCourtInfo
    {
        public RpMatterCourtInfo()
        {
            // Lawyers starts as an empty list, so a null matter, or one without adverse lawyers,
            // still yields a non-null, empty list.
            Lawyers = new List<RpLawyerItem>();
        }

        public RpMatterCourtInfo(Matter matter)
            : this()
        {
            if (matter != null)
            {
                CourtNumber = OBVATO.Core.BusinessTools.BTMatter.GetMatterCourtNumber(matter);

                IEnumerable<Intervenor> adverseParties = matter.Intervenors.Where(x => x.IsAdverseParty);
                // Relations whose Relation is null are skipped before the system id test.
                IEnumerable<IntervenorRelation> relations = adverseParties.SelectMany(x => x.Relations.Where(y => y.Relation != null && y.Relation.SystemId == OBVATO.Classes.IntervenorRelationSystemIds.Lawyer));

                if (relations.Any())
                {
                    this.Lawyers.AddRange(relations.Select(x => new RpLawyerItem(x)));
                }
            }
        }

        public string CourtNumber { get; set; }

        public List<RpLawyerItem> Lawyers { get; set; }

        /// <summary>
        /// Loads the matter by id through MatterCreator, then runs the matter constructor.
        /// </summary>
        public RpMatterCourtInfo(int id, Context context) : this(Singleton<MatterCreator>.Instance.Create(id, context)) { }

        // Caching System

        public static RpMatterCourtInfo CreateWithCache(Matter matter)
        {
            // Both overloads build the key from this type, the matter id as text and the context,
            // so a Matter and its id in the same context share one cache entry.
            string key = Singleton<JCCache>.Instance.ComputeKey(typeof(RpMatterCourtInfo), matter.Id.ToString(), matter.Context);
            return Singleton<JCCache>.Instance.AddOrGetExisting<RpMatterCourtInfo>(key, 5, () => new RpMatterCourtInfo(matter));
        }

        public static RpMatterCourtInfo CreateWithCache(int id, Context context)
        {
            string key = Singleton<JCCache>.Instance.ComputeKey(typeof(RpMatterCourtInfo), id.ToString(), context);
            return Singleton<JCCache>.Instance.AddOrGetExisting<RpMatterCourtInfo>(key, 5, () => new RpMatterCourtInfo(id, context));
        }
    }
}
