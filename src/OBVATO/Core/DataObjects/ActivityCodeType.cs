namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// System ids of the activity code types (items of the ActivityDefTypes classification, as
    /// DataSchema seeds them), for BTActivityDefinition.GetCodeTypeDefinitionIds.
    /// </summary>
    public static class ActivityCodeType
    {
        /// <summary>Formation (training).</summary>
        public const int FormationHeading = 3;

        /// <summary>Férié (holiday): time that is not billable.</summary>
        public const int NotBillableHeading = 4;

        /// <summary>Maladie (illness).</summary>
        public const int IllnessHeading = 5;

        /// <summary>Bureau (office): the productivity report counts it as office time.</summary>
        public const int ActiveProduction = 6;

        /// <summary>Vacance (vacation).</summary>
        public const int VacationHeading = 7;
    }
}
