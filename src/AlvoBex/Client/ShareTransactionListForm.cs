/*
 * Transaction filter with the same fields as ShareCategoryListForm, minus ShowAllCategories.
 */
using System;
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class ShareTransactionListForm : ListForm
    {
        public int CorpoId { get; set; }
        public ActiveViewType ActiveViewType { get; set; }
        public DateTime? ActiveDate { get; set; }
        public int? TransactionType { get; set; }
    }
}
