/*
 * Holds MatterTypeClassifIds, an array of integer ids, as metadata. Its factory hands its base a
 * lambda that builds a fresh instance.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.MetaData
{
    public class ClassificationDefLinkMetaData : BaseMetaData
    {
        private int[] m_MatterTypeClassifIds;
        public  int[] MatterTypeClassifIds
        {
            get { return m_MatterTypeClassifIds;}
            set
            {
                // The != on an int[] compares references. Assigning a new array with equal
                // contents still notifies, while changing elements inside the current array
                // notifies nothing.
                if (m_MatterTypeClassifIds != value)
                {
                    m_MatterTypeClassifIds = value;
                    NotifyPropertyChanged("MatterTypeClassifIds");
                }
            }
        }
    }

    public class ClassificationDefLinkMetaDataFactory : MetaDataFactoryRegister<ClassificationDefLinkMetaData>
    {
        public ClassificationDefLinkMetaDataFactory() : base(()=> new ClassificationDefLinkMetaData()) { }
    }
}
