/*
 * Top-level serialized payload gathering an instance name with lists of classification definitions
 * and items, moral and physical actors, contacts, clients and matters. Explicit Order values fix
 * the element sequence from InstanceName through Matters, so a reader sees the lists in the same
 * positions every time.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace OBVATO.DataContracts
{
    [DataContract(Name = "JCDataContainer", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCJCDataContainer
    {
        /// <summary>
        /// With EmitDefaultValue true, a null InstanceName is still written, as a nil element,
        /// unlike the lists.
        /// </summary>
        [DataMember(Name = "InstanceName", EmitDefaultValue = true, Order = 0)]
        public string InstanceName { get; set; }
        

        /// <summary>
        /// Any list left null is omitted; IsRequired false lets a reader accept a payload without
        /// it and leave the property null.
        /// </summary>
        [DataMember(Name = "ClassificationDefs", EmitDefaultValue = false, IsRequired = false, Order = 1)]
        public List<DCClassificationDef> ClassificationDefs { get; set; }

        [DataMember(Name = "ClassificationItems", EmitDefaultValue = false, IsRequired = false, Order = 2)]
        public List<DCClassificationItem> ClassificationItems { get; set; }

        //Moral Actors
        [DataMember(Name = "MoralActors", EmitDefaultValue = false, IsRequired = false, Order = 3)]
        public List<DCMoralActor> MoralActors { get; set; }

        //Physical Actors
        [DataMember(Name = "PhysicalActors", EmitDefaultValue = false, IsRequired = false, Order = 4)]
        public List<DCPhysicalActor> PhysicalActors { get; set; }

        //Contacts
        [DataMember(Name = "Contacts", EmitDefaultValue = false, IsRequired = false, Order = 5)]
        public List<DCContact> Contacts { get; set; }

        // Clients
        [DataMember(Name = "Clients", EmitDefaultValue = false, IsRequired = false, Order = 6)]
        public List<DCClient> Clients { get; set; }

        // Matters
        [DataMember(Name = "Matters", EmitDefaultValue = false, IsRequired = false, Order = 7)]
        public List<DCMatter> Matters { get; set; }
    }
}
