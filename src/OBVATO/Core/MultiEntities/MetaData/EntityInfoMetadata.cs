/*
 * Holds a database size as observable metadata and registers a factory for it. The setter calls
 * NotifyPropertyChanged only when the value differs, so assigning the same size twice notifies
 * once.
 */
using System;
namespace OBVATO.Core.MultiEntities.MetaData
{
    public class EntityInfoMetadata : BaseMetaData
    {
        #region Members
        private Int64 m_DatabaseSize;
        #endregion Members

        #region Properties

        public Int64 DatabaseSize
        {
            get
            {
                return m_DatabaseSize;
            }
            set
            {
                if (m_DatabaseSize != value)
                {
                    m_DatabaseSize = value;
                    NotifyPropertyChanged(nameof(DatabaseSize));
                }
            }
        }

        #endregion Properties

    }

    public class EntityInfoMetadataFactory : MetaDataFactoryRegister<EntityInfoMetadata>
    {
        /// <summary>
        /// Gives the base a delegate that builds a fresh, zero-sized instance each time it is
        /// invoked.
        /// </summary>
        public EntityInfoMetadataFactory()
            : base(() => new EntityInfoMetadata())
        {

        }
    }
}
