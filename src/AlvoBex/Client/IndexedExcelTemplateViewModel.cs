/*
 * Indexed summary of an Excel template: Id, Name, Description, DataType and FilePath, without the
 * classification links that ExcelTemplateViewModel carries.
 */
namespace AlvoBex.Client
{
    public class IndexedExcelTemplateViewModel
    {
        public IndexedExcelTemplateViewModel()
        {

        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int DataType { get; set; }
        public string FilePath { get; set; }
    }
}
