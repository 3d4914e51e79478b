/*
 * Base for periodicities that compute the next occurrence after a date. Subclasses supply the step
 * in DoComputeNextTime, using the shared Frequencies, CalculationMethod and a holiday set looked
 * up by StatutoryHolidaysId. ComputeNextTime wraps that step so a frequency set through
 * SetTemporaryFrequencies applies to one computation only. Create builds a subclass from a
 * PeriodictyType with defaults, and GetPeriodicityType maps an instance back to that enum.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Properties;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.MetaData
{
    public abstract class PeriodicityDefinition : BaseMetaData
    {
        private int m_Frequencies;
        private Int32? m_OriginalFrequencies;
	    private int m_StatutoryHolidaysId;
	    private DateCalculationMethods m_CalculationMethod;


        protected abstract DateTime DoComputeNextTime(DateTime intialDateTime, Context context);

        /// <summary>
        /// Restores the saved frequency after computing, so a temporary value lasts for exactly one
        /// call. For example, Frequencies 1 with SetTemporaryFrequencies(3) yields a three-unit
        /// step, and Frequencies reads 1 again afterwards.
        /// </summary>
        public DateTime ComputeNextTime(DateTime intialDateTime, Context context)
        {
            var result = DoComputeNextTime(intialDateTime, context);
            if (m_OriginalFrequencies.HasValue)
            {
                m_Frequencies = m_OriginalFrequencies.Value;
                m_OriginalFrequencies = null;
            }
            return result;
        }

        public static PeriodicityDefinition Create(Context context, PeriodictyType type)
        {
            PeriodicityDefinition periodicity = null;
            switch (type)
            {
                case PeriodictyType.Daily: periodicity = new DailyPeriodicity(); break;
                case PeriodictyType.Weekly: periodicity = new WeeklyPeriodicity(); break;
                case PeriodictyType.Monthly: periodicity = new MontlhyPeriodicity(); break;
                case PeriodictyType.Annual: periodicity = new AnnualPeriodicity(); break;
                default: break;
            }
            // When no default holiday set exists, StatutoryHolidaysId stays 0, which GetHolidays
            // treats as no holidays.
            var definition = BTStatutoryHolidays.GetDefaultStatutoryHolidays(context);
            if (definition != null)
            {
                periodicity.StatutoryHolidaysId = definition.Id;
            }
            periodicity.Frequencies = 1;
            return periodicity;
        }

        /// <summary>
        /// Returns null for a null definition or a subclass not among the four known ones.
        /// </summary>
        public static PeriodictyType? GetPeriodicityType(PeriodicityDefinition definition)
        {
            if (definition != null)
            {
                if(definition is DailyPeriodicity)
                {
                    return PeriodictyType.Daily;
                }
                if (definition is WeeklyPeriodicity)
                {
                    return PeriodictyType.Weekly;
                }
                if (definition is MontlhyPeriodicity)
                {
                    return PeriodictyType.Monthly;
                }
                if (definition is AnnualPeriodicity)
                {
                    return PeriodictyType.Annual;
                }
            }
            return null;
        }

        public int Frequencies
        {
            get { return m_Frequencies; }
            set
            {
                if (m_Frequencies != value)
                {
                    // Values below 1 are stored as 1. For example, setting 0 or -5 stores 1 and
                    // still raises the notification.
                    m_Frequencies = Math.Max(1, value);
                    NotifyPropertyChanged("Frequencies");
                }
            }
        }

        public int StatutoryHolidaysId
        {
            get { return m_StatutoryHolidaysId; }
            set
            {
                if (m_StatutoryHolidaysId != value)
                {
                    m_StatutoryHolidaysId = value;
                    NotifyPropertyChanged("StatutoryHolidaysId");
                }
            }
        }

        public DateCalculationMethods CalculationMethod
        {
            get { return m_CalculationMethod; }
            set
            {
                if (m_CalculationMethod != value)
                {
                    m_CalculationMethod = value;
                    NotifyPropertyChanged("CalculationMethod");
                }
            }
        }

        /// <summary>
        /// Writes the field directly, bypassing the minimum of 1 and raising no notification. The
        /// previous value is saved for ComputeNextTime to restore.
        /// </summary>
        internal void SetTemporaryFrequencies(Int32 tempFrequencies)
        {
            m_OriginalFrequencies = m_Frequencies;
            m_Frequencies = tempFrequencies;
        }

        protected StatutoryHolidays GetHolidays(Context context)
        {
            // Zero means no holiday set, so no lookup is made.
            if(StatutoryHolidaysId == 0)
            {
                return null;
            }
            return StatutoryHolidays.Get(StatutoryHolidaysId, context);
        }
    }
}
