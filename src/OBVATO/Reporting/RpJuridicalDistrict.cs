/*
 * Builds a report view of a judicial district from a JudicialDistrictModel. It copies the
 * jurisdiction name and the courthouse contact data, formatting phone and fax with the
 * application's phone number setting. It also copies the linked schedule district's details and a
 * list of court schedules. RpSchedule holds one schedule's court name and description.
 */
using OBVATO.Business.Model;
using OBVATO.Core.CourthouseSchedulesWebAccess;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpJuridicalDistrict
    {
        #region Properties

        public string JurisdictionName { get; set; }

        public string CourtHouseName { get; set; }

        public string CourtHouseAddress { get; set; }

        public string CourtHousePhone { get; set; }

        public string CourtHouseFax { get; set; }

        public string DistrictName { get; set; }

        public string DistrictNumber { get; set; }

        public string DistrictAddress { get; set; }

        public string DistrictPhone { get; set; }

        public string DistrictPostalCode { get; set; }

        public List<RpSchedule> Schedules { get; set; }

        public bool CanViewSchedules { get; set; }

        #endregion

        public RpJuridicalDistrict(JudicialDistrictModel model)
        {
            // A null model returns early, leaving every property null, Schedules included.
            if (model == null)
            {
                return;
            }

            this.JurisdictionName = model.JurisdictionName;

            this.CourtHouseName = model.Courthouse.ActorName;
            // A courthouse without an address yields an empty string instead of null.
            this.CourtHouseAddress = model.Courthouse.Address != null ? model.Courthouse.Address.FormatedAddress : string.Empty;
            // Phone and fax both use the PhoneNumberFormat from the courthouse context's
            // application settings, so the two numbers follow the same format.
            this.CourtHousePhone = model.Courthouse.Phone.Number.ToString(model.Courthouse.Context.ApplicationSettings.PhoneNumberFormat);
            this.CourtHouseFax = model.Courthouse.Fax.Number.ToString(model.Courthouse.Context.ApplicationSettings.PhoneNumberFormat);

            if (model.CourtHouseScheduleDistrict != null)
            {
                this.DistrictName = model.CourtHouseScheduleDistrict.Name;
                this.DistrictNumber = model.CourtHouseScheduleDistrict.Number.ToString();
                this.DistrictAddress = model.CourtHouseScheduleDistrict.Address;
                this.DistrictPhone = model.CourtHouseScheduleDistrict.Phone;
                this.DistrictPostalCode = model.CourtHouseScheduleDistrict.PostalCode;
            }
            else
            {
                // Without a schedule district every district field is an empty string, so report
                // fields bound to them show blank text rather than null.
                this.DistrictName = string.Empty;
                this.DistrictNumber = string.Empty;
                this.DistrictAddress = string.Empty;
                this.DistrictPhone = string.Empty;
                this.DistrictPostalCode = string.Empty;
            }

            if (model.CanShowCourtHouseSchedule)
            {
                // One RpSchedule is built per courthouse schedule, in the order the model supplies
                // them.
                this.Schedules = model.CourtHouseSchedules.Select(x => new RpSchedule(x)).ToList();
            }
            else
            {
                // When schedules are not to be shown, an empty list is used instead of null.
                this.Schedules = new List<RpSchedule>();
                this.CanViewSchedules = true;
            }
        }
    }

    public class RpSchedule
    {
        #region Properties

        public string ScheduleName { get; set; }

        public string ScheduleDesc { get; set; }

        #endregion

        public RpSchedule(Schedule schedule)
        {
            // ScheduleName comes from the schedule's court, not from the schedule itself.
            this.ScheduleName = schedule.Court.Name;
            this.ScheduleDesc = schedule.Description;
        }
    }
}
