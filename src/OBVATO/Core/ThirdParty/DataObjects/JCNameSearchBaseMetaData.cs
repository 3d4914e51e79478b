using System;
using System.Collections.Generic;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Data of a name search request: the name searched, the kind of search, its matter and the incorporation it is for.
    /// </summary>
    public class JCNameSearchBaseMetaData : BaseMetaData
    {
        private string m_SearchedName;
        private string m_IncorporationRefNumber;
        private int m_MatterId;
        private int m_SpecificType;

        public string SearchedName
        {
            get { return m_SearchedName; }
            set
            {
                if (m_SearchedName != value)
                {
                    m_SearchedName = value;
                    NotifyPropertyChanged("SearchedName");
                }
            }
        }
        /// <summary>
        /// Number, at the service, of the incorporation the search is made for.
        /// </summary>
        public string IncorporationRefNumber
        {
            get { return m_IncorporationRefNumber; }
            set
            {
                if (m_IncorporationRefNumber != value)
                {
                    m_IncorporationRefNumber = value;
                    NotifyPropertyChanged("IncorporationRefNumber");
                }
            }
        }
        public int MatterId
        {
            get { return m_MatterId; }
            set
            {
                if (m_MatterId != value)
                {
                    m_MatterId = value;
                    NotifyPropertyChanged("MatterId");
                }
            }
        }
        /// <summary>
        /// A JCNameSearchTypeName value.
        /// </summary>
        public int SpecificType
        {
            get { return m_SpecificType; }
            set
            {
                if (m_SpecificType != value)
                {
                    m_SpecificType = value;
                    NotifyPropertyChanged("SpecificType");
                }
            }
        }
    }

    /// <summary>
    /// Lets the stored JSON of a JCNameSearchBaseMetaData be read back as one.
    /// </summary>
    public class JCNameSearchBaseMetaDataFactory : MetaDataFactoryRegister<JCNameSearchBaseMetaData>
    {
        public JCNameSearchBaseMetaDataFactory()
            : base(() => new JCNameSearchBaseMetaData())
        {
        }
    }
}
