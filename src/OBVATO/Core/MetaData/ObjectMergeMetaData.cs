/*
 * Internal metadata holding a single NewObjectId integer, which starts at 0, with change
 * notification and an internal factory that builds empty instances.
 */
namespace OBVATO.Core.MetaData
{
    internal class ObjectMerge : BaseMetaData
    {
        private int m_NewObjectId;
        public int NewObjectId
        {
            get { return m_NewObjectId; }
            set
            {
                if (m_NewObjectId != value)
                {
                    m_NewObjectId = value;
                    NotifyPropertyChanged("NewObjectId");
                }
            }
        }
    }

    internal class ObjectMergeFactory : MetaDataFactoryRegister<ObjectMerge>
    {
        public ObjectMergeFactory()
            : base(() => new ObjectMerge())
        {
        }
    }
}
