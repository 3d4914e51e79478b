/*
 * Conflict search filter with search text, an actor, a registration key, and matter and client ids
 * to leave out.
 */
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class ConflictListForm : ListForm
    {
        public string SearchedText { get; set; }
        public int ActorId { get; set; }
        public string ConflictRegistrationKey { get; set; }
        public int[] ExcludeMatterIds { get; set; }
        public int[] ExcludeClientIds { get; set; }
    }
}
