/*
 * Carries the source entity, registration key, remote API URL and timestamp for a synch job;
 * IsValid checks only that SourceEntity has a non-whitespace character, and subclasses add their
 * own checks to it.
 */
using System;

namespace OBVATO.Conflict.Data
{
    public class SynchConflictJobParams
    {
        public const string c_SynchConflictJob = "SynchConflitJob";

        public string SourceEntity { get; set; }
        public string ConflictRegistrationKey { get; set; }
        public string RemoteConflictApiUrl { get; set; }
        public DateTime TransactionTimestamp { get; set; }

        public virtual bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(SourceEntity);
        }
    }
}
