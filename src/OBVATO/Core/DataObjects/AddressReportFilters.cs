/*
 * Defines the four filters offered on the address report: lifetime date range, address type,
 * confidentiality and address format. Every filter is tagged with the "address" group key. A new
 * instance is built on each request, and loadItems decides whether its selectable options are
 * filled in. Initialize adds the default set before the base class initialises. SyncFilters lets
 * the address business tools adjust the collection before the base sync runs.
 */
using OBVATO.Core.Filter;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects {

    public class AddressReportFilters : FilterCollection {
        /// <summary>
        /// Name of the localized string list that supplies the type filter's options. Set it before
        /// a type filter is created with loadItems true, because CreateTypeFilter passes it
        /// straight to GetStringList.
        /// </summary>
        public string AddressTypeListName { get; set; }
        public const string c_DateKey = "date";
        public const string c_TypeKey = "type";
        public const string c_FormatKey = "format";
        public const string c_ConfidentialKey = "confidential";
        public const string c_AddressFilterGroup = "address";

        public AddressReportFilters(Context context) : base(context) {
        }

        /// <summary>
        /// The defaults are added first so that base.Initialize already sees them in the
        /// collection. An empty or null default set adds nothing.
        /// </summary>
        public override void Initialize(bool loadItems = true) {
            IEnumerable<IFilter> defaultFilters = GetDefaultFilters(loadItems);
            if (defaultFilters != null && defaultFilters.Any()) {
                AddRange(defaultFilters);
            }

            base.Initialize(loadItems);
        }

        /// <summary>
        /// Maps a key to a newly built filter. Any key other than the four constants is passed on
        /// to the base collection.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true) {
            switch (key) {
                case c_DateKey:
                    return CreateDateFilter();
                case c_TypeKey:
                    return CreateTypeFilter(loadItems);
                case c_ConfidentialKey:
                    return CreateConfidentialFilter(loadItems);
                case c_FormatKey:
                    return CreateFormatFilter(loadItems);
                default:
                    return base.CreateFilter(key, loadItems);
            }
        }

        /// <summary>
        /// Builds fresh filter objects on every call. With the default loadItems false, the type,
        /// confidential and format filters come back without options.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false) {
            return new List<IFilter>() {
                    CreateDateFilter(),
                    CreateTypeFilter(loadItems),
                    CreateConfidentialFilter(loadItems),
                    CreateFormatFilter(loadItems)
            };
        }

        /// <summary>
        /// The default set is the full set, so Initialize adds all four filters.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false) {
            return GetAllFilters(loadItems);
        }

        /// <summary>
        /// The address-specific sync runs before the base sync, so the base sync works on the
        /// collection after the address tools have changed it.
        /// </summary>
        public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true) {
            BusinessTools.BTAddress.SyncFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        #region Private

        private IFilter CreateDateFilter() {
            // Filters on the lifetime Start and End attributes. It carries no option items, so
            // loadItems is not needed here.
            return new MultiDateRangeFilter("Date", c_DateKey, BusinessEntity.Address, LifetimeAttributes.Start, LifetimeAttributes.End) { GroupKey = c_AddressFilterGroup, GroupName = CoreStrings.OtherNameRelation };
        }

        private IFilter CreateTypeFilter(bool loadItems = true) {
            // Matches AddressAttributes.Type against the selected integer ids, exposed under the
            // TypeId alias.
            IntArrayINFilter optionFilter = new IntArrayINFilter("Type", c_TypeKey, BusinessEntity.Address, AddressAttributes.Type, false, null) { AsAlias = AddressReportAttributes.TypeId, GroupKey = c_AddressFilterGroup, GroupName = CoreStrings.AddressCollectionTitle };

            if (loadItems) {
                // Each localized string becomes one option, with its Id as the value and its Value
                // as the label.
                foreach (LocalizableString item in (LocalizableStringManager.Instance as LocalizableStringManager).GetStringList(AddressTypeListName, Context)) {
                    optionFilter.Add(new FilterItem(item.Id, item.Value));
                }
            }

            return optionFilter;
        }

        private IFilter CreateConfidentialFilter(bool loadItems = true) {
            BooleanArrayINFilter filter = new BooleanArrayINFilter(CoreStrings.TxtConfidential, c_ConfidentialKey, BusinessEntity.Address, AddressAttributes.IsConfidential, false, null) { AsAlias = AddressReportAttributes.IsConfidential, GroupKey = c_AddressFilterGroup, GroupName = CoreStrings.AddressCollectionTitle };
            if (loadItems) {
                // Yes is given item id 0 and No item id 1.
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }
            return filter;
        }

        private IFilter CreateFormatFilter(bool loadItems = true) {
            StringArrayINFilter optionFilter = new StringArrayINFilter("Format", c_FormatKey, BusinessEntity.Address, AddressAttributes.Format, false, null) { AsAlias = AddressReportAttributes.Format, GroupKey = c_AddressFilterGroup, GroupName = CoreStrings.AddressCollectionTitle };

            if (loadItems) {
                // The option values are the literal strings "northamerica" and "international",
                // matched against AddressAttributes.Format.
                optionFilter.Add(new FilterItem("northamerica", CoreStrings.NorthAmericanAddressType));
                optionFilter.Add(new FilterItem("international", CoreStrings.InternationalAddressType));
            }

            return optionFilter;
        }

        #endregion
    }
}
