using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the fee impositions (business.fee_imposition), with the columns mapped by
    /// the "matter" schema and those added by "business\matter\2".
    /// </summary>
    internal class DAFeeImposition : DataAccessBase
    {
        public DAFeeImposition(DbStorage storage)
            : base(new List<Enum> { MatterEntity.FeeImposition, MatterEntity2.FeeImposition }, storage)
        {
        }
    }
}
