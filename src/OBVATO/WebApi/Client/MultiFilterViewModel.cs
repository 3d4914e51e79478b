/*
 * Multi-select filter whose items can each be checked; GetFilterForm turns the checked items into
 * a FilterForm. The Items setter moves its Changed subscription from the old collection to the new
 * one, so changes inside the current collection raise a property change for Items and the old
 * collection no longer does. GetFilterForm, HasValues and Clean all read Items directly, so they
 * throw while Items is null.
 */
using OBVATO.Utilities;
using System.Linq;

namespace OBVATO.WebApi.Client
{
    //Class maps with the OBVATO.Core Model MultiFilterViewModel
    public class MultiFilterViewModel : FilterViewModel
    {
        private ObservableItemCollection<MultiFilterItemViewModel> m_Items;

        /// <summary>
        /// Indicate whether manipulated data can be saved entirely or not
        /// </summary>
        public bool IsEditable { get; set; }
        /// <summary>
        /// ClassId of the editable manipulated data in case filter selection is set to editable
        /// </summary>
        public int EditableItemClassId { get; set; }

        public ObservableItemCollection<MultiFilterItemViewModel> Items
        {
            get { return m_Items; }
            set { if (m_Items != value) {
                    // Unhooking first keeps a replaced collection from still raising Items changes
                    // on this filter.
                    if (m_Items != null) { m_Items.Changed -= m_Items_Changed; }
                    m_Items = value;
                    if (m_Items != null) { m_Items.Changed += m_Items_Changed; }
                    NotifyPropertyChanged("Items"); } }
        }

        public override FilterForm GetFilterForm()
        {
            var result = new FilterForm();
            result.Key = Key;
            // Each checked item is copied with Id, Name and StringId, in the collection's order.
            result.FilterItems = Items.Where(x => x.Checked).Select(x => new FilterItemForm { Id = x.Id, Name = x.Name, StringId = x.StringId }).ToArray();
            result.Values = Items.Where(x => x.Checked).Select(x => x.Id).ToArray();
            // Example: checked items with Ids "3" and "7" give Values ["3","7"] and Value "3,7";
            // with none checked, Value is an empty string.
            result.Value = string.Join(",", result.Values);

            return result;
        }
        public override bool HasValues()
        {
            return Items.Any(x => x.Checked);
        }
        /// <summary>
        /// Unchecks each item; only items that were checked raise a Checked change.
        /// </summary>
        public override void Clean()
        {
            foreach (var item in Items)
            {
                item.Checked = false;
            }
        }

        /// <summary>
        /// Relays the collection's Changed event as a change of the Items property itself.
        /// </summary>
        private void m_Items_Changed(object sender, System.EventArgs e)
        {
            NotifyPropertyChanged("Items");
        }
    }

    public class MultiFilterItemViewModel : JCBaseModel
    {
        private bool m_Checked;

        public string Id { get; set; }
        public string Name { get; set; }
        public string StringId { get; set; }
        /// <summary>
        /// Notifies only when the value really changes, which the parent filter's HasValues and
        /// GetFilterForm then read.
        /// </summary>
        public bool Checked
        {
            get { return m_Checked; }
            set { if (m_Checked != value) { m_Checked = value; NotifyPropertyChanged("Checked"); } }
        }
    }
}
