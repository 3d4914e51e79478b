using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.Filter
{
    /// <summary>
    /// The filters the user saved for a collection, kept in the user settings (UserSettings) under
    /// the collection's key.
    /// </summary>
    public partial class FilterCollection
    {
        /// <summary>
        /// Fills the collection with the filters the user saved (GetFilterSetting), or with the
        /// default ones when nothing was saved, then applies DefaultFilters.
        /// </summary>
        public virtual void LoadFilters(bool loadItems = true)
        {
            FilterCollectionSettings saved = GetFilterSetting();
            if (saved == null || saved.SelectedFilters == null)
            {
                Initialize(loadItems);
                return;
            }

            Clear();
            foreach (string key in saved.SelectedFilters.Distinct())
            {
                IFilter filter = CreateFilter(key, loadItems);
                if (filter != null)
                    Add(filter);
            }
            ApplySettings(saved, loadItems);
            ApplySettings(DefaultFilters, loadItems);
        }

        /// <summary>
        /// The filters the current user saved for this collection; null when none.
        /// </summary>
        public virtual FilterCollectionSettings GetFilterSetting()
        {
            UserSettings userSettings = BTUserSettings.GetByKey(GetFiltersKey(), Context, false);
            if (userSettings == null || string.IsNullOrWhiteSpace(userSettings.Value))
                return null;

            UISettingsList settingsList = JsonConvert.DeserializeObject<UISettingsList>(userSettings.Value, new JsonUISettingsConverter());
            return settingsList?.Get<FilterCollectionSettings>(FilterCollectionSettings.c_Name);
        }

        /// <summary>
        /// Saves the user's choice of filters for this collection, beside the other settings kept
        /// under the same key.
        /// </summary>
        public virtual Status SaveFilters(FilterCollectionSettings settings)
        {
            if (settings == null || Context == null)
                return Status.InvalidArguments;

            string key = GetFiltersKey();
            UserSettings userSettings = BTUserSettings.GetByKey(key, Context, false);
            UISettingsList settingsList = null;
            if (userSettings == null)
            {
                userSettings = new UserSettings(Context);
                userSettings.Key = key;
                userSettings.UserId = Context.CurrentLoginId;
            }
            else if (!string.IsNullOrWhiteSpace(userSettings.Value))
            {
                settingsList = JsonConvert.DeserializeObject<UISettingsList>(userSettings.Value, new JsonUISettingsConverter());
            }

            settingsList = settingsList ?? new UISettingsList();
            settingsList.RemoveAll(x => x.Name == FilterCollectionSettings.c_Name);
            settingsList.Add(settings);

            userSettings.Value = JsonConvert.SerializeObject(settingsList, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
            return userSettings.Save();
        }
    }
}
