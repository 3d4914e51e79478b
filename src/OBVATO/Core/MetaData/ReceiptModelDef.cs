/*
 * Declares an empty receipt model class and a factory whose base gets a delegate creating it.
 */
using System.Windows;

namespace OBVATO.Core.MetaData
{
    /// <summary> Modèle de quittance </summary>
    public class ReceiptModelDef : BaseMetaData
    {
    }

    public class ReceiptModelDefFactory : MetaDataFactoryRegister<ReceiptModelDef>
    {
        public ReceiptModelDefFactory() : base(() => new ReceiptModelDef()) { }
    }
}
