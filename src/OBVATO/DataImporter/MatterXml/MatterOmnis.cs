using System.Collections.Generic;

namespace OBVATO.DataImporter.MatterXml
{
    /// <summary>
    /// The matter of the file. Dates and amounts are text (amounts with a comma or a dot as decimal mark);
    /// matter_language is "Français" or another language, matter_plaintiff_defender "Demandeur" when
    /// the client sues.
    /// </summary>
    public class MatterOmnis
    {
        public string matter_code { get; set; }
        public string matter_associate_resp_id { get; set; }
        public string matter_mandate { get; set; }
        public string matter_subject { get; set; }
        public string matter_language { get; set; }
        public string matter_plaintiff_defender { get; set; }
        public string matter_reference { get; set; }
        public string matter_code3 { get; set; }
        public string matter_code4 { get; set; }
        public AddressOmnis matter_event_address { get; set; }
        public string matter_claim_date { get; set; }
        public string matter_recourse_amount { get; set; }
        public string matter_settlement_amount { get; set; }
        public CourtFilesOmnis matter_court_files { get; set; }
        public string matter_name_of_insured { get; set; }
        public string matter_tel_of_insured { get; set; }
        public string matter_montant_contribution { get; set; }
        public List<MatterParticipantOmnis> matter_participants { get; set; }
    }
}
