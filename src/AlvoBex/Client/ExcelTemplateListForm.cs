/*
 * Filters templates by one optional data type, by a set of them, or by name.
 */
using OBVATO.WebApi.Client;

namespace AlvoBex.Client
{
    public class ExcelTemplateListForm : ListForm
    {
        public int? DataType { get; set; }
        public int[] DataTypes { get; set; }
        public string Name { get; set; }  
    }
}
