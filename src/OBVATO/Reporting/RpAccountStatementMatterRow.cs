using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Extensions;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Resources;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Sous classe du rapport des relevés de compte 
    /// Classe intermédiaire pour afficher les information des dossiers
    /// </summary>
    public class RpAccountStatementMatterRow
    {

        #region Constructors
        /// <summary>
        /// Constructeur par défaut de la classe
        /// </summary>
        public RpAccountStatementMatterRow() { }
        /// <summary>
        /// Constructeur de la classe à partir d'un mandat
        /// </summary>
        /// <param name="matter">Mandat d'origine</param>
        /// <param name="clientActor">Acteur client de ce dossier</param>
        public RpAccountStatementMatterRow(Matter matter, Actor clientActor)
        {
            this.Id = matter.Id;
            this.Number = matter.Number;
            this.Description = matter.Description;
            // The reference number is looked up for this client actor, so the same file can show a
            // different reference for each client.
            this.ClientReferenceNumber = matter.GetClientIntervenorReferenceNumber(clientActor.Id);

            ClientBO client = clientActor.GetClientBO(false);
            if (client != null)
            {
                this.ClientNumber = client.Number;
            }

            // The lists are created before the payer lookup so they are never null after
            // construction. Payers stays null when the file has no payers.
            this.Transactions = new List<RpAccountStatementTransactionRow>();
            this.AllTransactions = new List<RpAccountStatementTransactionRow>();
            this.InvoicesAndPayers = new List<RpAccountStatementInvoiceRow>();

            // ERC
            Intervenor erc = matter.GetERC();
            if (erc != null && erc.Actor != null)
            {
                this.ERCName = erc.Actor.DisplayName;
            }

            // ERD
            Intervenor erd = matter.GetERD();
            if (erd != null && erd.Actor != null)
            {
                this.ERDName = erd.Actor.DisplayName;
            }

            // Débiteurs
            IEnumerable<Intervenor> existingPayers = matter.GetPayers();
            if (existingPayers.Any())
            {
                // Each payer of the file becomes one entry, in the order GetPayers returns them.
                this.Payers = existingPayers.Select(x => new RpInvoicePayer(x)).ToList();

                if (client != null)
                {
                    // Only the payer who is the client gets the respondent's name; other payers
                    // keep theirs unset.
                    RpInvoicePayer payer = this.Payers
                                               .FirstOrDefault(x => x.Actor != null && x.Actor.Id == client.ActorId);

                    if (payer != null)
                    {
                        Actor repondant = matter.GetClientActorRepondant();
                        if (repondant != null)
                        {
                            // Both forms are stored, without and with the title, so the layout can
                            // pick either.
                            payer.RepondantName = repondant.GetFirstAndLastName(false);
                            payer.RepondantWithTitle = repondant.GetFirstAndLastName(true);
                        }
                    }
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Obtient ou défini l'Id du mandat
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Obtient ou défini le numéro du dossier
        /// </summary>
        public String Number { get; set; }
        /// <summary>
        /// Obtient ou défini la description du dossier
        /// </summary>
        public String Description { get; set; }
        /// <summary>
        /// Obtient ou défini le numéro de référence du client du dossier
        /// </summary>
        public String ClientReferenceNumber { get; set; }
        /// <summary>
        /// Obtient ou défini le numéro de client associé au dossier
        /// </summary>
        public String ClientNumber { get; set; }
        /// <summary>
        /// Obtient ou défini le nom de l'ERD du dossier
        /// </summary>
        public String ERDName { get; set; }
        /// <summary>
        /// Obtient ou défini le nom de l'ERC du dossier
        /// </summary>
        public String ERCName { get; set; }
        /// <summary>
        /// Obtient ou défini les débiteurs du dossier
        /// </summary>
        public List<RpInvoicePayer> Payers { get; set; }
        /// <summary>
        /// Obtient ou défini le montant du solde d'ouverture de l'affaire
        /// </summary>
        public decimal OpeningBalance { get; set; }
        /// <summary>
        /// Obtient ou défini le montant du solde d'ouverture des transactions sauf les facturation
        /// </summary>
        public decimal OpeningSummaryBalance { get; set; }
        /// <summary>
        /// Obtient ou défini le montant total facturé
        /// </summary>
        public decimal TotalAmount { get; set; }
        /// <summary>
        /// Obtient ou défini le montant total payé
        /// </summary>
        public decimal TotalPaidAmount { get; set; }
        /// <summary>
        /// Obtient ou défini le montant total du solde
        /// </summary>
        public decimal TotalBalance { get; set; }
        /// <summary>
        /// Obtient ou défini la normalisation du montant total. C'est le solde à retournée.
        /// </summary>
        public decimal TotalNormalized
        {
            get
            {
                // This is billed minus paid, worked out from the totals. It is not read from
                // TotalBalance, so the two can differ. Example: 1000 billed, 400 paid gives 600.
                return this.TotalAmount - this.TotalPaidAmount;
            }
        }
        /// <summary>
        /// Obtient ou défini les intérêts calculés
        /// </summary>
        public decimal CalculatedInterest { get; set; }
        /// <summary>
        /// Obtient ou défini la liste des transactions associé au dossier
        /// </summary>
        public List<RpAccountStatementTransactionRow> Transactions { get; set; }
        /// <summary>
        /// Obtient ou défini la liste des transactions all transactions associé au dossier
        /// </summary>
        public List<RpAccountStatementTransactionRow> AllTransactions { get; set; }
        /// <summary>
        /// Liste des factures et des débiteurs raccoché a celle ci
        /// </summary>
        public List<RpAccountStatementInvoiceRow> InvoicesAndPayers { get; set; }      
        #endregion
    }
}
