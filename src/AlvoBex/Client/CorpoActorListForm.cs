/*
 * List filter that adds an id and an active-view choice to ListForm.
 */
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class CorpoActorListForm : ListForm
    {
        public int Id { get; set; }
        public ActiveViewType ActiveViewType { get; set; }
    }
}
