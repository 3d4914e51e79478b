/*
 * Hands its base a delegate that builds a new, empty MatterParameterBaseMetaData on each call.
 */
namespace OBVATO.Core.MetaData
{
    public class MatterParameterBaseMetaDataFactory : MetaDataFactoryRegister<MatterParameterBaseMetaData>
    {
        public MatterParameterBaseMetaDataFactory()
            : base(() => new MatterParameterBaseMetaData())
        { }
    }
}
