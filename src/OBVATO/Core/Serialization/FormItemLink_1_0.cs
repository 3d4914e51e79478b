using System.Collections.Generic;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// A link of a form to a form item in an export package, version 1.0: the item (its source id), its options and its child links.
    /// </summary>
    public class FormItemLink_1_0 : SerializableObject
    {
        public int SrcItemId { get; set; }

        public List<FormItemLink_1_0> Childs { get; set; }

        public bool IsRequired { get; set; }

        public bool IsNoteTransfer { get; set; }
    }

    /// <summary>
    /// Registers the creator so the serializer can build this type by name.
    /// </summary>
    public class FormItemLink_1_0Factory : SerializableObjectFactoryRegister<FormItemLink_1_0>
    {
        public FormItemLink_1_0Factory() : base(() => new FormItemLink_1_0())
        {
        }
    }
}
