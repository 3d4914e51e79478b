/*
 * Ids of the classification lists, plus ActivityStatusIds, a separate set of status numbers. As
 * static readonly fields the values are read at run time, cannot serve as switch case labels or
 * attribute arguments, and must be compared with ==. Ids 1 to 38 run without gaps, then the
 * bailiff lists start at 50.
 */
namespace OBVATO.Classes
{
    public static class ClassificationSystemIds
    {
        public static readonly int Occupations                  =  1;
        public static readonly int Cae                          =  2;
        public static readonly int NAICS                        =  3;
        public static readonly int ActivitySectors              =  4;
        public static readonly int LegacyClientCodification     =  5;
        public static readonly int DocumentType                 =  6;
        public static readonly int DocumentRevision             =  7;
        public static readonly int CapitalActions               =  8;
        public static readonly int LegacyClientList1            =  9;
        public static readonly int LegacyClientList2            = 10;
        public static readonly int MinuteBookSection            = 11;
        public static readonly int JZPublishedBy                = 12;
        public static readonly int IntervenorRole               = 13;
        public static readonly int IntervenorRelations          = 14;
        public static readonly int MatterTypes                  = 15;
        public static readonly int ActivityTypes                = 16;
        public static readonly int ActivityStatus               = 17;
        public static readonly int ColleagueRole                = 18;
        public static readonly int FeeClassification            = 19;
        public static readonly int TaxGroupTypes                = 20;
        public static readonly int ReceiptOnPayment             = 21;
        public static readonly int MatterStatus                 = 22;
        public static readonly int ReceiptOnRefund              = 23;
        public static readonly int ClientAssetType              = 24;
        public static readonly int ClosingMatterCode            = 25;
        public static readonly int SupplierDocument             = 26;
        public static readonly int AccountGroup                 = 27;

        /// <summary>
        /// Marked Obsolete, so the compiler warns at each use; while the field remains, 28 stays
        /// taken and ActivityDefTypes continues at 29.
        /// </summary>
        [System.Obsolete]
        public static readonly int VirtualWebFolder             = 28;

        public static readonly int ActivityDefTypes             = 29;
        public static readonly int ContentKeywords              = 30;
        public static readonly int LEDESEmployeeCode            = 31;
        public static readonly int TitlesAndFunctions           = 32;
        public static readonly int OtherNameJuridictions        = 33;
        public static readonly int H33DesignationCode           = 34;
        public static readonly int CorpoAgentFunction           = 35;
        public static readonly int InvoiceDraftStatus           = 36;
        public static readonly int CreditNoteTypes              = 37;
        public static readonly int AdjustmentTypes              = 38;

        // Huissiers

        public static readonly int BailiffProcedures            = 50;
        /// <summary>
        /// BailiffParties follows BailiffProcedures at 51; ids 39 to 49 are not assigned in this
        /// class.
        /// </summary>
        public static readonly int BailiffParties               = 51;
    }

    /// <summary>
    /// Status numbers 1 to 5 run in order, but New is 8, so the values cannot be treated as a
    /// contiguous range or used as array indexes.
    /// </summary>
    public static class ActivityStatusIds
    {
        public static readonly int Pending   = 1;
        public static readonly int Scheduled = 2;
        public static readonly int Canceled  = 3;
        public static readonly int Done      = 4;
        public static readonly int Factured  = 5;
        public static readonly int New       = 8;
    }    
}
