/*
 * Wraps one matter as a row of the account statement wizard, exposing its identity, client,
 * responsible professional, receivable balance and interest for the statement. The wizard's shared
 * or per-matter parameters supply the statement date and the template's interest rules, which
 * drive the balance and interest figures. The last interest invoice is fetched once at
 * construction. The client actor, interest and statement-management flag are computed on first
 * read and then kept, so later parameter changes do not affect this instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Classes;
using OBVATO.Utilities.Serialization;
using OBVATO.Utilities.Logging;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Business.Model
{
    #region class AccountStatementMatterModel

    /// <summary>
    /// Classe utilisée pour le modèle de données dans l'écran de l'assistant
    /// </summary>
    public class AccountStatementMatterModel : JCBaseModel
    {
        private Actor m_ClientActor;
        private decimal? m_CalculatedInterest;
        private bool? m_ManageStatement;
        private SubLedgerTransaction m_LastInterestInvoice;

        private Context m_Context;
        private Matter m_Matter;
        private AccountStatementParametersStepModel m_Parameters;

        public AccountStatementMatterModel(Matter matter, AccountStatementParametersStepModel wizardParameters, Context context)
        {
            m_Matter = matter;
            m_Context = context;
            m_Parameters = wizardParameters;
            // Loaded eagerly, so LastInterestInvoiceDate, which feeds the interest computation,
            // stays fixed for the life of this model.
            m_LastInterestInvoice = BTAccountStatement.GetLastInterestInvoice(m_Matter);
        }

        public int MatterId
        {
            get { return m_Matter.Id; }
        }

        public string MatterNumber
        {
            get { return m_Matter.Number; }
        }

        public string MatterDescription
        {
            get { return m_Matter.Description; }
        }

        public Actor ClientActor
        {
            get 
            {
                // Only a found client is cached; when the matter has no client intervenor the
                // field stays null and every read repeats the lookup.
                if (m_ClientActor == null)
                {
                    var intervenor = m_Matter.GetIntervenorFromMatterBySystemId(IntervenorRoleSystemIds.ClientsRoleIds).FirstOrDefault();
                    if (intervenor != null)
                    {
                        m_ClientActor = intervenor.Actor;
                    }
                }
                return m_ClientActor;
            }
        }

        public string ClientName
        {
            get
            {
                return ClientActor != null ? ClientActor.DisplayName : "";
            }
        }

        /// <summary>
        /// Retourne premier professionnel avec rôle responsable du dossier
        /// </summary>
        public string ERDName
        {
            get
            {
                var intervenors = m_Matter.GetIntervenorFromMatterBySystemId(new int[] { IntervenorRoleSystemIds.MatterResponsible });
                // Empty string when the matter has no responsible intervenor; otherwise the first
                // one returned wins.
                if (intervenors.Count() == 0) return String.Empty;
                return intervenors.First().Actor.DisplayName;
            }
        }

        public decimal BalanceReceivable
        {
            get
            {
                // Not cached: each read recomputes the receivable at the statement date, or at
                // today when that date is unset.
                var balance = BTFinancial.ComputeReceivable(m_Matter, m_Parameters.StatementDate ?? DateTime.Today);
                return balance;
            }
        }

        public decimal CalculatedInterest
        {
            get
            {
                // Computed once per instance from the statement date (today if unset), the
                // template's annual rate, its days to pay (0 when unset), the last interest
                // invoice date and the expired-invoice flag. A changed parameter needs a new
                // instance to take effect.
                if (!m_CalculatedInterest.HasValue)
                {
                    m_CalculatedInterest = BTAccountStatement.ComputeAccountStatementInterest(m_Matter,
                        m_Parameters.StatementDate.GetValueOrDefault(DateTime.Today),
                        m_Parameters.TemplateModelRef.AnnualInterestRate,
                        m_Parameters.TemplateModelRef.DaysToPayInvoice.GetValueOrDefault(),
                        LastInterestInvoiceDate,
                        m_Parameters.TemplateModelRef.CalculateInterestFromInvoiceDateIfHasExpired);
                }
                return m_CalculatedInterest.Value;
            }
        }

        /// <summary>
        /// Combien de jour depuis la dernière notification?
        /// </summary>
        public double? LastNoticeDays
        {
            get
            {
                if (!m_Matter.LastAccountStatementNotice.HasValue ) return null;
                // Measured from the current moment rather than the statement date, then rounded to
                // the nearest whole day: a notice 9.6 days ago gives 10.
                return Convert.ToInt32((DateTime.Now - m_Matter.LastAccountStatementNotice.Value).TotalDays);
            }
        }

        public DateTime? LastNoticeDate
        {
            get
            {
                return m_Matter.LastAccountStatementNotice;
            }
        }

        public bool ManageStatement
        {
            get
            {
                // Starts as false, so a matter with no client actor or no client record reads
                // false, and the result is cached either way.
                if (!m_ManageStatement.HasValue)
                {
                    m_ManageStatement = false;
                    var actor = ClientActor;
                    if (actor != null)
                    {
                        var client = actor.GetClientBO(false);
                        if (client != null)
                        {
                            m_ManageStatement = client.ManageAccountStatement;
                        }
                    }
                }
                return m_ManageStatement.GetValueOrDefault();
            }
        }

        public DateTime? LastInterestInvoiceDate
        {
            get
            {
                if (m_LastInterestInvoice != null)
                    return m_LastInterestInvoice.TransDate;
                else
                    return null;
            }
        }

        public Matter GetMatter()
        {
            return m_Matter;
        }
    }
    #endregion
}
