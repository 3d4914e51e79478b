namespace OBVATO.WebApi.Client
{
    /// <summary>
    /// One filter criterion. Only the fields that match the filter kind are filled.
    /// </summary>
    public class FilterForm
    {
        public string Key { get; set; }
        /// <summary>
        /// Simple search filters
        /// </summary>
        public string Value { get; set; }
        /// <summary>
        /// Multi selection filters
        /// </summary>
        public object[] Values { get; set; }
        /// <summary>
        /// Ranged filters (date / numbers / currency)
        /// </summary>
        public object Min { get; set; }
        /// <summary>
        /// Ranged filters (date / numbers / currency)
        /// </summary>
        public object Max { get; set; }
        /// <summary>
        /// Contains the main type of FitlerKey for use in queries 
        /// instead of the string definition
        /// </summary>
        public FilterItemForm[] FilterItems { get; set; }
    }

    /// <summary>
    /// One selected item of a multi-selection filter.
    /// </summary>
    public class FilterItemForm
    {
        public string Id { get; set; }
        /// <summary>
        /// sometimes Id and String Id are different.
        /// Key is based on Id ressource but query values can be String Id
        /// </summary>
        public string StringId { get; set; }
        public string Name { get; set; }
    }
}
