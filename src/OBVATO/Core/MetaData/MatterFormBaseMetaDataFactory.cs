/*
 * Factory whose base receives a delegate that builds an empty MatterFormBaseMetaData.
 */
namespace OBVATO.Core.MetaData
{
    public class MatterFormBaseMetaDataFactory : MetaDataFactoryRegister<MatterFormBaseMetaData>
    {
        public MatterFormBaseMetaDataFactory() : base(() => { return new MatterFormBaseMetaData(); })
        {}
    }
}
