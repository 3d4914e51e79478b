namespace OBVATO.Classes
{
    /// <summary>
    /// The dashboard tiles under the names the schema steps give them (the texts they write
    /// tell which tile each is); the values are those of DashboardTileSystemIds.
    /// </summary>
    public static class DashboardItemSystemIds
    {
        /// <summary>Active matters without activities.</summary>
        public const int ActiveMatters = DashboardTileSystemIds.ActiveMattersWithActivities;
        public const int ActivitiesOfTheDay = DashboardTileSystemIds.DailyActivities;
        /// <summary>Active matters since last week by classifications.</summary>
        public const int ActiveMattersVariation = DashboardTileSystemIds.MatterLifetimeByClassifications;
        /// <summary>The report tile.</summary>
        public const int Data = DashboardTileSystemIds.HighGraphicalReport;
        /// <summary>Delayed activities by codes.</summary>
        public const int OverdueActivities = DashboardTileSystemIds.LateActivitiesByCode;
        public const int ActivitiesOfTheWeek = DashboardTileSystemIds.WeeklyActivitiesByCodeType;
        public const int MessageBoard = DashboardTileSystemIds.MessageBoard;
        /// <summary>Number of matters by type.</summary>
        public const int NumberOfMatters = DashboardTileSystemIds.MatterCountByType;
        /// <summary>Issue (closing code) of the matters.</summary>
        public const int IssueOfMatters = DashboardTileSystemIds.MatterByClosingCode;
    }
}
