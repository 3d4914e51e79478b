namespace OBVATO.Core.Filter
{
    /// <summary>
    /// Marks the entry that selects rows with no value.
    /// </summary>
    public class EmptyFilterItem : FilterItem
    {
        public EmptyFilterItem(int id, string name)
            : base(id, name, false)
        {
        }

        public EmptyFilterItem(string name, int id = -1)
            : this(id, name)
        {
        }

        /// <summary>
        /// The usual entry: id -1 and the name shown for an empty value.
        /// </summary>
        public EmptyFilterItem()
            : this(-1, CoreStrings.EmptyFilterItemName)
        {
        }
    }
}
