using System;

namespace OBVATO.Core.SOQUIJ.GetConsultationService
{
    /// <summary>
    /// Request message of the GetConsultation operation of the web service: the consultations
    /// billed to one subscriber account of the organism since a date.
    /// </summary>
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetConsultation", WrapperNamespace = "https://soquij.qc.ca/servicespubliques", IsWrapped = true)]
    public partial class GetConsultationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "https://soquij.qc.ca/servicespubliques", Order = 0)]
        public string pAcces;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "https://soquij.qc.ca/servicespubliques", Order = 1)]
        public string pMotPasse;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "https://soquij.qc.ca/servicespubliques", Order = 2)]
        public string pOrganismeID;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace = "https://soquij.qc.ca/servicespubliques", Order = 3)]
        public DateTime pDateDebut;

        public GetConsultationRequest()
        {
        }

        /// <summary>
        /// The account (access code and password) of the organism and the date from which its
        /// consultations are asked, named as the service names the fields of LoginClient.
        /// </summary>
        public GetConsultationRequest(string pAcces, string pMotPasse, string pOrganismeID, DateTime pDateDebut)
        {
            this.pAcces = pAcces;
            this.pMotPasse = pMotPasse;
            this.pOrganismeID = pOrganismeID;
            this.pDateDebut = pDateDebut;
        }
    }
}
