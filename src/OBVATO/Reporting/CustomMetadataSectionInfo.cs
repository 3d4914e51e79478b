/*
 * Describes a named block of custom report metadata, held either as label/value items or, when
 * IsTable is set, as column headers plus rows whose cells are label/value items.
 */
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    public class CustomMetadataSectionInfo
    {
        #region Constructor

        /// <summary>
        /// Only Items is created here; Headers and Rows stay null until a caller assigns them.
        /// </summary>
        public CustomMetadataSectionInfo()
        {
            Items = new List<CustomMetadataSectionItemInfo>();
        }

        #endregion

        #region Properties

        public string Name { get; set; }

        public List<CustomMetadataSectionItemInfo> Items { get; set; }

        public bool IsTable { get; set; }

        public List<string> Headers { get; set; }

        public List<CustomMetadataSectionRowInfo> Rows { get; set; }

        #endregion
    }

    public class CustomMetadataSectionRowInfo
    {
        public List<CustomMetadataSectionItemInfo> Values { get; set; }
    }

    public class CustomMetadataSectionItemInfo
    {
        #region Properties

        public string Label { get; set; }
        public string Value { get; set; }

        #endregion
    }
}
