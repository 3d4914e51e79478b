using System;
using System.Linq;

using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessTools
{
    public static class BTEventTemplate
    {
        /// <summary>
        /// Calculate a given date depending on a dateTime, unit and method such as Next Business Day.  
        /// </summary>
        /// <param name="intialDateTime">The original date to calculate from</param>
        /// <param name="delay">The amount of time to add</param>
        /// <param name="delayUnits">The unit of time</param>
        /// <param name="method">The calculation method used to calculate the given date</param>
        /// <param name="holidays">The statutory holiday file</param>
        /// <param name="ignoreSaturday">Flag passed to the holiday check for Saturdays</param>
        /// <returns>The calculated date</returns>
        public static DateTime Calculate(DateTime intialDateTime, decimal delay, TimeUnits delayUnits,
            DateCalculationMethods method, StatutoryHolidays holidays, bool ignoreSaturday = false)
        {
            // The delay is added first, and only the resulting date is then checked against the
            // holidays.
            DateTime newDate = intialDateTime.Add(delay, delayUnits);

            // calculate the date in function of the calculation method.
            if (method != DateCalculationMethods.Absolute && 
                method != DateCalculationMethods.FirstDayOfTheMonth && 
                method != DateCalculationMethods.LastDayOfTheMonth
                && holidays.IsHoliday(newDate.Date, ignoreSaturday))
            {
                // Any method other than NextBusinessDay, including PreviousBusinessDay, moves
                // backward. The loop steps one day at a time until it reaches a non-holiday, so a
                // calendar in which every day is a holiday would never end.
                int sign = method == DateCalculationMethods.NextBusinessDay ? 1 : -1;
                do
                {
                    newDate = newDate.AddDays(sign);
                }
                while (holidays.IsHoliday(newDate.Date, ignoreSaturday));
            }
            else if (method == DateCalculationMethods.FirstDayOfTheMonth)
            {
                newDate = newDate.FirstDayOfMonth();
            }
            else if (method == DateCalculationMethods.LastDayOfTheMonth)
            {
                newDate = newDate.LastDayOfMonth();
            }
            return newDate;
        }

        /// <summary>
        /// Verifies if the given date is a business day.
        /// </summary>
        /// <param name="date">Given day to be verified</param>
        /// <param name="holidays">The statutory holiday file</param>
        /// <param name="ignoreSaturdays">Flag to verify if Saturday is not a business day</param>
        /// <returns>True if the given day is NOT a statutory holiday. False, otherwise.</returns>
        public static bool IsBusinessDay(DateTime date, StatutoryHolidays holidays, bool ignoreSaturdays = false)
        {
            DateTime newDate = date.Date;
            return !holidays.IsHoliday(newDate, ignoreSaturdays);
        }

        /// <summary>
        /// Defaults come from the product and are replaced by the planning template's own settings
        /// when one is present.
        /// </summary>
        public static ActivityDateCalculation CreateActivityDateCalculation(Planning planningRef, ActivityDefinition activityCode, Context context)
        {
            var adc = new ActivityDateCalculation();
            adc.Delay = decimal.Zero;
            adc.AdjustedDelay = decimal.Zero;
            adc.DelayUnit = BTTimetableTemplate.GetDefaultDelayUnit();
            adc.DateCalculation = BTTimetableTemplate.GetDefaultDateCalculation();
            adc.ForceNotHoliday = activityCode != null ? ActivityDefForceNotHoliday(activityCode) : false;
            
            var statutoryHolidays = BTTimetableTemplate.GetDefaultStatutoryHolidays(context);
            if (statutoryHolidays != null)
            {
                adc.StatutoryHolidaysId = statutoryHolidays.Id;
            }

            //planning reference may be missing, particularly during initialization of a planning in another data object
            if (planningRef == null)
            {
                return adc;
            }

            //planning reference may be missing, particularly during initialization of a planning in another data object
            if (planningRef.Template != null)
            {
                adc.DelayUnit = planningRef.Template.DefaultDelayUnit;
                adc.DateCalculation = planningRef.Template.DefaultDateCalculation;
                adc.ForceNotHoliday = planningRef.Template.ForceDatesNotHolidays;
                adc.StatutoryHolidaysId = planningRef.Template.DefaultStatutoryHolidaysId;
            }

            return adc;
        }

        public static ActivityDateCalculation CreateActivityDateCalculation(EventTemplate eventRef)
        {
            var adc = new ActivityDateCalculation();
            adc.Delay = eventRef.Delay;
            adc.AdjustedDelay = eventRef.AdjustedDelay;
            adc.DelayUnit = eventRef.DelayUnit;
            adc.DateCalculation = eventRef.DateCalculation;
            // ForceNotHoliday is true only when the timetable forces it and the activity
            // definition is one of the listed system ids.
            if (eventRef.Timetable.ForceDatesNotHolidays)
            {
                adc.ForceNotHoliday = ActivityDefForceNotHoliday(eventRef.ActivityDefinition);
            }
            else
            {
                adc.ForceNotHoliday = false;
            }
            adc.StatutoryHolidaysId = eventRef.Timetable.DefaultStatutoryHolidaysId;
            adc.FieldCode = eventRef.EventCode;
            return adc;
        }

        /// <summary>
        /// creates an activity date calculation associated with the activity stored in the entity definitions
        /// </summary>
        /// <param name="def">activity definition</param>
        /// <returns>the date calculation, null if none applies</returns>
        public static ActivityDateCalculation CreateActivityDateCalculation(ActivityDefinition def)
        {
            // Null is returned unless the definition forces non-holiday dates and the
            // non-juridical calendar exists, which is shown by an Id greater than 0.
            if (def == null || ActivityDefForceNotHoliday(def) == false)
            {
                return null;
            }
            var statutoryHolidays = new StatutoryHolidays(def.Context);
            int defaultStatutoryHolidayId = StatutoryHolidaysSystemId.QuebecNonJuridicalDays;
            statutoryHolidays.Load(new Criterion(EventEntity.StatutoryHolidays, StatutoryHolidaysAttributes.SystemId, defaultStatutoryHolidayId, Criterion.Operators.Equal));
            if (statutoryHolidays.Id <= 0)
            {
                return null;
            }
            var adc = new ActivityDateCalculation();
            adc.Delay = decimal.Zero;
            adc.AdjustedDelay = decimal.Zero;
            adc.DelayUnit = TimeUnits.Days;
            adc.DateCalculation = DateCalculationMethods.NextBusinessDay;
            adc.ForceNotHoliday = true;
            adc.StatutoryHolidaysId = statutoryHolidays.Id;
            return adc;
        }

        public static bool CorrectActivityStartDate(Context context, ref DateTime newDate, DateTime planningStartDate, ActivityDateCalculation calculation, TimetableTemplate template)
        {
            Boolean correctionNecessary = false;
            // The date is corrected only when it falls after the planning start and on a
            // non-business day. It is then recalculated from the start by the number of whole
            // days, so the time of day is kept.
            if (template != null || calculation != null)
            {
                if (newDate > planningStartDate)
                {
                    var timeSpan = (newDate - planningStartDate);
                    // A calculation takes priority over the template, and the template is used
                    // only when there is no calculation.
                    if (calculation != null)
                    {
                        var holidays = Singleton<StatutoryHolidaysCreator>.Instance.Create(calculation.StatutoryHolidaysId, context);                    
                        if (!IsBusinessDay(newDate, holidays, calculation.ForceNotHoliday))
                        {
                            var adjustedDateNotHoliday = Calculate(planningStartDate, Convert.ToDecimal(timeSpan.Days), 
                                TimeUnits.Days, calculation.DateCalculation, holidays);
                            // True is returned only when the date actually changed.
                            correctionNecessary = (adjustedDateNotHoliday != newDate);
                            if (correctionNecessary)
                            {
                                newDate = adjustedDateNotHoliday;
                            }
                        }
                    }
                    else if (template != null)
                    {
                        if (!IsBusinessDay(newDate, template.DefaultStatutoryHolidays, template.ForceDatesNotHolidays))
                        {
                            var adjustedDateNotHoliday = Calculate(planningStartDate, Convert.ToDecimal(timeSpan.Days),
                                    TimeUnits.Days, template.DefaultDateCalculation, template.DefaultStatutoryHolidays);
                            correctionNecessary = (adjustedDateNotHoliday != newDate);
                            if (correctionNecessary)
                            {
                                newDate = adjustedDateNotHoliday;
                            }
                        }
                    }
                }
            }
            return correctionNecessary;
        }

        public static bool ActivityDefForceNotHoliday(ActivityDefinition def)
        {
            if (def != null && 
                (def.SystemId == 4 
                    || def.SystemId == 8 
                    || def.SystemId == 5))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Create a new eventTemplate with default values from a timetableTemplate
        /// </summary>
        /// <param name="template">TimetableTemplate</param>
        /// <returns>New eventTemplate for a timetableTemplate</returns>        
        public static EventTemplate InitializeEventTemplateFromTimetable(TimetableTemplate template)
        {
            var rank = template.Items.NextRank();
            // Defaults to 15 minutes when there is no core module or user login; otherwise the
            // user's calendar default duration is used.
            var tmpLength = new decimal(15);
            var coreModule = CoreModule.GetCoreModule(template.Context);
            var userLogin = template.Context.GetCurrentUserLogin();
            if(coreModule != null && userLogin != null)
            {
                var calendarSettings = coreModule.GetActivitiesCalendarSettings(userLogin.Id);
                tmpLength = (decimal)calendarSettings.DefaultDuration;
            }
            var newEventTemplate = new EventTemplate(template.Context)
            {
                Rank = rank,
                StatutoryHolidays = template.DefaultStatutoryHolidays,
                DelayUnit = template.IsNew ? TimeUnits.Days : template.DefaultDelayUnit,
                DateCalculation = template.DefaultDateCalculation,
                Length = tmpLength,
                LengthUnit = TimeUnits.Minutes,
                Timetable = template,
                DefaultActivityState = BTActivity.GetDefaultStatusClassification(template.Context, ActivityStatusIds.Scheduled)
            };
            return newEventTemplate;
        }

        /// <summary>
        /// Calculate a given date depending on given date, delay and unit.  
        /// </summary>
        /// <param name="intialDateTime">The original date to calculate from</param>
        /// <param name="delay">The amount of time to add</param>
        /// <param name="delayUnits">The unit of time</param>
        /// <returns>The calculated day</returns>
        private static DateTime Calculate(DateTime intialDateTime, decimal delay, TimeUnits delayUnits)
        {
            DateTime newDate = new DateTime();
            double newDelay = Convert.ToDouble(delay);

            // Seconds, milliseconds and absolute fall through and return default(DateTime), not
            // the initial date.
            switch (delayUnits)
            {
                case TimeUnits.Minutes:
                    newDate = intialDateTime.AddMinutes(newDelay);
                    break;

                case TimeUnits.Hours:
                    newDate = intialDateTime.AddHours(newDelay);
                    break;

                case TimeUnits.Days:
                    newDate = intialDateTime.AddDays(newDelay);
                    break;

                case TimeUnits.Weeks:
                    newDate = intialDateTime.AddDays(newDelay * 7);
                    break;

                case TimeUnits.Years:
                    // The years delay is converted to an int with rounding, so 1.5 years becomes
                    // 2.
                    newDate = intialDateTime.AddYears(Convert.ToInt32(delay));
                    break;
                case TimeUnits.Seconds:
                case TimeUnits.Milliseconds:
                case TimeUnits.Absolute:
                default:
                    break;
            }
            return newDate;
        }
    }
}
