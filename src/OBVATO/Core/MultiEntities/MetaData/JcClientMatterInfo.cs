/*
 * Describes a client matter by id, number and description as observable metadata, plus a factory
 * that builds blank instances. Each setter compares the new value with its backing field and calls
 * NotifyPropertyChanged with the property name only when they differ.
 */
namespace OBVATO.Core.MultiEntities.MetaData
{
    public class JcClientMatterInfo : BaseMetaData
    {
        #region Members
        private int m_Id;
        private string m_Number;
        private string m_Description;
        #endregion Members

        #region Properties

        public int Id
        {
            get
            {
                return m_Id;
            }
            set
            {
                // A new instance starts at 0, so assigning 0 first raises no notification.
                if (m_Id != value)
                {
                    m_Id = value;
                    NotifyPropertyChanged(nameof(Id));
                }
            }
        }

        public string Number
        {
            get
            {
                return m_Number;
            }
            set
            {
                // String != compares contents, so replacing "A1" with another "A1" instance
                // notifies nothing, while null to "" does notify.
                if (m_Number != value)
                {
                    m_Number = value;
                    NotifyPropertyChanged(nameof(Number));
                }
            }
        }

        public string Description
        {
            get
            {
                return m_Description;
            }
            set
            {
                // Same content-based check as Number; setting null over null stays silent.
                if (m_Description != value)
                {
                    m_Description = value;
                    NotifyPropertyChanged(nameof(Description));
                }
            }
        }


        #endregion Properties

    }

    public class JcClientMatterInfoFactory : MetaDataFactoryRegister<JcClientMatterInfo>
    {
        /// <summary>
        /// The delegate yields an instance with Id 0 and null Number and Description.
        /// </summary>
        public JcClientMatterInfoFactory()
            : base(() => new JcClientMatterInfo())
        {

        }
    }
}
