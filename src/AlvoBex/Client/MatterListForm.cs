/*
 * List criteria for matters, extending ListForm with filters on state, ids, actor, client or
 * supplier side, number, responsible, emails and view type.
 */
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class MatterListForm : ListForm
    {
        public bool NotClosed { get; set; }
        public int[] MattersIds { get; set; }
        public int? ActorId { get; set; } = null;
        public bool SuppliersOnly { get; set; } = false;
        public bool ClientsOnly { get; set; } = false;
        public string Number { get; set; }
        /// <summary>
        /// Nullable, so leaving it unset is distinct from both true and false.
        /// </summary>
        public bool? SearchExact { get; set; }
        public int? ResponsibleId { get; set; } = null;
        public string[] Emails { get; set; }
        public ActiveViewType ActiveViewType { get; set; }
    }

}
