using System.Collections.Generic;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Parameters of a document-space alert (JSON in the alert): the share of the allowed space
    /// (in percent) that raises it and the e-mail addresses (ids) it is sent to.
    /// </summary>
    public class AlertGedParams
    {
        public double OccupiedSpace { get; set; }
        public List<int> EmailIds { get; set; }
    }
}
