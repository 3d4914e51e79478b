using System;
using System.Collections.Generic;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    /// <summary>
    /// Data of a data extract or initial return request: its matter.
    /// </summary>
    public class JCDataExtractBaseMetaData : BaseMetaData
    {
        private int m_MatterId;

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
    }

    /// <summary>
    /// Lets the stored JSON of a JCDataExtractBaseMetaData be read back as one.
    /// </summary>
    public class JCDataExtractBaseMetaDataFactory : MetaDataFactoryRegister<JCDataExtractBaseMetaData>
    {
        public JCDataExtractBaseMetaDataFactory()
            : base(() => new JCDataExtractBaseMetaData())
        {
        }
    }
}
