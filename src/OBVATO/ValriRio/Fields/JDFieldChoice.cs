using System;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// One answer offered for an ask field. AnswerRefId ("[PFX:classId:id]") is what the answer
    /// stores; Value and Description are shown, Filters are the roles the list can be filtered on.
    /// </summary>
    public class JDFieldChoice
    {
        public string AnswerRefId { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        public string[] Filters { get; set; }
    }
}
