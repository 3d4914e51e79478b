using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Conflict.DataAccess
{
    /// <summary>
    /// Data access for the conflict table of ConflictMappedActor.
    /// </summary>
    internal class DAConflictMappedActor : DataAccessBase
    {
        public DAConflictMappedActor(DbStorage storage)
            : base(ConflictEntities.MappedActor, storage)
        {
        }
    }
}
