namespace OBVATO.OpenSearchWrapper
{
    /// <summary>
    /// The number of documents that match a search ("hits.total" of a reply), and whether it is
    /// exact ("eq") or a lower bound ("gte").
    /// </summary>
    public class Total
    {
        public int value { get; set; }
        public string relation { get; set; }
    }
}
