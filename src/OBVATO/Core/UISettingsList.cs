using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core
{
    /// <summary>
    /// A list of UI settings in which each name occurs at most once.
    /// </summary>
    public class UISettingsList : List<UISettings>
    {
        public new void Add(UISettings setting)
        {
            // Uniqueness is checked by name alone, whatever the type of the setting.
            if (this.Get<UISettings>(setting.Name) == null)
            {
                base.Add(setting);
            }
            else
            {
                throw new Exception("Try to add the same setting twice!");
            }
        }

        /// <summary>
        /// Gets a setting by its name.
        /// </summary>
        /// <typeparam name="T">The UI setting derived type.</typeparam>
        /// <param name="name">The name of the setting.</param>
        /// <returns>Returns null if the setting with the specified name does not exist in the settings collection.</returns>
        public T Get<T>(string name) where T : UISettings
        {
            // Returns null both when the name is missing and when the found setting is not a T.
            return this.FirstOrDefault(x => x.Name == name) as T;
        }
    }
}
