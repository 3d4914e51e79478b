using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.Conflict.DataAccess
{
    /// <summary>
    /// Data access for the conflict table of ConflictMatterActor.
    /// </summary>
    internal class DAConflictMatterActor : DataAccessBase
    {
        public DAConflictMatterActor(DbStorage storage)
            : base(ConflictEntities.MatterActor, storage)
        {
        }
    }
}
