/*
 * Carries an optional transfer start time as metadata and registers a factory that creates empty
 * instances.
 */
using System;

namespace OBVATO.Core.MultiEntities.MetaData
{
    public class EntityTransfertInfo : BaseMetaData
    {
        /// <summary>
        /// Null until set; assigning it calls no NotifyPropertyChanged.
        /// </summary>
        public Nullable<DateTime> TransfertStartTimestamp { get; set; }
    }

    public class EntityTransfertInfoFactory : MetaDataFactoryRegister<EntityTransfertInfo>
    {
        public EntityTransfertInfoFactory()
            : base(() => new EntityTransfertInfo())
        {

        }
    }
}
