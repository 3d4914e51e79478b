namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// A list field, "JLST TAG \sw value ...": the bloc BlocTag repeated for each record of the
    /// group named by the tag (WRK, AVP, WKA, AVP_WKA, CRA, IRI, SHT, MCT), filtered by the
    /// selections.
    /// </summary>
    public class JDLstOption : JDFieldOption
    {
        private const string c_BlocTag = "bt";
        private const string c_MultipleSeparator = "ms";
        private const string c_NbrColumn = "nc";
        private const string c_CorpoActiveOnly = "ao";
        private const string c_CorpoShareholderVoting = "sv";
        private const string c_RemoveCorpoTitleDuplicate = "rd";
        private const string c_IndividualRegisterType = "ir";

        public JDLstOption()
        {
        }

        /// <summary>
        /// Reads the field code; with blocTag only, a new list option for that bloc.
        /// </summary>
        public JDLstOption(string code = null, string blocTag = null) : base(code)
        {
            if (blocTag != null) BlocTag = blocTag;
        }

        protected override string Keyword { get { return "JLST"; } }

        public string BlocTag { get { return GetSwitch(c_BlocTag) ?? string.Empty; } set { SetSwitch(c_BlocTag, value); } }
        public string MultipleSeparator { get { return GetSwitch(c_MultipleSeparator); } set { SetSwitch(c_MultipleSeparator, value); } }
        public int NbrColumn { get { return GetIntSwitch(c_NbrColumn) ?? 0; } set { SetIntSwitch(c_NbrColumn, value > 0 ? value : (int?)null); } }
        public bool? CorpoActiveOnly { get { return GetBoolSwitch(c_CorpoActiveOnly); } set { SetBoolSwitch(c_CorpoActiveOnly, value); } }
        /// <summary>
        /// 0 all shareholders, 1 the voting ones only, 2 the non-voting ones only.
        /// </summary>
        public int? CorpoShareholderVoting { get { return GetIntSwitch(c_CorpoShareholderVoting); } set { SetIntSwitch(c_CorpoShareholderVoting, value); } }
        public bool? RemoveCorpoTitleDuplicate { get { return GetBoolSwitch(c_RemoveCorpoTitleDuplicate); } set { SetBoolSwitch(c_RemoveCorpoTitleDuplicate, value); } }
        /// <summary>
        /// The individual register an IRI list goes through.
        /// </summary>
        public string IndividualRegisterType { get { return GetSwitch(c_IndividualRegisterType) ?? string.Empty; } set { SetSwitch(c_IndividualRegisterType, value); } }
    }
}
