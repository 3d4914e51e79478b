using System.Collections.Generic;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// A classification in an export package, version 1.0: its id in the source database, its name and its items.
    /// </summary>
    public class ClassificationDef_1_0 : SerializableObject
    {
        public int SrcId { get; set; }

        public LocalizableString_2_0 Name { get; set; }

        public List<ClassificationItem_1_0> Childs { get; set; }
    }

    /// <summary>
    /// Registers the creator so the serializer can build this type by name.
    /// </summary>
    public class ClassificationDef_1_0Factory : SerializableObjectFactoryRegister<ClassificationDef_1_0>
    {
        public ClassificationDef_1_0Factory() : base(() => new ClassificationDef_1_0())
        {
        }
    }
}
