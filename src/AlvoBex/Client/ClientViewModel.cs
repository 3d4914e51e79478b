/*
 * Client row holding its id, the linked actor's id and name, and a number kept as text.
 */
namespace AlvoBex.Client
{
    public class ClientViewModel
    {
        public int Id { get; set; }
        public int ActorId { get; set; }
        public string ActorName { get; set; }
        public string Number { get; set; }

    }
}
