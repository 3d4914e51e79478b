using System.Collections.Generic;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// A form item in an export package, version 1.0: its id in the source database, its label, kind and names, and the settings of its metadata (actors by name, roles by key, its classification, its folder).
    /// </summary>
    public class FormItem_1_0 : SerializableObject
    {
        public int SrcId { get; set; }

        public LocalizableString_2_0 Label { get; set; }

        public FormItemTypes ItemType { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        public string ServiceClassName { get; set; }

        public List<string> AvailableActors { get; set; }

        public List<string> AvailableRoleKeys { get; set; }

        public bool AllowMultiSelection { get; set; }

        public bool AllowTime { get; set; }

        public MultiChoiceType MultipleChoicesType { get; set; }

        public List<Dictionary<string, string>> MultipleChoicesText { get; set; }

        public bool DisplayAsDropDown { get; set; }

        public ActorChoiceType ActorChoiceType { get; set; }

        public Dictionary<string, string> ButtonLabel { get; set; }

        public bool FixedCount { get; set; }

        public int MaxCount { get; set; }

        public bool Repeatable { get; set; }

        public ClassificationDef_1_0 ClassificationDef { get; set; }

        public int? JaltetroFolderId { get; set; }
    }

    /// <summary>
    /// Registers the creator so the serializer can build this type by name.
    /// </summary>
    public class FormItem_1_0Factory : SerializableObjectFactoryRegister<FormItem_1_0>
    {
        public FormItem_1_0Factory() : base(() => new FormItem_1_0())
        {
        }
    }
}
