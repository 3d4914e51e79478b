/*
 * Describes repeater groups, each naming an object by ObjectClassId and ObjectId with group codes
 * and metadata indexes, plus report data as string pairs.
 */
using OBVATO.Utilities;
using System.Collections.Generic;

namespace AlvoBex.Client
{
    public class FusionRepeaterViewModel
    {
        public FusionRepeaterViewModel()
        {

        }

        public IEnumerable<FusionRepeaterGroupViewModel> Groups { get; set; }

        public IEnumerable<KeyValuePair<string, string>> ReportData { get; set; }
    }

    public class FusionRepeaterGroupViewModel
    {
        public FusionRepeaterGroupViewModel()
        {

        }
        public string[] GroupCode { get; set; }

        public int ObjectClassId { get; set; }

        public int ObjectId { get; set; }

        public int[] MetaDataIndexes { get; set; }
    }
}
