/*
 * Document list filter by class id, a set of object ids and an actor.
 */
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class JaltetroDocListForm : ListForm
    {
        public int ClassId { get; set; }
        public int[] ObjectIds { get; set; }
        public int ActorId { get; set; }

    }
}
