namespace OBVATO.OpenSearchWrapper
{
    /// <summary>
    /// The part every reply of the SQL endpoint has in JSON format, before its hits: the time the
    /// search took, whether it timed out and the shards it ran on. Names mirror the reply.
    /// </summary>
    public class SQLResponseData
    {
        public int took { get; set; }
        public bool timed_out { get; set; }
        public Shards _shards { get; set; }

        public class Shards
        {
            public int total { get; set; }
            public int successful { get; set; }
            public int skipped { get; set; }
            public int failed { get; set; }
        }
    }
}
