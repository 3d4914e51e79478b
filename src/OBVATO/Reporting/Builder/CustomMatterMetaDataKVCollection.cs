using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// The custom field values of one matter: Item1 is the id of the matter's type and Item2 its
    /// values. The type id and a value's Key, joined by "|", give the key under which the report
    /// builders file the field definitions of each matter type.
    /// </summary>
    public class CustomMatterMetaDataKVCollection : Tuple<int, List<CustomMatterMetaDataKeyValue>>
    {
        public CustomMatterMetaDataKVCollection(int matterId, Context context)
            : this(Singleton<MatterCreator>.Instance.Create(matterId, context))
        {
        }

        private CustomMatterMetaDataKVCollection(Matter matter)
            : base(matter != null ? matter.MatterTypeId : 0,
                   matter != null && matter.CustomMetaData != null && matter.CustomMetaData.CustomMatterMetaDataKeyValues != null
                       ? matter.CustomMetaData.CustomMatterMetaDataKeyValues
                       : new List<CustomMatterMetaDataKeyValue>())
        {
        }
    }
}
