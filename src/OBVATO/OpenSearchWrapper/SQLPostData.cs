/*
 * Request body for the SQL plugin; ProcessSQLQuery serializes it with camel-case names.
 */
namespace OBVATO.OpenSearchWrapper
{
    internal class SQLPostData
    {
        public string Query { get; set; }
    }
}
