/*
 * Shape of a SQL response that carries both hits and a single aggregation. Its lowercase and COUNT
 * property names match the JSON keys directly, so no attributes are needed.
 */
namespace OBVATO.OpenSearchWrapper
{
    public class SQLAggregationResponseData : SQLResponseData
    {
        public Hits hits { get; set; }
        public Aggregations aggregations { get; set; }

       public class Hits
        {
            public Total total { get; set; }
            public object max_score { get; set; }
            public object[] hits { get; set; }
        }

        public class Aggregations
        {
            /// <summary>
            /// Filled only when the response names its aggregation exactly COUNT.
            /// </summary>
            public COUNT COUNT { get; set; }
        }
        public class COUNT
        {
            public int value { get; set; }
        }

    }
}
