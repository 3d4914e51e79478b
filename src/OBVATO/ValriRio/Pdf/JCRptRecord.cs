using System.Collections.Generic;
using System.Xml.Serialization;

namespace OBVATO.ValriRio.Pdf
{
    /// <summary>
    /// A record slot of a layout page: its cells are filled with one record of the repeater.
    /// </summary>
    public class JCRptRecord
    {
        [XmlArrayItem("Cell")]
        public List<JCRptCell> RecordCells { get; set; } = new List<JCRptCell>();
    }
}
