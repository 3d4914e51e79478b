/*
 * Holds the four concrete periodicity kinds, monthly, annual, weekly and daily, each paired with a
 * factory that hands MetaDataFactoryRegister a lambda building a fresh instance. Each kind differs
 * only in the time unit it passes to BTEventTemplate.Calculate. Each also passes the base class's
 * Frequencies and CalculationMethod, the holidays resolved through the context, and a final false.
 * Callers reach these overrides through PeriodicityDefinition.ComputeNextTime, which restores any
 * temporary frequency afterwards.
 */
using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Properties;

namespace OBVATO.Core.MetaData
{
	
	public class MontlhyPeriodicity : PeriodicityDefinition
    {
		/// <summary>
		/// Steps forward by Frequencies months from the initial date. For example, Frequencies 3
		/// moves a quarter ahead before holidays and the calculation method adjust the result.
		/// </summary>
		protected override DateTime DoComputeNextTime(DateTime intialDateTime, Context context)
		{
            // GetHolidays returns null when no holiday set is configured, so Calculate receives
            // null in that case.
            return BTEventTemplate.Calculate(intialDateTime, Frequencies, TimeUnits.Months, CalculationMethod, GetHolidays(context), false);
		}
	}

    public class MontlhyPeriodicityFactory : MetaDataFactoryRegister<MontlhyPeriodicity>
    {
        public MontlhyPeriodicityFactory()
            : base(()=> new MontlhyPeriodicity())
        { }
    }

    public class AnnualPeriodicity : PeriodicityDefinition
    {
        /// <summary>
        /// Same calculation with years as the unit, so Frequencies 2 means every second year.
        /// </summary>
        protected override DateTime DoComputeNextTime(DateTime intialDateTime, Context context)
        {
            return BTEventTemplate.Calculate(intialDateTime, Frequencies, TimeUnits.Years, CalculationMethod, GetHolidays(context), false);
        }
    }

    public class AnnualPeriodicityFactory : MetaDataFactoryRegister<AnnualPeriodicity>
    {
        public AnnualPeriodicityFactory() 
            : base(() => new AnnualPeriodicity())
        {}
    }

    public class WeeklyPeriodicity : PeriodicityDefinition
    {
        /// <summary>
        /// Weekly variant; the unit is weeks, so Frequencies 2 gives a fortnightly step.
        /// </summary>
        protected override DateTime DoComputeNextTime(DateTime intialDateTime, Context context)
        {
            return BTEventTemplate.Calculate(intialDateTime, Frequencies, TimeUnits.Weeks, CalculationMethod, GetHolidays(context), false);
        }
    }

    public class WeeklyPeriodicityFactory : MetaDataFactoryRegister<WeeklyPeriodicity>
    {
        public WeeklyPeriodicityFactory() 
            : base(() => new WeeklyPeriodicity())
        { }
    }

    public class DailyPeriodicity : PeriodicityDefinition
    {
        /// <summary>
        /// Daily variant; Frequencies counts days between occurrences.
        /// </summary>
        protected override DateTime DoComputeNextTime(DateTime intialDateTime, Context context)
        {
            return BTEventTemplate.Calculate(intialDateTime, Frequencies, TimeUnits.Days, CalculationMethod, GetHolidays(context), false);
        }
    }

    public class DailyPeriodicityFactory : MetaDataFactoryRegister<DailyPeriodicity>
    {
        public DailyPeriodicityFactory() 
            : base(() => new DailyPeriodicity())
        { }
    }

	
}
