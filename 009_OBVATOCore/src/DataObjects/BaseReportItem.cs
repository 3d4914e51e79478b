using System.Collections.Generic;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One read-only row of a report: the values read by the report's data access collector,
    /// looked up by attribute on each access.
    /// </summary>
    public class BaseReportItem
    {
        public BaseReportItem(JCAttributeCollection attributes, Context context)
        {
            Attributes = attributes ?? new JCAttributeCollection();
            Context = context;
        }

        /// <summary>
        /// The id of the reported object (the collector's "prefix_id" column).
        /// </summary>
        public int Id
        {
            get { return System.Convert.ToInt32(Attributes[StandardAttributes.Id]); }
        }

        /// <summary>
        /// The property ids of the reported object (BaseReportAttributes.Properties), empty when
        /// the report reads none.
        /// </summary>
        public IEnumerable<int> Properties
        {
            get { return Attributes[BaseReportAttributes.Properties] as int[] ?? new int[0]; }
        }

        public JCAttributeCollection Attributes { get; private set; }

        public Context Context { get; private set; }
    }
}
