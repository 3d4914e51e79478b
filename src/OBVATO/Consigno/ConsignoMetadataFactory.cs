/*
 * Registers a factory that builds a new, empty ConsignoMetadata on each call.
 */
using OBVATO.Core;

using System;

namespace OBVATO.Consigno
{
    public class ConsignoMetadataFactory : MetaDataFactoryRegister<ConsignoMetadata>
    {
        public ConsignoMetadataFactory()
            : base(new Func<ConsignoMetadata>(() =>
                new ConsignoMetadata()))
        {
        }
    }
}
