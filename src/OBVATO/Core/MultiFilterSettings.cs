/*
 * Plain data for multi-select filters: a Key names a filter and Items lists its entries, each with
 * an Id, Name and exclusion flag.
 */
namespace OBVATO.Core
{
    public class MultiFilterSetting
    {
        public string Key { get; set; }
        public MultiFilterItemSetting[] Items { get; set; }
    }

    public class MultiFilterItemSetting
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsExcluded { get; set; }
    }
}
