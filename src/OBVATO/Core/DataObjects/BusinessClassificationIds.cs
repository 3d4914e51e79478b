using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// System ids of the classification items and activity definitions that the data schema steps
    /// look up by name: the matter types (items of ClassificationSystemIds.MatterTypes) and the
    /// events (activity definitions, by their system id).
    /// </summary>
    public static class BusinessClassificationIds
    {
        public static class MatterTypes
        {
            public const int Directive = MatterTypeSystemIds.Civil;
            public const int ProjectCategories = MatterTypeSystemIds.Dev;
            public const int DrawingInvoice = MatterTypeSystemIds.GeneralInvoice;
        }

        /// <summary>
        /// The write-off events are the adjustment definitions (category "Redressement", system id
        /// 8 of the activity definition types); the others are those of the categories 1 to 7.
        /// </summary>
        public static class Events
        {
            public const int MatterWriteOff = ActivityDefSystemId.AdjustOutlay;
            public const int MatterWriteUp = ActivityDefSystemId.AdjustOutlayJudicial;
            public const int MatterWriteResidueOff = ActivityDefSystemId.AdjustFee;
            public const int MatterWriteResidueUp = ActivityDefSystemId.AdjustFeeJudicial;
            public const int MatterWriteOffCF = ActivityDefSystemId.AdjustOutlayProvisional;
            public const int MatterWriteUpCF = ActivityDefSystemId.AdjustOutlayJudicialProvisional;
            public const int MatterWriteResidueOffCF = ActivityDefSystemId.AdjustFeeProvisional;
            public const int MatterWriteResidueUpCF = ActivityDefSystemId.AdjustFeeJudicialProvisional;
            public const int MatterRegularization = ActivityDefSystemId.Settlement;

            public const int AdministrativeSupport = ActivityDefSystemId.Agreement;
            public const int Work = ActivityDefSystemId.Collection;
            public const int Training = ActivityDefSystemId.Formation;
            public const int Holiday = ActivityDefSystemId.Holiday;
            public const int Illness = ActivityDefSystemId.Illness;
            public const int Office = ActivityDefSystemId.Office;
            public const int Vacation = ActivityDefSystemId.Vacation;
        }
    }
}
