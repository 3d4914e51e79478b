/*
 * Data for the filter settings returned by ATList.LoadFilterParams: a collection of filter entries
 * carrying key, name and group, each with Checked and Open flags. Both flags raise a property
 * change only when the value actually changes, so assigning the current value again notifies no
 * one.
 */
using OBVATO.Utilities;

namespace OBVATO.WebApi.Client
{
    public class ManageFiltersViewModel : JCBaseModel
    {
        public ObservableItemCollection<ManageFiltersItemViewModel> SelectedFilterKeys { get; set; }
    }

    public class ManageFiltersItemViewModel : JCBaseModel
    {
        private bool m_Checked;
        private bool m_Open;

        public string Key { get; set; }
        public string Name { get; set; }
        public string GroupKey { get; set; }
        public string GroupName { get; set; }

        /// <summary>
        /// Assigning the same value is ignored, so bindings are not notified twice.
        /// </summary>
        public bool Checked
        {
            get { return m_Checked; }
            set { if (m_Checked != value) { m_Checked = value; NotifyPropertyChanged("Checked"); } }
        }

        public bool Open
        {
            get { return m_Open; }
            set { if (m_Open != value) { m_Open = value; NotifyPropertyChanged("Open"); } }
        }
    }
}
