/*
 * Client list filter that adds only an active-view choice to ListForm.
 */
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class ClientListForm : ListForm
    {
        public ActiveViewType ActiveViewType { get; set; }
    }
}
