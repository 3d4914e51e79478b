/*
 * Content filter with one optional type id, a type-id array and an active view.
 */
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class DocContentListForm : ListForm
    {
        public int? ContentTypeId { get; set; }
        public int[] ContentTypeIds { get; set; }
        public ActiveViewType ActiveViewType { get; set; }
    }
}
