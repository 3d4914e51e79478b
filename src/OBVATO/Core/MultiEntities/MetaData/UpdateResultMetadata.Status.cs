/*
 * Adds a status and message to each update result, and defines a list type that collects those
 * results.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Core.MultiEntities.MetaData
{
    public partial class UpdateResultsMetadata : List<UpdateResultMetadata>
    {
    }

    public partial class UpdateResultMetadata 
    {
        // Timestamp and TimeTaken stand in UpdateResultMetadata.cs.
        public UpdateResultStatus Status { get; set; }
        public string Message { get; set; }
    }
}
