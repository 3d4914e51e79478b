/*
 * Three sets of fixed ids: property groups, individual holidays (1 to 12) and statutory holiday
 * lists (1 to 3). The sets share numbers, so an id has meaning only with its class: 1 is
 * SystemOptions, NewYearsDay and Quebec in turn.
 */
namespace OBVATO.Classes
{
    public static class PropertyGroupIds
    {
        /// <summary>
        /// SystemRoles is 0, the default of an int, so an uninitialised group id compares equal to
        /// it.
        /// </summary>
        public static readonly int SystemRoles    = 0;
        public static readonly int SystemOptions = 1;
        public static readonly int Intern = 2;
    }

    public static class HolidaySystemId
    {
        public static readonly int NewYearsDay          = 1;
        public static readonly int DayAfterNewYearsDay  = 2;
        public static readonly int GoodFriday           = 3;
        public static readonly int EasterMonday         = 4;
        public static readonly int PatriotsDay          = 5;
        public static readonly int VictoriaDay          = 6;
        public static readonly int QuebecNationalDay    = 7;
        public static readonly int CanadaDay            = 8;
        public static readonly int LabourDay            = 9;
        public static readonly int Thanksgiving         = 10;
        public static readonly int ChristmasDay         = 11;
        public static readonly int BoxingDay            = 12;
    }

    public static class StatutoryHolidaysSystemId
    {
        public static readonly int Quebec                 = 1;
        public static readonly int QuebecNonJuridicalDays = 2;
        public static readonly int CivicDays              = 3;
    }
}
