namespace OBVATO.DataImporter.MatterXml
{
    /// <summary>
    /// The client of the file, a person: cl_sex is "F" for a woman, cl_birthdate and cl_sin as
    /// text, cl_associate_resp_id the employee number of the client's responsible.
    /// </summary>
    public class ClientOmnis
    {
        public IdOmnis cl_no { get; set; }
        public string cl_name { get; set; }
        public string cl_firstname { get; set; }
        public string cl_sex { get; set; }
        public string cl_birthdate { get; set; }
        public string cl_sin { get; set; }
        public AddressOmnis residence_address { get; set; }
        public string cl_tel_residence { get; set; }
        public string cl_cell { get; set; }
        public string cl_associate_resp_id { get; set; }
        public MatterOmnis matter { get; set; }
    }
}
