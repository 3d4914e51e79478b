/*
 * Selection of ids or combined ids with an Exclude flag, paired with a filter of any type.
 */
namespace AlvoBex.Client
{
    public class MultiSelectionViewModel<FilterType>
    {
        public int[] SelectionIds { get; set; }
        public string[] SelectionCombinedIds { get; set; }
        public bool Exclude { get; set; }
        public FilterType Filter { get; set; }
    }
}
