using System;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Sous classe du rapport des relevés de compte 
    /// Classe intermédiaires pour les options utilisé pour l'affichage du rapport
    /// </summary>
    public class RpStatementOptions
    {
        #region Properties
        /// <summary>
        /// Obtient ou défini si l'option imprimer l'entête est activé
        /// </summary>
        public bool PrintHeading { get; set; }
        /// <summary>
        /// Obtient ou défini si l'option solde à payer par factures
        /// </summary>
        public bool PrintBalanceToPaidByInvoice { get; set; }
        /// <summary>
        /// Obtient ou défini si l'option imprimmer les détails des factures et des paiements
        /// </summary>
        public bool PrintInvoiceDetailsAndPayments { get; set; }
        /// <summary>
        /// Obtient ou défini si l'option balance cumulative est activé
        /// </summary>
        public bool PrintCumulativeBalance { get; set; }
        /// <summary>
        /// Obtient ou défini si l'option exclure les factures payées est activé
        /// </summary>
        public bool ExcludePaidInvoice { get; set; }
        /// <summary>
        /// Obtient ou défini le message du relevé
        /// </summary>
        public String StatementMessage { get; set; }
        /// <summary>
        /// Obtient ou défini si l'option facturé les interêts est activé
        /// </summary>
        public bool ChargeInterest { get; set; }
        /// <summary>
        /// Obtient ou défini si l'option détailler le compte des débiteur est activé
        /// </summary>
        public bool PrintPayorsBreakdown { get; set; }
        /// <summary>
        /// Obtient ou défini si l'option détailler le solde par débiteur est activé
        /// </summary>
        public bool DetailPayorsBalance { get; set; }

        /// <summary>
        /// Obtient ou défini si l'option seulement le relevé par client est activé
        /// </summary>
        public bool StatementByClient { get; set; }
        #endregion

        #region Constructors
        public RpStatementOptions() { }
        #endregion
    }
}
