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

        internal override DataAccessCollector GetDAInstance()
        {
            return new DADirectorReport(Context.Storage, m_CorporationId, m_Language);
        }

        protected override DirectorReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new DirectorReportItem(attributes, Context);
        }
    }
}
