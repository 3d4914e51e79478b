/*
 * Picks the concrete UISettings class by the JSON "Name" value through UISettingCreators; an
 * unregistered name gives null.
 */
using OBVATO.Utilities;
using Newtonsoft.Json.Linq;
using System;

namespace OBVATO.Core
{
    public class JsonUISettingsConverter : JsonCreationConverter<UISettings>
    {
        public override UISettings Create(Type objectType, JObject jsonObject)
        {
            return Singleton<UISettingCreators>.Instance.CreateInstance(jsonObject["Name"].ToString());
        }
    }
}
