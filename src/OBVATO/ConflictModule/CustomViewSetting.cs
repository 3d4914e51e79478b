/*
 * Maps one saved custom view from the stored WebSettings JSON, with snake_case names such as
 * view_name bound to these properties.
 */
using System;

namespace OBVATO.ConflictModule
{
    public class CustomViewSetting
    {
        [Newtonsoft.Json.JsonProperty("view_name")]
        public string viewName { get; set; }

        [Newtonsoft.Json.JsonProperty("view_associated")]
        public string viewAssociated { get; set; }

        [Newtonsoft.Json.JsonProperty("columns")]
        public object columns { get; set; }

        [Newtonsoft.Json.JsonProperty("filters")]
        public object filters { get; set; }

        [Newtonsoft.Json.JsonProperty("customSettings")]
        public object customSettings { get; set; }

        /// <summary>
        /// GetDefaultCustomViewParams only accepts views where this is true.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("isSystem")]
        public Boolean IsSystem { get; set; }
    }
}
