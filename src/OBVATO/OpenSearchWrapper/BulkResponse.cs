using System.Collections.Generic;

namespace OBVATO.OpenSearchWrapper
{
    /// <summary>
    /// The reply of a "_bulk" request: one item a document sent, each with the result of its
    /// "index" action (the document _id and the HTTP status, 201 created or 200 updated).
    /// Property names are those of the JSON reply.
    /// </summary>
    public class BulkResponse
    {
        public int took { get; set; }
        public bool errors { get; set; }
        public List<BulkResponseItem> items { get; set; }
    }

    /// <summary>
    /// One item of a bulk reply.
    /// </summary>
    public class BulkResponseItem
    {
        public BulkResponseAction index { get; set; }
    }

    /// <summary>
    /// The result of one index action of a bulk reply.
    /// </summary>
    public class BulkResponseAction
    {
        public string _index { get; set; }
        public string _id { get; set; }
        public string result { get; set; }
        public int status { get; set; }
    }
}
