/*
 * Exposes the localizable name of a StatutoryHolidays record for binding, reading the typed record
 * from the base Data on each access.
 */
using OBVATO.Core.DataObjects;


namespace OBVATO.Business.Model
{
    public class StatutoryHolidayModel : BusinessObjectModel
    {
        public StatutoryHolidayModel(StatutoryHolidays statutoryHoliday) : base(statutoryHoliday)
        {

        }
        public LocalizableString Name
        {
            get { return StatutoryHoliday.Name; }
        }

        protected StatutoryHolidays StatutoryHoliday
        {
            // Cast on each read; null when Data is not a StatutoryHolidays.
            get { return Data as StatutoryHolidays; }
        }
    }
}
