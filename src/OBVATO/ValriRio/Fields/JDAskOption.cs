namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// An ask field, "JASK TAG \q "question" ...": a question put to the user before the merge.
    /// The tag names what the choices are drawn from (ADM, DIR, SHR, PER, CRA) or is free; the
    /// answer may repeat the bloc named by BlocTag once for each choice picked.
    /// </summary>
    public class JDAskOption : JDFieldOption
    {
        private const string c_Question = "qu";
        private const string c_DefaultAnswer = "da";
        private const string c_BlocTag = "bt";
        private const string c_AllowMultiple = "am";
        private const string c_MultipleSeparator = "ms";
        private const string c_NbrColumn = "nc";
        private const string c_CorpoActiveOnly = "ao";
        private const string c_CorpoShareholderVoting = "sv";
        private const string c_RemoveCorpoTitleDuplicate = "rd";

        public JDAskOption()
        {
        }

        public JDAskOption(string code) : base(code)
        {
        }

        protected override string Keyword { get { return "JASK"; } }

        public string Question { get { return GetSwitch(c_Question) ?? string.Empty; } set { SetSwitch(c_Question, value); } }
        public string DefaultAnswer { get { return GetSwitch(c_DefaultAnswer) ?? string.Empty; } set { SetSwitch(c_DefaultAnswer, value); } }
        /// <summary>
        /// The field code of the bloc repeated for each answer (see ContentBase.FieldCode).
        /// </summary>
        public string BlocTag { get { return GetSwitch(c_BlocTag) ?? string.Empty; } set { SetSwitch(c_BlocTag, value); } }
        public bool AllowMultiple { get { return GetBoolSwitch(c_AllowMultiple) ?? false; } set { SetBoolSwitch(c_AllowMultiple, value ? true : (bool?)null); } }
        /// <summary>
        /// The text put between the repeated blocs; null for none.
        /// </summary>
        public string MultipleSeparator { get { return GetSwitch(c_MultipleSeparator); } set { SetSwitch(c_MultipleSeparator, value); } }
        /// <summary>
        /// When above 0, the answers go into a table of that many columns.
        /// </summary>
        public int NbrColumn { get { return GetIntSwitch(c_NbrColumn) ?? 0; } set { SetIntSwitch(c_NbrColumn, value > 0 ? value : (int?)null); } }
        public bool? CorpoActiveOnly { get { return GetBoolSwitch(c_CorpoActiveOnly); } set { SetBoolSwitch(c_CorpoActiveOnly, value); } }
        /// <summary>
        /// 0 all shareholders, 1 the voting ones only, 2 the non-voting ones only.
        /// </summary>
        public int? CorpoShareholderVoting { get { return GetIntSwitch(c_CorpoShareholderVoting); } set { SetIntSwitch(c_CorpoShareholderVoting, value); } }
        public bool? RemoveCorpoTitleDuplicate { get { return GetBoolSwitch(c_RemoveCorpoTitleDuplicate); } set { SetBoolSwitch(c_RemoveCorpoTitleDuplicate, value); } }
    }
}
