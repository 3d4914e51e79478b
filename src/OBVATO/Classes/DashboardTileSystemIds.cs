/*
 * Ids of the dashboard tile kinds, as const values that can serve as switch case labels. Undefined
 * is 0, the default of an int, so an unset tile id reads as Undefined; the real tiles run 1 to 12.
 */
namespace OBVATO.Classes
{
    public static class DashboardTileSystemIds
    {
        public const int Undefined                      = 0;
        public const int ActiveMattersWithActivities    = 1;
        public const int DailyActivities                = 2;
        public const int MatterLifetimeByClassifications= 3;
        public const int HighGraphicalReport            = 4;
        public const int LateActivitiesByCode           = 5;
        public const int WeeklyActivitiesByCodeType     = 6;
        public const int MessageBoard                   = 7;
        public const int MatterCountByType              = 8;
        public const int MatterByClosingCode            = 9;
        public const int DocumentCount                  = 10;
        public const int DocumentByClassifications      = 11;
        public const int ExternalLinkFrame              = 12;
    }
}
