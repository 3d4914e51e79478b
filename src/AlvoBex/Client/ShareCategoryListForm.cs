/*
 * Share category filter for one CorpoId, with a view, a date, an optional transaction type and a
 * show-all toggle.
 */
using System;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class ShareCategoryListForm : ListForm
    {
        public int CorpoId { get; set; }
        public ActiveViewType ActiveViewType { get; set; }
        public DateTime? ActiveDate { get; set; }
        public int? TransactionType { get; set; }
        public bool ShowAllCategories { get; set; }
    }
}
