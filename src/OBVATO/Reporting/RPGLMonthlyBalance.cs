using System.Collections.Generic;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Classe du rapport des Bilans du mois du module de service comptable
    /// </summary>
    public class RpGLMonthlyBalance
    {
        #region Constructors
        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        public RpGLMonthlyBalance()
        {
            // Both members are created here so the report can be filled without null checks.
            this.Periods = new RPGLPeriods();
            this.Values = new List<RPGLMonthlyValue>();
        }
        #endregion

        /// <summary>
        /// Obtient ou défini les information des périodes
        /// </summary>
        public RPGLPeriods Periods { get; set; }

        /// <summary>
        /// Obtient ou défini les différente valeurs du rapport
        /// </summary>
        public List<RPGLMonthlyValue> Values { get; set; }
    }
}
