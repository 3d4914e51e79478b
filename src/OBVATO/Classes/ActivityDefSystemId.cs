/*
 * Integer ids for the built-in activity definitions, numbered 1 to 33 without gaps or repeats.
 * Being const, each value is copied into calling code at compile time, so a changed number reaches
 * another assembly only after that assembly is rebuilt, and the names can serve as switch case
 * labels.
 */
namespace OBVATO.Classes
{
    public static class ActivityDefSystemId
    {
        public const int OpeningMatter = 1;
        public const int ClosingMatter = 2;
        public const int ReOpeningMatter = 3;
        public const int Agreement = 4;
        public const int Prescription = 5;
        public const int Reminder = 6;
        public const int Appointement = 7;
        public const int Court = 8;
        public const int Collection = 9;
        public const int ActiveWallChina = 10;
        public const int CancelWallChina = 11;
        /// <summary>
        /// Ids 12 to 19 are the adjustment kinds: outlay, outlay judicial, fee and fee judicial
        /// appear once plain (12 to 15) and once provisional (16 to 19) in the same order, so the
        /// provisional id is the plain id plus 4, e.g. AdjustFee 14 and AdjustFeeProvisional 18.
        /// </summary>
        public const int AdjustOutlay = 12;
        public const int AdjustOutlayJudicial = 13;
        public const int AdjustFee = 14;
        public const int AdjustFeeJudicial = 15;
        public const int AdjustOutlayProvisional = 16;
        public const int AdjustOutlayJudicialProvisional = 17;
        public const int AdjustFeeProvisional = 18;
        public const int AdjustFeeJudicialProvisional = 19;
        public const int Settlement = 20;
        public const int EmailNotification = 21;
        public const int PrintingFees = 22;
        public const int ScanningFees = 23;
        public const int SoquijFees = 24;
        public const int AccountStatement = 25;
        public const int ChargeFeePercentage = 26;
        public const int Vacation = 27;
        public const int Illness = 28;
        public const int Formation = 29;
        public const int Holiday = 30;
        public const int Office = 31;
        public const int Chronometer = 32;
        public const int MatterAssignation = 33;
    }
}
