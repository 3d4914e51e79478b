namespace OBVATO.Classes
{
    /// <summary>
    /// System ids of the activity definitions for time entries, team matters and planned work, which
    /// ActivityDefSystemId (1 to 33) does not hold; they take the ids that follow its last one.
    /// Declared as const so they can be used as int and in switch labels.
    /// </summary>
    public static class ActivityDefinitionSystemIds
    {
        public const int Time = 34;
        public const int TimeAudio = 35;
        public const int TeamMatter = 36;
        public const int PlannedStandard = 37;
        public const int PlannedAudit = 38;
        public const int PlannedChore = 39;
        public const int Meeting = 40;
        public const int Message = 41;
        public const int PlannedRecurring = 42;
    }
}
