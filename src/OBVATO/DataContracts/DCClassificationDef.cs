/*
 * Serialized definition of a classification, with a localized name, an integer system id, a set of
 * flags and a list of integer links.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "ClassificationDef", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCClassificationDef : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public string Id { get; set; }

        [DataMember(Name = "Name", EmitDefaultValue = false)]
        public DCLocalizableString Name { get; set; }

        [DataMember(Name = "SystemId", EmitDefaultValue = false)]
        public int SystemId { get; set; }

        /// <summary>
        /// Each flag is omitted when false and defaults to false when absent, so only flags set to
        /// true appear in the output.
        /// </summary>
        [DataMember(Name = "IsEditable", EmitDefaultValue = false)]
        public Boolean IsEditable { get; set; }

        [DataMember(Name = "IsActive", EmitDefaultValue = false)]
        public Boolean IsActive { get; set; }

        [DataMember(Name = "IsUnique", EmitDefaultValue = false)]
        public Boolean IsUnique { get; set; }

        [DataMember(Name = "IsAlwaysVisible", EmitDefaultValue = false)]
        public Boolean IsAlwaysVisible { get; set; }

        [DataMember(Name = "IsObligatory", EmitDefaultValue = false)]
        public Boolean IsObligatory { get; set; }

        /// <summary>
        /// A null list is left out entirely, but an empty list is still written as an empty
        /// element.
        /// </summary>
        [DataMember(Name = "ClassDefLinks", EmitDefaultValue = false)]
        public List<int> ClassDefLinks { get; set; }

    }
}
