using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Core
{
    /// <summary>
    /// Maps setting names to factories, so a saved setting can be rebuilt as its concrete type.
    /// </summary>
    public class UISettingCreators : Singleton<UISettingCreators>
    {
		private Dictionary<string, Func<UISettings>> m_Creators;
		private UISettingCreators()
		{
			m_Creators = new Dictionary<string, Func<UISettings>>();
		}

        /// <summary>
        /// Creates a setting instance.
        /// </summary>
        /// <param name="name">The name of the setting.</param>
        /// <returns>Returns the instance that was created.</returns>
        public UISettings CreateInstance(string name)
        {
            // An unknown name yields null rather than an exception.
            if (!m_Creators.ContainsKey(name))
            {
                return null;
            }
            return m_Creators[name]();
        }

        /// <summary>
        /// Registers a setting.
        /// </summary>
        /// <param name="name">The name of the setting.</param>
        /// <param name="creator">The creator function which will create an instance of the settings.</param>
        public void Register(string name, Func<UISettings> creator)
		{
			// Dictionary.Add throws on a duplicate name, so each name can be registered only once.
			m_Creators.Add(name, creator);
		}
	}
}
