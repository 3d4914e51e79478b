using System.Collections.Generic;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// A classification item in an export package, version 1.0: its id in the source database, its name and its child items.
    /// </summary>
    public class ClassificationItem_1_0 : SerializableObject
    {
        public int SrcId { get; set; }

        public LocalizableString_2_0 Name { get; set; }

        public List<ClassificationItem_1_0> Childs { get; set; }
    }

    /// <summary>
    /// Registers the creator so the serializer can build this type by name.
    /// </summary>
    public class ClassificationItem_1_0Factory : SerializableObjectFactoryRegister<ClassificationItem_1_0>
    {
        public ClassificationItem_1_0Factory() : base(() => new ClassificationItem_1_0())
        {
        }
    }
}
