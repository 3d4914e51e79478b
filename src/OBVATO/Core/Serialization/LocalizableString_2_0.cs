using System.Collections.Generic;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// A localizable string in an export package, version 2.0: its texts by language and, for a
    /// system entry, its system id.
    /// </summary>
    public class LocalizableString_2_0 : SerializableObject
    {
        public int SystemId { get; set; }

        public bool IsSystem { get; set; }

        public Dictionary<string, string> Values { get; set; }
    }

    public class LocalizableString_2_0Factory : SerializableObjectFactoryRegister<LocalizableString_2_0>
    {
        public LocalizableString_2_0Factory() : base(() => new LocalizableString_2_0())
        {
        }
    }
}
