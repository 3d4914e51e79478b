using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Sous Classe du rapport "Productivité" du module de statistiques
    /// </summary>
    public class RpARProductivity
    {
        #region Constructors
        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        public RpARProductivity(DateRange range)
        {
            this.PeriodStart = range.Start;
            // An open-ended range ends today. The week is the last seven days of the period,
            // ending on its last day: a period ending on the 31st gives a week from the 25th to
            // the 31st.
            this.PeriodEnd = range.End.GetValueOrDefault(DateTime.Today);
            this.WeekEnd = this.PeriodEnd;
            // WeekStart drops the time of day, but WeekEnd keeps any time that PeriodEnd carries.
            this.WeekStart = this.PeriodEnd.Date.AddDays(-6);

            this.ActorStats = new List<RpARProductivityActor>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Départ de la période
        /// </summary>
        public DateTime? PeriodStart { get; set; }
        /// <summary>
        /// Fin de la période
        /// </summary>
        public DateTime PeriodEnd { get; set; }
        /// <summary>
        /// Départ de la semaine
        /// </summary>
        public DateTime WeekStart { get; set; }
        /// <summary>
        /// Fin de la semaine
        /// </summary>
        public DateTime WeekEnd { get; set; }
        /// <summary>
        /// Liste des stats du rapport par acteur
        /// </summary>
        public List<RpARProductivityActor> ActorStats { get; set; }
        #endregion
    }

    /// <summary>
    /// Sous Classe du rapport "Productivité" du module de statistiques
    /// </summary>
    public class RpARProductivityActor
    {
        #region Constructors
        /// <summary>
        /// Constructeur de la classe
        /// </summary>        
        public RpARProductivityActor(int actorId, Context context)
        {
            // Period and Week start at zero and are filled by adding stats with Add.
            this.Actor = RpActor.CreateWithCache(actorId, context);
            this.Period = new RpARProductivityStats();
            this.Week = new RpARProductivityStats();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Obtient ou défini l'acteur
        /// </summary>
        internal RpActor Actor { get; set; }

        /// <summary>
        /// Id de l'acteur
        /// </summary>
        public int ActorId { get { return this.Actor.Id; } }

        /// <summary>
        /// Nom complet de l'acteur
        /// </summary>
        public string ActorFullName{ get { return this.Actor.FullName; } }

        /// <summary>
        /// Obtient ou défini les valeurs de la période
        /// </summary>
        internal RpARProductivityStats Period { get; set; }
        /// <summary>
        /// Obtient les minutes du bureau de la période
        /// </summary>
        public decimal PeriodOffice { get { return this.Period.Office; } }
        /// <summary>
        /// Obtient les minutes des congés de la période
        /// </summary>
        public decimal PeriodHoliday { get { return this.Period.Holiday; } }
        /// <summary>
        /// Obtient les minutes de formation de la période
        /// </summary>
        public decimal PeriodFormation { get { return this.Period.Formation; } }
        /// <summary>
        /// Obtient les minutes de maladie de la période
        /// </summary>
        public decimal PeriodIllness { get { return this.Period.Illness; } }
        /// <summary>
        /// Obtient les minutes de vacances de la période
        /// </summary>
        public decimal PeriodVacation { get { return this.Period.Vacation; } }
        /// <summary>
        /// Obtient les minutes des autre Factu de la période
        /// </summary>
        public decimal PeriodOtherFA { get { return this.Period.OtherFA; } }
        /// <summary>
        /// Obtient les minutes des autre NonFactu de la période
        /// </summary>
        public decimal PeriodOtherNF { get { return this.Period.OtherNF; } }
        /// <summary>
        /// Obtient les minutes total de la période
        /// </summary>
        public decimal PeriodTotal { get { return this.Period.Total; } }
        /// <summary>
        /// Obtient les honoraires factu de la période
        /// </summary>
        public decimal PeriodMntFA { get { return this.Period.MntFA; } }
        /// <summary>
        /// Obtient les honoraires nonfactu de la période
        /// </summary>
        public decimal PeriodMntNF { get { return this.Period.MntNF; } }

        /// <summary>
        /// Obtient ou défini les valeurs de la semaine
        /// </summary>
        internal RpARProductivityStats Week { get; set; }
        /// <summary>
        /// Obtient les minutes du bureau de la semaine
        /// </summary>
        public decimal WeekOffice { get { return this.Week.Office; } }
        /// <summary>
        /// Obtient les minutes des congés de la semaine
        /// </summary>
        public decimal WeekHoliday { get { return this.Week.Holiday; } }
        /// <summary>
        /// Obtient les minutes de formation de la semaine
        /// </summary>
        public decimal WeekFormation { get { return this.Week.Formation; } }
        /// <summary>
        /// Obtient les minutes de maladie de la semaine
        /// </summary>
        public decimal WeekIllness { get { return this.Week.Illness; } }
        /// <summary>
        /// Obtient les minutes de vacances de la semaine
        /// </summary>
        public decimal WeekVacation { get { return this.Week.Vacation; } }
        /// <summary>
        /// Obtient les minutes des autre Factu de la semaine
        /// </summary>
        public decimal WeekOtherFA { get { return this.Week.OtherFA; } }
        /// <summary>
        /// Obtient les minutes des autre NonFactu de la semaine
        /// </summary>
        public decimal WeekOtherNF { get { return this.Week.OtherNF; } }
        /// <summary>
        /// Obtient les minutes total de la semaine
        /// </summary>
        public decimal WeekTotal { get { return this.Week.Total; } }
        /// <summary>
        /// Obtient les honoraires factu de la semaine
        /// </summary>
        public decimal WeekMntFA { get { return this.Week.MntFA; } }
        /// <summary>
        /// Obtient les honoraires nonfactu de la semaine
        /// </summary>
        public decimal WeekMntNF { get { return this.Week.MntNF; } }
        #endregion
    }

    
    /// <summary>
    /// Class intermédiaire du rapport "Productivité" du module de statistiques
    /// </summary>
    public class RpARProductivityStats
    {
        /// <summary>
        /// Obtient ou défini les minutes du bureau
        /// </summary>
        public decimal Office { get; set; }
        /// <summary>
        /// Obtient ou défini les minutes des congés
        /// </summary>
        public decimal Holiday { get; set; }
        /// <summary>
        /// Obtient ou défini les minutes de formation
        /// </summary>
        public decimal Formation { get; set; }
        /// <summary>
        /// Obtient ou défini les minutes de maladie
        /// </summary>
        public decimal Illness { get; set; }
        /// <summary>
        /// Obtient ou défini les minutes de vacances
        /// </summary>
        public decimal Vacation { get; set; }
        /// <summary>
        /// Obtient ou défini les minutes des autre Factu
        /// </summary>
        public decimal OtherFA { get; set; }
        /// <summary>
        /// Obtient ou défini les minutes des autre NonFactu
        /// </summary>
        public decimal OtherNF { get; set; }
        /// <summary>
        /// Obtient ou défini les minutes total 
        /// </summary>
        public decimal Total
        {
            get
            {
                // Total is the sum of the seven minute categories only; the fee amounts MntFA and
                // MntNF are not counted in it.
                return Office + Holiday + Formation + Illness + Vacation + OtherFA + OtherNF;
            }
        }
        /// <summary>
        /// Obtient ou défini les honoraires factu
        /// </summary>
        public decimal MntFA { get; set; }
        /// <summary>
        /// Obtient ou défini les honoraires nonfactu
        /// </summary>
        public decimal MntNF { get; set; }

        /// <summary>
        /// Ajoute la statistique fournie à la statistique courante
        /// </summary>
        /// <param name="stat"></param>
        public void Add(RpARProductivityStats stat)
        {
            // stat must not be null. The total is not stored, so it follows from the sums added
            // here.
            this.Office += stat.Office;
            this.Holiday += stat.Holiday;
            this.Formation += stat.Formation;
            this.Illness += stat.Illness;
            this.Vacation += stat.Vacation;
            this.OtherFA += stat.OtherFA;
            this.OtherNF += stat.OtherNF;

            this.MntFA += stat.MntFA;
            this.MntNF += stat.MntNF;
        }
    }
}
