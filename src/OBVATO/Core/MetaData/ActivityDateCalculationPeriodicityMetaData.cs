using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;

namespace OBVATO.Core.MetaData
{
    /// <summary>
    /// Permet de manager le calcul d'une date d'une action
    /// </summary>
    public class ActivityDateCalculation : BaseMetaData
    {
        private decimal m_Delay;
        /// <summary>
        ///     Délai de l'action afin de calculer la date d'une action
        /// </summary>
        public decimal Delay { get { return m_Delay; } set { if (m_Delay != value) { m_Delay = value; NotifyPropertyChanged("Delay"); } } }

        private decimal m_AdjustedDelay;
        /// <summary>
        ///     Délai de l'action afin de calculer la date d'une action
        /// </summary>
        public decimal AdjustedDelay { get { return m_AdjustedDelay; } set { if (m_AdjustedDelay != value) { m_AdjustedDelay = value; NotifyPropertyChanged("AdjustedDelay"); } } }

        /// <summary>
        ///     Calcul les minutes
        /// </summary>
        [JsonIgnore]
        public decimal AdjustedDelayMinutes
        {
            // AdjustedDelay is stored in days. For example, 0.5 day gives 720 minutes.
            get { return m_AdjustedDelay * 1440M; }
            set
            {
                // Writing back the same number of minutes neither changes the value nor raises a
                // notification.
                if (m_AdjustedDelay * 1440M != value)
                {
                    if (value == 0)
                    {
                        m_AdjustedDelay = 0;
                    }
                    decimal minutes = m_AdjustedDelay;
                    try
                    {
                        // Converts minutes back to days. For example, 2880 minutes gives 2 days.
                        minutes = value / 1440M;
                    }
                    catch { }
                    m_AdjustedDelay = minutes;
                    // Only AdjustedDelayMinutes is notified, not AdjustedDelay, even though the
                    // stored field changes.
                    NotifyPropertyChanged("AdjustedDelayMinutes");
                }
            }
        }

        private TimeUnits m_DelayUnit;
        /// <summary>
        ///     Unité de temps du délai pour calculer la date de l'action
        /// </summary>
        public TimeUnits DelayUnit { get { return m_DelayUnit; } set { if (m_DelayUnit != value) { m_DelayUnit = value; NotifyPropertyChanged("DelayUnit"); } } }

        private DateCalculationMethods m_DateCalculation;
        /// <summary>
        ///     Méthode de calcul pour le délai de l'action
        /// </summary>
        public DateCalculationMethods DateCalculation { get { return m_DateCalculation; } set { if (m_DateCalculation != value) { m_DateCalculation = value; NotifyPropertyChanged("DateCalculation"); } } }

        private bool m_ForceNotHoliday;
        /// <summary>
        ///     Indique si l'action ne pourrait pas être faite en jours fériés
        /// </summary>
        public bool ForceNotHoliday { get { return m_ForceNotHoliday; } set { if (m_ForceNotHoliday != value) { m_ForceNotHoliday = value; NotifyPropertyChanged("ForceNotHoliday"); } } }

        private int m_StatutoryHolidaysId;
        /// <summary>
        ///     Identitfant de la liste des jours fériés
        /// </summary>
        public int StatutoryHolidaysId { get { return m_StatutoryHolidaysId; } set { if (m_StatutoryHolidaysId != value) { m_StatutoryHolidaysId = value; NotifyPropertyChanged("StatutoryHolidaysId"); } } }

        private string m_FieldCode;
        /// <summary>
        ///     Code pour faire la date
        /// </summary>
        public string FieldCode { get { return m_FieldCode; } set { if (m_FieldCode != value) { m_FieldCode = value; NotifyPropertyChanged("FieldCode"); } } }
    }

    /// <summary>
    /// Registers how to create an empty ActivityDateCalculation.
    /// </summary>
    public class ActivityDateCalculationPeriodicityFactory : MetaDataFactoryRegister<ActivityDateCalculation>
    {
        public ActivityDateCalculationPeriodicityFactory() : base(() => { return new ActivityDateCalculation(); })
        { }
    }
}
