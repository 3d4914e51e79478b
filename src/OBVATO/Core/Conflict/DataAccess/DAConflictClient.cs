using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Conflict.DataAccess
{
    /// <summary>
    /// Data access for the conflict table of ConflictClient.
    /// </summary>
    internal class DAConflictClient : DataAccessBase
    {
        public DAConflictClient(DbStorage storage)
            : base(ConflictEntities.Client, storage)
        {
        }
    }
}
