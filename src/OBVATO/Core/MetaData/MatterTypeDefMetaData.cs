/*
 * Describes a matter type's custom fields as sections of field definitions, with names and labels
 * held in string-keyed dictionaries. A section may instead be a table of rows. These are plain
 * auto-properties that raise no change notifications.
 */
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class MatterTypeDefMetaData : BaseMetaData
    {
        public List<CustomMatterMetaDataDefSection> CustomMetaDataDefSections { get; set; }
        public bool AuthorizedActorsWarning { get; set; }
    }

    public class CustomMatterMetaDataDefSection
    {
        public string Key { get; set; }
        public Dictionary<string, string> SectionName { get; set; }
        public List<CustomMatterMetaDataDef> CustomMetaDataDefs { get; set; }

        /// <summary>
        /// Rows reuse the row type from the custom matter values. Nothing here ties IsTable to Rows
        /// being present.
        /// </summary>
        public bool IsTable { get; set; }
        public List<CustomMatterMetaDataTableRow> Rows { get; set; }
    }

    public class CustomMatterMetaDataDef
    {
        public bool IsRequired { get; set; }
        public string Key { get; set; }
        public Dictionary<string, string> Label { get; set; }
        public int? ObjectId { get; set; }
        public CustomMatterMetaDataType DataType { get; set; }
        /// <summary>
        /// Holds an entry of the same typed-slot kind used for stored values, so a definition can
        /// carry a value alongside its DataType.
        /// </summary>
        public CustomMatterMetaDataKeyValue Data { get; set; }
        public decimal? ColWidth { get; set; }
    }

    public class MatterTypeDefMetaDataFactory : MetaDataFactoryRegister<MatterTypeDefMetaData>
    {
        public MatterTypeDefMetaDataFactory() : base(() => new MatterTypeDefMetaData())
        {
        }
    }
}
