/*
 * Value types for custom matter metadata, numbered implicitly from zero with Boolean first.
 */
using System;

namespace OBVATO.Core.MetaData
{
    public enum CustomMatterMetaDataType
    {
        Boolean,
        Integer,
        Decimal,
        Time,
        Date,
        Text,
        Hyperlink,
        Percentage,
        Classification,
        MatterLink
    }
}
