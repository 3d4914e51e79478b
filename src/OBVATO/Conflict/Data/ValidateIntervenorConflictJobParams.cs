/*
 * Carries the matter id, timestamp, added and deleted intervenor actor ids and default filter
 * forms for an intervenor validation job; unlike the other job parameter classes it has no IsValid
 * check.
 */
using OBVATO.Core;
using System;
using System.Collections.Generic;

namespace OBVATO.Conflict.Data
{
    public class ValidateIntervenorConflictJobParams
    {
        public const string c_ValidateIntervenorConflictJob = "ValidateIntervenorConflictJob";

        public DateTime TransactionTimestamp { get; set; }
        public int MatterId { get; set; }
        public int[] AddedIntervenorActorIds { get; set; }
        public int[] DeletedIntervenorActorIds { get; set; }
        public List<GenericFilterForm> DefaultCustomViewParams { get; set; }
    }
}
