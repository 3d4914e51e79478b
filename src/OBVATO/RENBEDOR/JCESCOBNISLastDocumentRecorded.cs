using System;

namespace OBVATO.RENBEDOR
{
    /// <summary>
    /// The last document filed for a corporation, from a profile report: act code, form,
    /// description and filing date.
    /// </summary>
    public class JCESCOBNISLastDocumentRecorded
    {
        public string Act_Code { get; set; }
        public string Description { get; set; }
        public string Form { get; set; }
        public DateTime? Date { get; set; }
    }
}
