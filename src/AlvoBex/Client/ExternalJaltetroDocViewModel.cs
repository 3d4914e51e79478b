/*
 * Flat record tying an external document, by ExternalId and Source, to a matter, office, user and
 * folder, each given both as an id and as a display name or number.
 */
namespace AlvoBex.Client
{
    public class ExternalJaltetroDocViewModel
    {
        public int Id { get; set; }

        public string ExternalId { get; set; }

        public string Source { get; set; }

        public int MatterId { get; set; }

        public int OfficeId { get; set; }

        public int UserActorId { get; set; }

        public int FolderId { get; set; }

        public string FileName { get; set; }

        public string MatterNumber { get; set; }

        public string OfficeName { get; set; }

        public string UserActorName { get; set; }

        public string FolderName { get; set; }
    }
}
