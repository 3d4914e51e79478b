using System.Collections.Generic;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// A form template in an export package, version 1.0 (FormTemplateConverter): the classifications the forms use, the form group's classification dependencies (source item ids), the form items, their conditions and the forms.
    /// </summary>
    public class FormTemplate_1_0 : SerializableObject
    {
        public List<ClassificationDef_1_0> RelatedClassifications { get; set; }

        public List<int[]> SrcClassificationDependencies { get; set; }

        public List<FormItem_1_0> Items { get; set; }

        public List<FormItemCondition_1_0> ItemConditions { get; set; }

        public List<Form_1_0> Forms { get; set; }
    }

    /// <summary>
    /// Registers the creator so the serializer can build this type by name.
    /// </summary>
    public class FormTemplate_1_0Factory : SerializableObjectFactoryRegister<FormTemplate_1_0>
    {
        public FormTemplate_1_0Factory() : base(() => new FormTemplate_1_0())
        {
        }
    }
}
