/*
 * Names the system activity definitions by short codes, each member taking the value of the
 * ActivityDefSystemId constant it is set to, so an id read as a number converts to this enum by a
 * plain cast.
 */
namespace OBVATO.Classes
{
    /// <summary>
    /// The system ids of the activity definitions the program creates and recognizes by their
    /// code (BTActivityDefinition.GetCodeFromSystemId gives the code of each); the values are
    /// those of ActivityDefSystemId.
    /// </summary>
    public enum SystemActivityType
    {
        /// <summary>
        /// Initializers must be compile-time constants, so a changed ActivityDefSystemId value
        /// reaches these members only when this enum is compiled again.
        /// </summary>
        SysCodeOD = ActivityDefSystemId.OpeningMatter,
        SysCodeFD = ActivityDefSystemId.ClosingMatter,
        SysCodeROD = ActivityDefSystemId.ReOpeningMatter,
        SysCodeEA = ActivityDefSystemId.Agreement,
        SysCodePP = ActivityDefSystemId.Prescription,
        SysCodeRR = ActivityDefSystemId.Reminder,
        SysCodeRA = ActivityDefSystemId.Appointement,
        SysCodeCC = ActivityDefSystemId.Court,
        SysCodeRC = ActivityDefSystemId.Collection,
        SysCodeADC = ActivityDefSystemId.ActiveWallChina,
        SysCodeRDC = ActivityDefSystemId.CancelWallChina,
        SysCodeADX = ActivityDefSystemId.AdjustOutlay,
        SysCodeADJ = ActivityDefSystemId.AdjustOutlayJudicial,
        SysCodeAHX = ActivityDefSystemId.AdjustFee,
        SysCodeAHJ = ActivityDefSystemId.AdjustFeeJudicial,
        SysCodeFPDX = ActivityDefSystemId.AdjustOutlayProvisional,
        SysCodeFPDJ = ActivityDefSystemId.AdjustOutlayJudicialProvisional,
        SysCodeFPHX = ActivityDefSystemId.AdjustFeeProvisional,
        SysCodeFPHJ = ActivityDefSystemId.AdjustFeeJudicialProvisional,
        /// <summary>
        /// Member names do not always echo the definition names, as SysCodeImport is PrintingFees
        /// and SysCodeEdoc is AccountStatement; go by the value.
        /// </summary>
        SysCodeNotification = ActivityDefSystemId.EmailNotification,
        SysCodeImport = ActivityDefSystemId.PrintingFees,
        SysCodeScan = ActivityDefSystemId.ScanningFees,
        SysCodeSoquij = ActivityDefSystemId.SoquijFees,
        SysCodeEdoc = ActivityDefSystemId.AccountStatement,
        SysCodeOCFP = ActivityDefSystemId.ChargeFeePercentage,
        SysCodeChrono = ActivityDefSystemId.Chronometer,
        /// <summary>
        /// Two members given the same value would be aliases, and converting that value back to a
        /// name could yield either one.
        /// </summary>
        SysCodeMatAssign = ActivityDefSystemId.MatterAssignation,
    }
}
