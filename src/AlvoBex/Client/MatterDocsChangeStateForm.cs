/*
 * State-change request that names documents by id or by filter, with ExcludeSelection and a target
 * virtual type; ATMatterDoc posts it.
 */
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class MatterDocsChangeStateForm
    {
        public int[] JaltetroDocIds { get; set; }
        public bool ExcludeSelection { get; set; }
        public MatterDocListForm SelectionFilters { get; set; }
        public string VirtualType { get; set; }
    }

    public class MatterDocListForm : ListForm
    {
        public string[] VirtualTypes { get; set; }
    }
}
