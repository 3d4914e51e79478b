using System;
using System.Collections.Generic;

namespace OBVATO.Core.Serialization
{
    /// <summary>
    /// A form in an export package, version 1.0: its name, its item links, its classification dependencies (source item ids), its options, its matter type (by key) and its intervenor roles.
    /// </summary>
    public class Form_1_0 : SerializableObject
    {
        public LocalizableString_2_0 Name { get; set; }

        public List<FormItemLink_1_0> ItemLinks { get; set; }

        public List<int[]> SrcClassificationDependencies { get; set; }

        public bool ApprovalRequired { get; set; }

        public bool IsGuide { get; set; }

        public bool NoApproverSelection { get; set; }

        public bool HideDescription { get; set; }

        public bool DisplayMatterNumber { get; set; }

        public DateTime? Start { get; set; }

        public DateTime? End { get; set; }

        public string MatterDescription { get; set; }

        public string MatterTypeKey { get; set; }

        public bool Repititive { get; set; }

        public string MainMatterDesc { get; set; }

        public List<FormIntervenorRole_1_0> Roles { get; set; }
    }

    /// <summary>
    /// Registers the creator so the serializer can build this type by name.
    /// </summary>
    public class Form_1_0Factory : SerializableObjectFactoryRegister<Form_1_0>
    {
        public Form_1_0Factory() : base(() => new Form_1_0())
        {
        }
    }
}
