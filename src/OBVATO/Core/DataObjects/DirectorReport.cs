using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The register of the directors of a corporation, with their positions named in the given
    /// language (DADirectorReport rows as DirectorReportItem).
    /// </summary>
    public class DirectorReport : BaseReport<DirectorReportItem>
    {
        private readonly int m_CorporationId;
        private readonly string m_Language;

        public DirectorReport(int corporationId, string language, Context context) : base(context)
        {
            m_CorporationId = corporationId;
            m_Language = language;
        }

        /// <summary>
        /// The period of the register: only the terms that overlap it are read (open on a side
        /// without a date).
        /// </summary>
        public System.DateTime? StartDate { get; set; }
        public System.DateTime? EndDate { get; set; }

        internal override DataAccessCollector GetDAInstance()
        {
            // The period is copied when the collector is created, as AdministratorReport does.
            return new DADirectorReport(Context.Storage, m_CorporationId, m_Language) { StartDate = StartDate, EndDate = EndDate };
        }

        protected override DirectorReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new DirectorReportItem(attributes, Context);
        }
    }
}
