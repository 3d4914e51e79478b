namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Names the schema steps and data objects share: schema names, the update user's code,
    /// table and column names and the class names their loggers are named after.
    /// </summary>
    internal static class C
    {
        public const string publicSchema = "public";
        public const string indexed_data = "indexed_data";
        public const string CoreLoginIndexed = "CoreLoginIndexed";
        public const string Data_je_mandat = "data_je_mandat";

        /// <summary>The user code the schema migrations save under.</summary>
        public const string Code_jcupdate = "jcupdate";

        public const string subledger_transaction = "subledger_transaction";
        public const string mode = "mode";

        public const string AggregateObject = "OBVATO.Core.DataObjects.AggregateObject";
        public const string FunctionAccessPrivileges = "FunctionAccessPrivileges";
        public const string SequenceAccessPrivileges = "SequenceAccessPrivileges";
        public const string TableAccessPrivileges = "TableAccessPrivileges";
    }
}
