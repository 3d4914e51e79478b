/*
 * Holds two document options: whether a table of contents is shown, and an optional matter copy
 * reference id. Each setter raises a change only when its value differs.
 */
namespace OBVATO.Core.MetaData
{
    public class JaltetroDocMetaData : BaseMetaData
    {
        private bool m_ShowTableOfContents;
        public bool ShowTableOfContents
        {
            get { return m_ShowTableOfContents; }
            set
            {
                if (m_ShowTableOfContents != value)
                {
                    m_ShowTableOfContents = value;
                    NotifyPropertyChanged("ShowTableOfContents");
                }
            }
        }
        /// <summary>
        /// Null means no reference. Going from null to a value, or from a value to null, both count
        /// as changes, while null to null raises nothing.
        /// </summary>
        private int? m_MatterCopyRefId;
        public int? MatterCopyRefId
        {
            get { return m_MatterCopyRefId; }
            set
            {
                if (m_MatterCopyRefId != value)
                {
                    m_MatterCopyRefId = value;
                    NotifyPropertyChanged("MatterCopyRefId");
                }
            }
        }
    }

    public class JaltetroDocMetaDataFactory : MetaDataFactoryRegister<JaltetroDocMetaData>
    {
        public JaltetroDocMetaDataFactory()
            : base(() => new JaltetroDocMetaData())
        {
        }
    }
}
