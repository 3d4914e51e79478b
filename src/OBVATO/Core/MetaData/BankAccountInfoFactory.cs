/*
 * Factory whose base receives a delegate that builds an empty BankAccountInfo.
 */
namespace OBVATO.Core.MetaData
{
	public class BankAccountInfoFactory : MetaDataFactoryRegister<BankAccountInfo>
    {
        public BankAccountInfoFactory() : base(() => { return new BankAccountInfo(); })
        {}
	}
}
