using System;
using System.Collections.Generic;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Data of an enterprise search request: the name searched and the kind of search.
    /// </summary>
    public class JCEntrepriseSearchBaseMetaData : BaseMetaData
    {
        private string m_SearchedName;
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
        /// A JCEntrepriseSearchTypeName value.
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
    /// Lets the stored JSON of a JCEntrepriseSearchBaseMetaData be read back as one.
    /// </summary>
    public class JCEntrepriseSearchBaseMetaDataFactory : MetaDataFactoryRegister<JCEntrepriseSearchBaseMetaData>
    {
        public JCEntrepriseSearchBaseMetaDataFactory()
            : base(() => new JCEntrepriseSearchBaseMetaData())
        {
        }
    }
}
