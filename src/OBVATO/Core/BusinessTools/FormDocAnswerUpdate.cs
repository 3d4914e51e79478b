/*
 * Holds one updated answer for a form item link.
 */
namespace OBVATO.Core.BusinessTools
{
    public class FormDocAnswerUpdate
    {
        public int FormItemLinkId { get; set; }
        public string Answer { get; set; }
        public string FormGuidId { get; set; }
    }
}
