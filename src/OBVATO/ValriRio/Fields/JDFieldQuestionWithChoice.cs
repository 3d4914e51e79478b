using System.Collections.Generic;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// A question answered by picking among Choices; the answer holds the AnswerRefId of each
    /// choice picked.
    /// </summary>
    public class JDFieldQuestionWithChoice : IJDFieldQuestion
    {
        public JDFieldQuestionWithChoice()
        {
            Choices = new List<JDFieldChoice>();
        }

        public string Question { get; set; }
        public string Anwser { get; set; }
        public string BlocTag { get; set; }
        /// <summary>
        /// The group the choices are drawn from (the ask field's tag).
        /// </summary>
        public string GroupCode { get; set; }
        public List<JDFieldChoice> Choices { get; set; }
        public bool AllowMultipleAnswer { get; set; }
        public string MultipleSeparator { get; set; }
        public string SelectedCorpoTitle { get; set; }
    }
}
