using System;
using System.Collections.Generic;
using OBVATO.Utilities.Serialization;

namespace OBVATO.Core.MultiEntities.MetaData
{
    /// <summary>
    /// Plain list of results that adds nothing to List. ScheduledUpdate keeps it in a single
    /// attribute.
    /// </summary>
    [Serializable]
    public partial class UpdateResultsMetadata : List<UpdateResultMetadata>
    {

    }
}
