/*
 * Links a contact ID and a role type ID to a dossier; FromTblClient is a plain bool flag that is
 * false by default.
 */
namespace OBVATO.DataImporter
{
    public class MaitreDossierContact
    {
        public int ContactID { get; set; }
        public int RoleTypeID { get; set; }


        public bool FromTblClient { get; set; }
    }
}
