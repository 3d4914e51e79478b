/*
 * Backs the report of matters without activity. Rows come from DAMatterWithoutActivityReport, and
 * full Matter objects are attached afterwards. A caller runs LoadMatters to fetch the matters the
 * rows reference, then passes them to AssignMatters, which sets each row's MatterRef by id.
 */
using OBVATO.Core.Filter;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public class MatterWithoutActivityReport : BaseReport<MatterWithoutActivityReportItem>
    {
        public const string c_Prefix = "mwactr";

        public MatterWithoutActivityReport(Context context) : base(context)
        {
        }

        /// <summary>
        /// Returns an empty collection without querying when the report has no rows. Matter ids are
        /// deduplicated, so rows sharing a matter cause one fetch. A null attributes array loads
        /// whole matters; otherwise only the listed attributes are queried.
        /// </summary>
        public MatterCollection LoadMatters(Enum[] attributes = null)
        {
            var matterCollection = new MatterCollection(Context);
            if(this.Count > 0)
            {
                var matterIds = this.Select(x => x.MatterId).Distinct().ToArray();
                if (matterIds.Length != 0)
                {
                    var criteria = new Criterion(MatterEntity.Matter, StandardAttributes.Id, matterIds, Criterion.Operators.In);
                    if(attributes == null)
                    {
                        matterCollection.Load(criteria);
                    } else
                    {
                        matterCollection.Query(attributes, criteria);
                    }
                }
            }
            return matterCollection;
        }

        /// <summary>
        /// Rows whose MatterId has no match keep their current MatterRef. ToDictionary throws
        /// ArgumentException if two matters share an Id, so each matter must appear once.
        /// </summary>
        public void AssignMatters(IEnumerable<Matter> matters)
        {
            if(matters.Any())
            {
                var dic = matters.ToDictionary(x => x.Id);
                foreach (var item in this)
                {
                    if(dic.TryGetValue(item.MatterId, out Matter matter))
                    {
                        item.MatterRef = matter;
                    }
                }
            }
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAMatterWithoutActivityReport(Context.Storage);
        }

        protected override MatterWithoutActivityReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new MatterWithoutActivityReportItem(attributes, this.Context);
        }

        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterWithoutActivityReport");
                }
                return m_logger;
            }
        }
    }
}
