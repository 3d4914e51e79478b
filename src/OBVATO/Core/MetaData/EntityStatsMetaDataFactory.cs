/*
 * Factory whose base receives a delegate that builds an empty EntityStatsMetaData.
 */
namespace OBVATO.Core.MetaData
{

    public class EntityStatsMetaDataFactory : MetaDataFactoryRegister<EntityStatsMetaData>
    {
        public EntityStatsMetaDataFactory() : base(() => { return new EntityStatsMetaData(); })
        { }
    }
}
