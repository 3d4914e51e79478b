using System;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.BusinessTools.Ledger
{
    /// <summary>
    /// Distribution entre les factures suivant la date de paiement.
    /// </summary>
    public class PaymentDistribution
    {
        public SubLedgerTransaction Payment { get; set; }
        public decimal InitialBalance { get; set; }
        public decimal AppliedToTax { get; set; }
        public decimal AppliedToFee { get; set; }
        public decimal AppliedToOutlay { get; set; }
        public decimal AppliedToInterest { get; set; }
        public decimal Unapplied { get; set; }
    }

    public static class BTAccountStatement
    {

        /// <summary>
        /// Calculer le total des intérêts demandés.
        /// </summary>
        /// <param name="matter">The matter.</param>
        /// <param name="interestDate">The interest date.</param>
        /// <param name="tauxInteretAnnuel">The taux interet annuel.</param>
        /// <param name="periodeDeGrace">The periode de grace.</param>
        /// <param name="lastInterest">The last interest.</param>
        /// <param name="chargeDayOne">if set to <c>true</c> [charge day one].</param>
        /// <returns>Lest interests dus.</returns>
        public static decimal ComputeAccountStatementInterest(Matter matter, DateTime interestDate, decimal tauxInteretAnnuel, int periodeDeGrace, DateTime? lastInterest, bool chargeDayOne)
        {
            decimal result = 0;
            // Only invoice transaction types dated up to interestDate are kept; the same type
            // filter is applied again in memory to the loaded list.
            foreach (SubLedgerTransaction trade in BTSubLedgerTransaction.GetFromMatters(new[] { matter.Id }, matter.Context, BTSubLedgerTransaction.InvoiceTransactionTypes, new DateRange(null, interestDate)).ToList().Where(x => BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(x.TransType)))
            {
                // The same lastInterest applies to every invoice of the matter, so every invoice
                // restarts from the same charge date.
                decimal computed = CalculateInvoiceInterest(trade, interestDate, tauxInteretAnnuel, periodeDeGrace, lastInterest, chargeDayOne);
                result += computed;
            }
            // Rounding is done once on the sum, not on each invoice, so the total can differ by a
            // cent from the sum of rounded lines.
            return result.AsAmount();
        }

        /// <summary>
        /// Noter la dernière facture d'intérêts.
        /// </summary>
        /// <param name="matter">The matter.</param>
        /// <param name="beforeDate">The before date.</param>
        /// <returns>La dernière facture spécifiquement d'intérêt selon la criteria.</returns>
        public static SubLedgerTransaction GetLastInterestInvoice(Matter matter, DateTime? beforeDate = null)
        {
            Criteria c = new Criteria();
            c.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            c.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.Interest, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (beforeDate.HasValue)
            {
                // The filter is strictly before, so an interest entry dated exactly on beforeDate
                // is left out.
                c.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, beforeDate, Criterion.Operators.LessThan), Criteria.LogicalOperartors.And);
            }

            SubLedgerTransactionCollection result = new SubLedgerTransactionCollection(matter.Context);
            result.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, SortOrder.Descending);

            // Only the newest entry is loaded, ordered by TransDate descending. A failed load
            // returns null, just as when no interest entry exists.
            if (result.Load(c, 0, 1) != Status.Success)
            {
                return null;
            }

            return result.FirstOrDefault();
        }

        /// <summary>
        /// Calcule les intérêts appliqués pour une facture.
        /// </summary>
        /// <param name="trade">The trade.</param>
        /// <param name="interestDate">The interest date.</param>
        /// <param name="tauxInteretAnnuel">The taux interet annuel.</param>
        /// <param name="periodeDeGrace">The periode de grace.</param>
        /// <param name="lastInterest">The last interest.</param>
        /// <param name="chargeDayOne">if set to <c>true</c> [charge day one].</param>
        /// <returns>L'intérêt à charger pour une facture.</returns>
        private static decimal CalculateInvoiceInterest(SubLedgerTransaction trade, DateTime interestDate, decimal tauxInteretAnnuel, int periodeDeGrace, DateTime? lastInterest, bool chargeDayOne)
        {
            int? numberOfDaysOfDelay = GetNumberOfDaysOfDelay(trade.TransDate, interestDate, periodeDeGrace, lastInterest, chargeDayOne);
            if (!numberOfDaysOfDelay.HasValue)
            {
                return 0;
            }

            // Despite its name this is the rate for the whole delay, not for one day: an annual
            // rate of 0.05 over 73 days gives 0.05 * 73 / 365 = 0.01.
            decimal tauxJournalier = tauxInteretAnnuel * numberOfDaysOfDelay.Value / 365;

            // The balance is taken at the interest date, so payments made before that date lower
            // the interest for the whole delay. Nothing is rounded here; only the matter total is
            // rounded.
            return trade.GetBalanceToDate(interestDate) * tauxJournalier;
        }

        /// <summary>
        /// Obtenir le nombre de jours de delai.
        /// </summary>
        /// <param name="transDate">La date de facturation.</param>
        /// <param name="interestDate">La date d'interet.</param>
        /// <param name="periodeDeGrace">La période de grâce.</param>
        /// <param name="lastInterest">Le dernier intérêt.</param>
        /// <param name="chargeDayOne">Charger le jour 1 dans le nbre de jour ou non?</param>
        /// <returns>Le nbre de jour de delai ou non.</returns>
        private static int? GetNumberOfDaysOfDelay(DateTime? transDate, DateTime interestDate, int periodeDeGrace, DateTime? lastInterest, bool chargeDayOne)
        {
            //On n'a pas la date, on ne peut pas savoir le nombre de jour.
            if (!transDate.HasValue)
            {
                return null;
            }

            //Si dernier intérêt est la même date que la date d'intérêt, on ne charge pas d'intérêt.
            if ((lastInterest.HasValue == true) && (lastInterest.Value >= interestDate))
            {
                return null;
            }

            // Days are measured from the invoice date, so the grace check and the subtraction
            // below work on calendar distance; a time-of-day part on either date gives a
            // fractional count.
            TimeSpan diffDates = interestDate - transDate.Value;
            double days = diffDates.TotalDays;


            // An invoice exactly periodeDeGrace days old still earns nothing; with a grace of 30,
            // day 31 is the first that can be charged.
            if (days > periodeDeGrace)
            {
                //On ne charge pas les intêrêts pour les jours dans la période de grâce.
                if (!chargeDayOne)
                {
                    // With chargeDayOne false the grace days are removed from the count: 45 days
                    // old with 30 days of grace gives 15. With chargeDayOne true the whole 45 days
                    // are charged once the grace period is passed.
                    days -= periodeDeGrace;
                }
            }
            else
            {
                //On est encore dans les jours de grâce, pas d'intêrets a charger
                return null;
            }

            // When an earlier interest charge falls after the start of the chargeable span, the
            // count restarts from that charge, so days already billed are not billed again.
            if (lastInterest.HasValue)
            {
                bool applyLastInterest = false;
                if (chargeDayOne)
                {
                    //Donc on applique des intêrets, on veut les appliquer depuis le dernier intêret
                    applyLastInterest = lastInterest.Value > transDate.Value;
                }
                else
                {
                    //On a une période de grâce, on va charger les intêret depuis la fin de cette dernière
                    applyLastInterest = lastInterest.Value > transDate.Value.AddDays(periodeDeGrace);
                }

                if (applyLastInterest)
                {
                    // This replaces the count from the grace adjustment: interest dated 60 days
                    // after the invoice and an interest date 90 days after it give 30 days.
                    days = (interestDate - lastInterest.Value).TotalDays;
                }
            }

            // A zero or negative count means nothing to charge; it is reported as null so the
            // caller adds no interest.
            if(days <= 0)
            {
                return null;
            }

            // Convert.ToInt32 rounds a fractional count to the nearest whole day, with halves
            // going to the even number, so 14.5 gives 14 and 15.5 gives 16.
            return Convert.ToInt32(days);
        }

        public static FinancialTemplate GetDefaultStatementTemplate(int[] matterIds, Context context)
        {
            FinancialTemplate result = null;

            // The template is taken from the first matter only. The other ids only count for
            // whether the list is empty.
            if (result == null && matterIds != null && matterIds.Length >= 1)
            {
                //On part du principe que les dossiers supportés passent tous par le même template.
                Matter matter = Singleton<MatterCreator>.Instance.Create(matterIds[0], context);
                if (matter != null)
                {
                    //Solution 1 - Sur le client
                    Intervenor intervenor = matter.GetClient();
                    if(intervenor != null)
                    {
                        ClientBO clientBO = intervenor.Actor.GetClientBO(false);
                        if(clientBO != null)
                        {
                            // A missing id or an id of zero or less means no template is set at
                            // this level, and the search moves on to the next source.
                            if ((int)(clientBO.AccountStatementTemplateId ?? 0) > 0)
                            {
                                result = Singleton<FinancialTemplateCreator>.Instance.Create((int)(clientBO.AccountStatementTemplateId??0), context);
                            }
                        }
                    }

                    //Solution 2 - Sur le bureau.
                    if (result == null && matter.InfoBureauRef != null && matter.InfoBureauRef != null)
                    {
                        if ((int)(matter.InfoBureauRef.AccountStatementTemplateId ?? 0) > 0)
                        {
                            result = Singleton<FinancialTemplateCreator>.Instance.Create((int)(matter.InfoBureauRef.AccountStatementTemplateId ?? 0), context);
                        }
                    }
                }
            }

            if (result == null)
            {
                //Solution 3 - Sur l'InfoBureau
                InfoBureau infoBureau = BTInfoBureau.GetDefaultInfoBureau(context);
                if (infoBureau != null)
                {
                    if ((int)(infoBureau.AccountStatementTemplateId ?? 0) > 0)
                    {
                        result = Singleton<FinancialTemplateCreator>.Instance.Create((int)(infoBureau.AccountStatementTemplateId ?? 0), context);
                    }
                }
            }

            if(result == null)
            {
                //Solution 4 - Le premier modèle de relevé.
                FinancialTemplateCollection result2 = new FinancialTemplateCollection(context);
                // When no source has a template, the statement template with the lowest id is
                // used. The result is null if none exists.
                result2.SortDescriptor.Add(LedgerEntity.FinancialTemplate, StandardAttributes.Id, SortOrder.Ascending);
                result2.MaxCount = 1;
                result2.Load(new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Type, FinancialTemplateType.Statement, Criterion.Operators.Equal));
                result = result2.FirstOrDefault();
            }
            return result;

        }

        public static FinancialTemplate GetDefaultInvoiceTemplate(int[] matterIds, Context context)
        {
            FinancialTemplate result = null;

            if (result == null && matterIds != null && matterIds.Length >= 1)
            {
                //On part du principe que les dossiers supportés passent tous par le même template.
                Matter matter = Singleton<MatterCreator>.Instance.Create(matterIds[0], context);
                if (matter != null)
                {
                    //Solution 1 - Sur le dossier
                    MatterParameterBaseMetaData matterParamBase = matter.MetaDataCollection.GetData<MatterParameterBaseMetaData>();
                    if (matterParamBase != null)
                    {
                        if ((int)(matterParamBase.InvoiceTemplateId ?? 0) > 0)
                        {
                            result = Singleton<FinancialTemplateCreator>.Instance.Create((int)(matterParamBase.InvoiceTemplateId ?? 0), context);
                        }
                    }

                    //Solution 2 - Sur le client
                    if (result == null)
                    {
                        Intervenor intervenor = matter.GetClient();
                        if (intervenor != null)
                        {
                            ClientBO clientBO = intervenor.Actor.GetClientBO(false);
                            if (clientBO != null)
                            {
                                if ((int)(clientBO.InvoiceTemplateId ?? 0) > 0)
                                {
                                    result = Singleton<FinancialTemplateCreator>.Instance.Create((int)(clientBO.InvoiceTemplateId ?? 0), context);
                                }
                            }
                        }
                    }
                    //Solution 3 - Sur le bureau.
                    if (result == null && matter.InfoBureauRef != null && matter.InfoBureauRef.InfoBureauMetaData != null)
                    {
                        if ((int)(matter.InfoBureauRef.InfoBureauMetaData.InvoiceTemplateId ?? 0) > 0)
                        {
                            result = Singleton<FinancialTemplateCreator>.Instance.Create((int)(matter.InfoBureauRef.InfoBureauMetaData.InvoiceTemplateId ?? 0), context);
                        }
                    }
                }
            }

            if (result == null)
            {
                //Solution 4 - Sur l'InfoBureau
                InfoBureau infoBureau = BTInfoBureau.GetDefaultInfoBureau(context);
                if (infoBureau != null && infoBureau.InfoBureauMetaData != null)
                {
                    if ((int)(infoBureau.InfoBureauMetaData.InvoiceTemplateId ?? 0) > 0)
                    {
                        result = Singleton<FinancialTemplateCreator>.Instance.Create((int)(infoBureau.InfoBureauMetaData.InvoiceTemplateId ?? 0), context);
                    }
                }
            }

            if (result == null)
            {
                //Solution 5 - Le premier modèle de facture.
                FinancialTemplateCollection result2 = new FinancialTemplateCollection(context);
                // This is the last fallback: the invoice template with the lowest id. The result
                // is null when none exists.
                result2.SortDescriptor.Add(LedgerEntity.FinancialTemplate, StandardAttributes.Id, SortOrder.Ascending);
                result2.MaxCount = 1;
                result2.Load(new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Type, FinancialTemplateType.Invoice, Criterion.Operators.Equal));
                result = result2.FirstOrDefault();
            }

            return result;
        }
    }
}
