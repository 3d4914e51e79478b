using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    /// <summary>
    /// All three filters are nullable and go out as null when unset; ATJaltetro.GetAvailableFolders
    /// posts this form.
    /// </summary>
    public class JaltetroFolderListForm : ListForm
    {
        public int? ObjectClassId { get; set; }
        public int? ObjectId { get; set; }
        public int? ParentId { get; set; } 
    }
}
