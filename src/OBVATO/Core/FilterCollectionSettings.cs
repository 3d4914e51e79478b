/*
 * Holds three filter lists for the UI and registers under the name FilterCollectionSettings, so
 * UISettingCreators can build an instance by name, as JsonUISettingsConverter does when reading
 * JSON. Each setter raises a change notification only when a different list object is assigned.
 * Merge folds another instance into this one: it unions the string lists and combines multi-filter
 * entries by Key.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core
{
    public class FilterCollectionSettings : UISettings, IRegister
    {
        public const string c_Name = "FilterCollectionSettings";
        private List<string> m_SelectedFilters;
        private List<MultiFilterSetting> m_MultiFilterItems;
        private List<string> m_OpenFilters;

        public FilterCollectionSettings() : base(c_Name)
        {
        }

        public List<string> SelectedFilters
        {
            get { return m_SelectedFilters; }
            // The comparison is by reference, so adding to the current list in place raises no
            // notification; only assigning a different list object does.
            set
            {
                if (m_SelectedFilters != value)
                {
                    m_SelectedFilters = value;
                    NotifyPropertyChanged("SelectedFilters");
                }
            }
        }

        public List<MultiFilterSetting> MultiFilterItems
        {
            get { return m_MultiFilterItems; }
            set
            {
                if (m_MultiFilterItems != value)
                {
                    m_MultiFilterItems = value;
                    NotifyPropertyChanged("MultiFilterItems");
                }
            }
        }

        public List<string> OpenFilters
        {
            get { return m_OpenFilters; }
            set
            {
                if (m_OpenFilters != value)
                {
                    m_OpenFilters = value;
                    NotifyPropertyChanged("OpenFilters");
                }
            }
        }

        /// <summary>
        /// A null argument changes nothing, and a list that is null on the other side is skipped,
        /// which leaves this side's value as it is.
        /// </summary>
        public void Merge(FilterCollectionSettings otherSetting)
        {
            if (otherSetting == null) return;

            if (otherSetting.SelectedFilters != null)
            {
                if (this.SelectedFilters == null)
                {
                    // When this side has no list yet, it takes the other instance's list object
                    // itself, so later in-place changes are seen by both instances.
                    this.SelectedFilters = otherSetting.SelectedFilters;
                }
                else
                {
                    // Concat followed by Distinct keeps first occurrences in order, e.g. [a, b]
                    // merged with [b, c] gives [a, b, c]; the new list raises a notification.
                    this.SelectedFilters =
                        this.SelectedFilters.Concat(otherSetting.SelectedFilters).Distinct().ToList();
                }
            }
            if (otherSetting.OpenFilters != null)
            {
                if (this.OpenFilters == null)
                {
                    this.OpenFilters = otherSetting.OpenFilters;
                }
                else
                {
                    this.OpenFilters =
                        this.OpenFilters.Concat(otherSetting.OpenFilters).Distinct().ToList();
                }
            }
            if (otherSetting.MultiFilterItems != null)
            {
                if (this.MultiFilterItems == null)
                {
                    this.MultiFilterItems = otherSetting.MultiFilterItems;
                }
                else
                {
                    // ToDictionary throws if this side already holds two entries with the same Key
                    // or an entry with a null Key.
                    Dictionary<string, MultiFilterSetting> existigItems = this.MultiFilterItems.ToDictionary(x => x.Key);
                    foreach (MultiFilterSetting other in otherSetting.MultiFilterItems)
                    {
                        MultiFilterSetting multifilterItem;
                        // A matching key extends the existing entry's Items in place and keeps
                        // duplicates; MultiFilterItems is not reassigned, so no notification is
                        // raised.
                        if (existigItems.TryGetValue(other.Key, out multifilterItem))
                        {
                            if (other.Items != null)
                            {
                                multifilterItem.Items =
                                    (multifilterItem.Items ?? new MultiFilterItemSetting[] { })
                                    .Concat(other.Items).ToArray();
                            }
                            continue;
                        }

                        // New entries also go into the lookup, so a repeated key later in the
                        // other list merges into the entry just added: {K2:[c]} then {K2:[d]}
                        // gives one K2 entry with [c, d].
                        existigItems.Add(other.Key, other);
                        this.MultiFilterItems.Add(other);
                    }
                }
            }
        }

        public void Register()
        {
            // UISettingCreators.Register uses Dictionary.Add, so a second call for this name
            // throws.
            Singleton<UISettingCreators>.Instance.Register(c_Name, () => new FilterCollectionSettings());
        }
    }
}
