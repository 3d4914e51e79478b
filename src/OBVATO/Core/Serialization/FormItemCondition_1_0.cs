/*
 * A serializable form item condition holding a source item id, a source parent item id and an
 * answer string. Its factory registers a creator the same way.
 */
namespace OBVATO.Core.Serialization
{
    public class FormItemCondition_1_0 : SerializableObject
    {
        public int SrcItemId { get; set; }

        public int SrcParentItemId { get; set; }

        public string Answer { get; set; }
    }

    public class FormItemCondition_1_0Factory : SerializableObjectFactoryRegister<FormItemCondition_1_0>
    {
        public FormItemCondition_1_0Factory() : base(() => new FormItemCondition_1_0())
        {

        }
    }
}
