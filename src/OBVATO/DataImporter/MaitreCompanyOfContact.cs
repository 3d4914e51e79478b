/*
 * Bare link record pairing ContactID with CompanyContactID, with no logic.
 */
namespace OBVATO.DataImporter
{
    public class MaitreCompanyOfContact
    {
        public int ContactID { get; set; }
        public int CompanyContactID { get; set; }
        

    }
}
