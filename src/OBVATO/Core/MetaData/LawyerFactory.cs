/*
 * Factory whose base receives a delegate that builds an empty Lawyer.
 */
namespace OBVATO.Core.MetaData
{
    public class LawyerFactory : MetaDataFactoryRegister<Lawyer>
    {
        public LawyerFactory() : base(() => { return new Lawyer(); })
        {}
    }
}
