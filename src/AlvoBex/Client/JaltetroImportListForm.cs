/*
 * Import list filter built on BaseListForm rather than ListForm, adding a parent id.
 */
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class JaltetroImportListForm : BaseListForm
    {
        public int ParentId { get; set; }
    }
}
