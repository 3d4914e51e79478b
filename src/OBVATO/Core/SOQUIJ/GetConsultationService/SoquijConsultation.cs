using System;
using System.Runtime.Serialization;

namespace OBVATO.Core.SOQUIJ.GetConsultationService
{
    /// <summary>
    /// One billed consultation of the service: its id at the service, when it was made, the
    /// reference the user gave for it (the matter number), what was consulted and its cost.
    /// </summary>
    [DataContract(Name = "Consultation", Namespace = "https://soquij.qc.ca/servicespubliques")]
    public class SoquijConsultation
    {
        [DataMember(Order = 0)]
        public string Id { get; set; }

        [DataMember(Order = 1)]
        public DateTime Date { get; set; }

        [DataMember(Order = 2)]
        public string Reference { get; set; }

        [DataMember(Order = 3)]
        public string Description { get; set; }

        [DataMember(Order = 4)]
        public decimal Amount { get; set; }
    }
}
