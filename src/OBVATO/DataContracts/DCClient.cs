/*
 * Serialized client record tying an actor to a client number, ids of a responsible, a respondent,
 * a corresponding address and emails, classifications and a validity period.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace OBVATO.DataContracts
{
    [DataContract(Name = "Client", Namespace = "http://namespace.fenmero.ca/DataContracts/1/0")]
    public class DCClient : IDCObject
    {
        [DataMember(Name = "Id", EmitDefaultValue = false)]
        public string Id { get; set; }

        /// <summary>
        /// Unlike the other members, ActorId keeps EmitDefaultValue at true, so a null ActorId is
        /// still written as a nil element.
        /// </summary>
        [DataMember(Name = "ActorId")]
        public string ActorId { get; set; }

        [DataMember(Name = "Number", EmitDefaultValue = false)]
        public string Number { get; set; }

        [DataMember(Name = "ResponsibleId", EmitDefaultValue = false)]
        public string ResponsibleId { get; set; }

        [DataMember(Name = "ClassificationItemLinks", EmitDefaultValue = false)]
        public List<DCClassificationItemLink> Classifications { get; set; }

        [DataMember(Name = "RespondentId", EmitDefaultValue = false)]
        public string RespondentId { get; set; }

        [DataMember(Name = "CorrespondingAddressId", EmitDefaultValue = false)]
        public string CorrespondingAddressId { get; set; }

        /// <summary>
        /// Holds email ids rather than emails; a null array is omitted, an empty one is written.
        /// </summary>
        [DataMember(Name = "EmailIds", EmitDefaultValue = false)]
        public string[] EmailIds { get; set; }

        /// <summary>
        /// Element names here are Start and End, while the actor and contact contracts use
        /// StartDate and EndDate for the same properties.
        /// </summary>
        [DataMember(Name = "Start", EmitDefaultValue = false)]
        public DateTime? Start { get; set; }

        [DataMember(Name = "End", EmitDefaultValue = false)]
        public DateTime? End { get; set; }

    }
}
