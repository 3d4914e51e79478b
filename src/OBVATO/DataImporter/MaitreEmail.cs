/*
 * One email address with its own ID and an int email-type reference, held in MaitreContact.Emails.
 */
namespace OBVATO.DataImporter
{
    public class MaitreEmail
    {
        public int ID { get; set; }
        public string Email { get; set; }
        public int pMMEmailTypeID { get; set; }
    }
}
