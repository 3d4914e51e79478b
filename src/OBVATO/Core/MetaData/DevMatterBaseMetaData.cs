/*
 * Holds three version strings for a development matter as properties that notify on change.
 * DevMetadataFactory hands its base a delegate that creates new instances.
 */
namespace OBVATO.Core.MetaData
{
    public class DevMatterBaseMetaData : MatterTypeBaseMetaData
    {
        private string m_FindedVersion;
        public string FindedVersion
        {
            get { return m_FindedVersion; }
            set
            {
                // Inequality compares text, so only a real change notifies; null and an empty
                // string count as different values.
                if (m_FindedVersion != value)
                {
                    m_FindedVersion = value;
                    NotifyPropertyChanged("FindedVersion");
                }
            }
        }

        private string m_FixedVersion;
        public string FixedVersion
        {
            get { return m_FixedVersion; }
            set
            {
                if (m_FixedVersion != value)
                {
                    m_FixedVersion = value;
                    NotifyPropertyChanged("FixedVersion");
                }
            }
        }

        private string m_VerifiedVersion;
        public string VerifiedVersion
        {
            get { return m_VerifiedVersion; }
            set
            {
                if (m_VerifiedVersion != value)
                {
                    m_VerifiedVersion = value;
                    NotifyPropertyChanged("VerifiedVersion");
                }
            }
        }

        /// <summary>
        /// Returns an empty string whatever the version fields hold, so none of them reaches note
        /// text.
        /// </summary>
        public override string ToNote()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Each call of the delegate given to the base yields a separate new instance with all three
    /// versions null.
    /// </summary>
    public class DevMetadataFactory : MetaDataFactoryRegister<DevMatterBaseMetaData>
    {
        public DevMetadataFactory()
            : base(() => new DevMatterBaseMetaData())
        { }
    }
}
