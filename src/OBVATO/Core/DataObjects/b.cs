namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A single setting value of a dashboard tile (the report of DashboardDataParams.ReportParams),
    /// under the name the schema step gives its type.
    /// </summary>
    public class b<T>
    {
        public b()
        {
        }

        public b(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
