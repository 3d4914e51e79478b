using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The documents attached to matters (DAMatterDocReport rows as MatterDocReportItem), searched
    /// and filtered by BTMatterDoc.
    /// </summary>
    public class MatterDocReport : BaseReport<MatterDocReportItem>
    {
        private bool m_ForUpload;

        public MatterDocReport(Context context) : base(context) { }

        /// <summary>
        /// Only the documents still to be uploaded; changing it drops the data access, so the next
        /// load uses it.
        /// </summary>
        public bool ForUpload
        {
            get { return m_ForUpload; }
            set
            {
                if (m_ForUpload != value)
                {
                    m_ForUpload = value;
                    DataAccessInstance = null;
                }
            }
        }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAMatterDocReport(Context.Storage, ForUpload);
        }

        protected override MatterDocReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new MatterDocReportItem(attributes, Context);
        }
    }
}
