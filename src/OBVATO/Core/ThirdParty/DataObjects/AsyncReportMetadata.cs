namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Data of a report asked to be produced in the background (AsyncReportRequest): the report
    /// template and the template link it was asked from.
    /// </summary>
    public class AsyncReportMetadata : BaseMetaData
    {
        private int m_ReportTemplateId;
        private int m_ReportTemplateLinkId;

        public int ReportTemplateId
        {
            get { return m_ReportTemplateId; }
            set
            {
                if (m_ReportTemplateId != value)
                {
                    m_ReportTemplateId = value;
                    NotifyPropertyChanged("ReportTemplateId");
                }
            }
        }

        public int ReportTemplateLinkId
        {
            get { return m_ReportTemplateLinkId; }
            set
            {
                if (m_ReportTemplateLinkId != value)
                {
                    m_ReportTemplateLinkId = value;
                    NotifyPropertyChanged("ReportTemplateLinkId");
                }
            }
        }
    }

    /// <summary>
    /// Lets the stored JSON of an AsyncReportMetadata be read back as one.
    /// </summary>
    public class AsyncReportMetadataFactory : MetaDataFactoryRegister<AsyncReportMetadata>
    {
        public AsyncReportMetadataFactory()
            : base(() => new AsyncReportMetadata())
        {
        }
    }
}
