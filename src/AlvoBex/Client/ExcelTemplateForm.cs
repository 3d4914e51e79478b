/*
 * Excel template record with a file path, a macro flag and classification links.
 */
using System.Collections.Generic;

namespace AlvoBex.Client
{
    public class ExcelTemplateForm
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// DataType is a bare int; ExcelTemplateListForm filters on it.
        /// </summary>
        public int DataType { get; set; }

        public string FilePath { get; set; }

        public int CopyOf { get; set; }

        public bool WithMacro { get; set; }

        public IEnumerable<ClassificationItemLinkForm> Classifications { get; set; }
    }
}
