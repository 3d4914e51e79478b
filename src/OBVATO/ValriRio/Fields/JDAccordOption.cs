namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// An agreement field, "ACCORD TAG \si status ...": the text after it is worded to agree in
    /// gender and number with the value of the tag's field.
    /// </summary>
    public class JDAccordOption : JDFieldOption
    {
        public JDAccordOption()
        {
        }

        public JDAccordOption(string code) : base(code)
        {
        }

        protected override string Keyword { get { return "ACCORD"; } }
    }
}
