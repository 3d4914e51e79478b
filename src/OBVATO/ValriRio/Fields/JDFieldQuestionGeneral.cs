namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// A question answered with free text.
    /// </summary>
    public class JDFieldQuestionGeneral : IJDFieldQuestion
    {
        public string Question { get; set; }
        public string Anwser { get; set; }
        public string BlocTag { get; set; }
    }
}
