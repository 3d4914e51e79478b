/*
 * Builds the data row for one share certificate report from a share transaction, or wraps an
 * attribute collection that was already filled. The transaction constructor resolves names and
 * checkbox flags once, storing each under a CertificateReportAttributes key. It covers the
 * corporation, the administrator and signers active on the transaction date, the credited and
 * debited accounts, a later transfer of the issued certificate and its cancellation. The read-only
 * properties then return those stored values, so a report sees the same data whichever constructor
 * was used. FormatName is the shared helper that turns a physical or moral actor into display
 * text.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace OBVATO.Core.DataObjects
{
    public class CertificateReportItem : BaseReportItem
    {
        /// <summary>
        /// Used when the attributes are already known; nothing is recomputed, and the properties
        /// return whatever the collection holds.
        /// </summary>
        public CertificateReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }
        /// <summary>
        /// Starts from an empty collection and sets every key read by the properties below. Several
        /// steps dereference chains such as transaction.Corporation and
        /// transaction.CertificateIssued without null checks, so these must be present.
        /// </summary>
        public CertificateReportItem(ShareTransaction transaction, Context context) : base(new JCAttributeCollection(), context)
        {
            Attributes[CertificateReportAttributes.EmissionDate] = transaction.Date;            
            // When the transaction has no date, EmissionDate stays null while the spelled-out date
            // uses the current date.
            Attributes[CertificateReportAttributes.EmissionDateLetter] = DateToFullLetter.Convert(transaction.Date.GetValueOrDefault(DateTime.Now));
            Attributes[CertificateReportAttributes.Operation] = transaction.Operation.GetLabel();
            Attributes[CertificateReportAttributes.ConsiderationPerShare] = transaction.ConsiderationPerShare;
            Attributes[CertificateReportAttributes.TransfertNumber] = transaction.TransfertNumber;
            Attributes[CertificateReportAttributes.CorpoName] = FormatName(transaction.Corporation.Actor);

            string adminName = "";
            // Prefers an administrator whose Start to End range includes the transaction date and
            // whose function has SystemId 1005. The list is fetched again below rather than
            // reused.
            CorpoActor administrator = BusinessTools.BTCorpo.GetAdministrators(transaction.Corporation).FirstOrDefault(x => new DateRange(x.Start, x.End).Include(transaction.Date, false, true) && x.FunctionRef.SystemId == 1005);
            if (administrator == null)
            {
                // Falls back to any administrator active on the transaction date, whatever the
                // function.
                administrator = BusinessTools.BTCorpo.GetAdministrators(transaction.Corporation).FirstOrDefault(x => new DateRange(x.Start, x.End).Include(transaction.Date, false, true));
            }
            if (administrator != null)
            {
                adminName = FormatName(administrator.Actor);
            }
            // Empty when no administrator was active on that date.
            Attributes[CertificateReportAttributes.AdminName] = adminName;

            // Candidate signers are corporate actors active on the transaction date with a title
            // of SystemId 11. Newest start date comes first, so each FirstOrDefault below picks
            // the most recent match. A missing Start is ordered as DateTime.MinValue and therefore
            // comes last.
            var signers = transaction.Corporation.CorpoActors.Where(x => new DateRange(x.Start, x.End).Include(transaction.Date, false, true) && x.TitleRef != null && x.TitleRef.SystemId == 11).OrderByDescending(x=>x.Start.GetValueOrDefault());
            if (signers.Any())
            {
                string signer1 = "";
                // First signer is the newest candidate with function SystemId 8000, or empty if
                // there is none.
                CorpoActor adminFUnction = signers.FirstOrDefault(x => x.FunctionRef != null && x.FunctionRef.SystemId == 8000);
                if (adminFUnction != null)
                {
                    signer1 = FormatName(adminFUnction.Actor);
                }
                Attributes[CertificateReportAttributes.FirstSignerName] = signer1;
                string signer2 = "";
                // Second signer is the newest candidate with function SystemId 8001, or empty.
                CorpoActor fUnction = signers.FirstOrDefault(x => x.FunctionRef != null && x.FunctionRef.SystemId == 8001);
                if (fUnction != null)
                {
                    signer2 = FormatName(fUnction.Actor);
                }
                Attributes[CertificateReportAttributes.SecondSignerName] = signer2;
            }
            else
            {
                // With no titled signers on that date, the administrator found above signs first
                // and the second signature is blank.
                Attributes[CertificateReportAttributes.FirstSignerName] = adminName;
                Attributes[CertificateReportAttributes.SecondSignerName] = "";
            }
            

            // Checkbox-style fields hold "X" when set and a single space when not, so the report
            // lays out a mark or a blank box.
            if (transaction.CreditAccount!=null)
            {   
                Attributes[CertificateReportAttributes.CreditCategorie] = transaction.CreditAccount.Category.FullName;
                Attributes[CertificateReportAttributes.CreditName] = FormatName(transaction.CreditAccount.CorpoActorRef.Actor);
                Attributes[CertificateReportAttributes.CreditCertificate] = transaction.CertificateIssued.Number;
                Attributes[CertificateReportAttributes.CreditQte] = transaction.CreditedQuantity;
                Attributes[CertificateReportAttributes.CreditSerie] = transaction.CreditAccount.Category.Series;
                Attributes[CertificateReportAttributes.OptConventionUnanime] = transaction.CreditAccount.Category.UnanimousShareholderAgreementSubjection ? "X" : " ";
                Attributes[CertificateReportAttributes.OptEndorsement] = transaction.CreditAccount.Category.EndorsementSubjection ? "X" : " ";
                Attributes[CertificateReportAttributes.OptDroits] = transaction.CreditAccount.Category.CompanyChargesSubjection ? "X" : " ";
                // Marked when the total consideration exceeds the amount paid, for example 1000
                // against 600 paid.
                Attributes[CertificateReportAttributes.NotFullyPaid] = transaction.TotalConsideration > transaction.TotalPaid ? "X" : " ";
                Attributes[CertificateReportAttributes.OptLibere] = "X";
                Attributes[CertificateReportAttributes.OptPasLibere] = " ";
                // The two value options are complementary: exactly one of them gets "X". A null
                // ValuePerShare counts as 0, so it marks SansValeur.
                Attributes[CertificateReportAttributes.OptSansValeur] = transaction.CreditAccount.Category.ValuePerShare.GetValueOrDefault() <= 0 ? "X" : " ";
                Attributes[CertificateReportAttributes.OptAvecValeur] = transaction.CreditAccount.Category.ValuePerShare.GetValueOrDefault() <= 0 ? " " : "X";
                // The amount keeps null apart from a real value. A null ValuePerShare stores null,
                // while 0 stores 0 even though both mark SansValeur.
                if (transaction.CreditAccount.Category.ValuePerShare.HasValue)
                {
                    Attributes[CertificateReportAttributes.OptMntValeur] = transaction.CreditAccount.Category.ValuePerShare.GetValueOrDefault();
                }
                else
                {
                    Attributes[CertificateReportAttributes.OptMntValeur] = null;
                }
                Attributes[CertificateReportAttributes.OptTransfert] = transaction.CreditAccount.Category.HasTransfertRestrictions ? "X" : " ";
                // Shows the localized cancelled text only when the issued certificate is
                // cancelled.
                Attributes[CertificateReportAttributes.Canceled] = transaction.CertificateIssued.IsCanceled ? CoreStrings.TxtCancelled : "";
            }
            else
            {
                Attributes[CertificateReportAttributes.CreditCategorie] = "";
                Attributes[CertificateReportAttributes.CreditName] = "";
                Attributes[CertificateReportAttributes.CreditCertificate] = "";
                Attributes[CertificateReportAttributes.CreditQte] = null;
                Attributes[CertificateReportAttributes.CreditSerie] = "";
                Attributes[CertificateReportAttributes.OptConventionUnanime] = "";
                Attributes[CertificateReportAttributes.OptDroits] = "";
                Attributes[CertificateReportAttributes.OptLibere] = "";
                Attributes[CertificateReportAttributes.OptPasLibere] = "";
                Attributes[CertificateReportAttributes.OptSansValeur] = "";
                Attributes[CertificateReportAttributes.OptAvecValeur] = "";
                Attributes[CertificateReportAttributes.OptMntValeur] = null;
                Attributes[CertificateReportAttributes.OptTransfert] = "";
                Attributes[CertificateReportAttributes.Canceled] = "";

            }
            // Defaults are written first so the keys exist even when there is no debit account or
            // it has no corporate actor.
            Attributes[CertificateReportAttributes.DebitCategorie] = "";
            Attributes[CertificateReportAttributes.DebitName] = "";
            if (transaction.DebitAccount != null)
            {
                Attributes[CertificateReportAttributes.DebitCategorie] = transaction.DebitAccount.Category.FullName;
                // The category can be shown without a holder name when the debit account has no
                // corporate actor reference.
                if (transaction.DebitAccount.CorpoActorRef != null)
                {
                    Attributes[CertificateReportAttributes.DebitName] = FormatName(transaction.DebitAccount.CorpoActorRef.Actor);
                }
            }
            
            // Transfer fields default to empty or null and are only filled when the issued
            // certificate was later transferred.
            Attributes[CertificateReportAttributes.TransfertNb] = null;
            Attributes[CertificateReportAttributes.TransfertTo] = "";
            Attributes[CertificateReportAttributes.TransfertCert] = "";
            Attributes[CertificateReportAttributes.TransfertCertSolde] = "";
            Attributes[CertificateReportAttributes.TransfertDate] = null;
            // Takes the first operation on the issued certificate whose transaction is a transfer.
            // Its credit account and actor are then dereferenced without null checks.
            CertificateOperation operation = transaction.CertificateIssued.CertificateOperationsFromCertificate.FirstOrDefault(x => x.Transaction.IsTransfert());
            if (operation != null)
            {
                Attributes[CertificateReportAttributes.TransfertTo] = FormatName(operation.Transaction.CreditAccount.CorpoActorRef.Actor);
                Attributes[CertificateReportAttributes.TransfertCert] = operation.Transaction.CertificateIssued.Number;
                Attributes[CertificateReportAttributes.TransfertDate] = operation.Transaction.Date;
                // Within a transfer, the certificate issued by a stock-balance operation on the
                // same certificate is recorded as the balance certificate. Each link in the chain
                // is checked for null.
                CertificateOperation operationsolde = transaction.CertificateIssued.CertificateOperationsFromCertificate.FirstOrDefault(x => x.Transaction.Operation==ShareOperations.StockBalance);
                if (operationsolde != null)
                {
                    if (operationsolde.Transaction != null)
                    {
                        if (operationsolde.Transaction.CertificateIssued != null)
                        {
                            Attributes[CertificateReportAttributes.TransfertCertSolde] = operationsolde.Transaction.CertificateIssued.Number;
                        }
                    }
                }
                // The transferred quantity comes from the transfer transaction's own operation
                // that points back at this certificate's Id. If none matches, TransfertNb stays
                // null.
                CertificateOperation dataOperation = operation.Transaction.CertificateOperations.FirstOrDefault(x => x.CertificateId == transaction.CertificateIssued.Id);
                if (dataOperation != null)
                {
                    Attributes[CertificateReportAttributes.TransfertNb] = dataOperation.Quantity;
                }
            }


            // Cancellation fields default to empty and are only filled for a cancelled
            // certificate.
            Attributes[CertificateReportAttributes.CancelDate] = null;
            Attributes[CertificateReportAttributes.CancelCause] = "";
            Attributes[CertificateReportAttributes.CancelCert] = "";
            if (transaction.CertificateIssued.IsCanceled)
            {
                // When the cancelling transaction is unknown, the date and cause keep their
                // defaults, but replacement certificates can still be listed.
                ShareTransaction cancelTransaction = transaction.CertificateIssued.CanceledFrom;
                if (cancelTransaction != null)
                {
                    Attributes[CertificateReportAttributes.CancelDate] = cancelTransaction.Date;
                    Attributes[CertificateReportAttributes.CancelCause] = cancelTransaction.Operation.GetLabel();
                }
                string certNumbers = "";
                // Lists the certificates issued by operations on this certificate that credit the
                // same corporate actor as this transaction and carry a number, for example "A-12,
                // A-13". Nothing is listed when this transaction has no credit account.
                foreach (var cert in transaction.CertificateIssued.CertificateOperationsFromCertificate.Where(x=>x.Transaction.CreditAccountId>0 && x.Transaction.CreditAccount!=null && transaction.CreditAccount!=null && x.Transaction.CreditAccount.CorpoActorId== transaction.CreditAccount.CorpoActorId && !string.IsNullOrEmpty(x.Transaction.CertificateIssued.Number)))
                {
                    if (!string.IsNullOrEmpty(certNumbers))
                    {
                        certNumbers += ", ";
                    }
                    certNumbers += cert.Transaction.CertificateIssued.Number;
                }
                Attributes[CertificateReportAttributes.CancelCert] = certNumbers;
            }
        }

        /// <summary>
        /// Physical actors give "FirstName LastName" trimmed, so an empty first name yields just
        /// the last name, for example "Roy". Moral actors give their Name. A null actor, or any
        /// other kind of actor, gives an empty string.
        /// </summary>
        protected string FormatName(Actor actor)
        {
            if (actor!=null)
            {
                if (actor is PhysicalActor)
                {
                    return (actor.CastTo<PhysicalActor>().FirstName + " " + actor.CastTo<PhysicalActor>().LastName).Trim();
                }
                else if (actor is MoralActor)
                {
                    return actor.CastTo<MoralActor>().Name;
                }
            }
            
            return "";
        }

        /// <summary>
        /// Each getter below only reads back the value stored under its key; none recomputes from
        /// the transaction.
        /// </summary>
        public DateTime? EmissionDate
        {
            get 
            {
                return Attributes[CertificateReportAttributes.EmissionDate].CastTo<DateTime?>();
            }
        }

        public string EmissionDateLetter
        {
            get
            {
                return Attributes[CertificateReportAttributes.EmissionDateLetter].CastTo<string>();
            }
        }

        public string Operation
        {
            get
            {
                return Attributes[CertificateReportAttributes.Operation].CastTo<string>();
            }
        }

        public decimal? ConsiderationPerShare
        {
            get
            {
                return Attributes[CertificateReportAttributes.ConsiderationPerShare].CastTo<decimal?>();
            }
        }

        public string TransfertNumber
        {
            get
            {
                return Attributes[CertificateReportAttributes.TransfertNumber].CastTo<string>();
            }
        }

        public string CorpoName
        {
            get
            {
                return Attributes[CertificateReportAttributes.CorpoName].CastTo<string>();
            }
        }

        public string AdminName
        {
            get
            {
                return Attributes[CertificateReportAttributes.AdminName].CastTo<string>();
            }
        }

        public string FirstSignerName
        {
            get
            {
                return Attributes[CertificateReportAttributes.FirstSignerName].CastTo<string>();
            }
        }

        public string SecondSignerName
        {
            get
            {
                return Attributes[CertificateReportAttributes.SecondSignerName].CastTo<string>();
            }
        }

        public string CreditCategorie
        {
            get
            {
                return Attributes[CertificateReportAttributes.CreditCategorie].CastTo<string>();
            }
        }

        public string CreditName
        {
            get
            {
                return Attributes[CertificateReportAttributes.CreditName].CastTo<string>();
            }
        }
        
        public string CreditCertificate
        {
            get
            {
                return Attributes[CertificateReportAttributes.CreditCertificate].CastTo<string>();
            }
        }
        
        public decimal? CreditQte
        {
            get
            {
                return Attributes[CertificateReportAttributes.CreditQte].CastTo<decimal?>();
            }
        }

        /// <summary>
        /// A null quantity is formatted as 0, using the context culture and the "####" pattern
        /// through ToCorporativeNumber.
        /// </summary>
        public string CreditQteFormatted
        {
            get
            {
                return (CreditQte ?? 0m).ToCorporativeNumber(Context.Culture,"####");
            }
        }

        public string CreditSerie
        {
            get
            {
                return Attributes[CertificateReportAttributes.CreditSerie].CastTo<string>();
            }
        }

        public string DebitName
        {
            get
            {
                return Attributes[CertificateReportAttributes.DebitName].CastTo<string>();
            }
        }

        public string DebitCategorie
        {
            get
            {
                return Attributes[CertificateReportAttributes.DebitCategorie].CastTo<string>();
            }
        }

        /// <summary>
        /// Holds "X" or a space for credited certificates, and an empty string when there is no
        /// credit account.
        /// </summary>
        public string OptTransfert
        {
            get
            {
                return Attributes[CertificateReportAttributes.OptTransfert].CastTo<string>();
            }
        }

        public string OptConventionUnanime
        {
            get
            {
                return Attributes[CertificateReportAttributes.OptConventionUnanime].CastTo<string>();
            }
        }
        
        public string OptDroits
        {
            get
            {
                return Attributes[CertificateReportAttributes.OptDroits].CastTo<string>();
            }
        }
      
                
        public string OptSansValeur
        {
            get
            {
                return Attributes[CertificateReportAttributes.OptSansValeur].CastTo<string>();
            }
        }

        public string OptAvecValeur
        {
            get
            {
                return Attributes[CertificateReportAttributes.OptAvecValeur].CastTo<string>();
            }
        }

        /// <summary>
        /// Null when the category has no value per share or there is no credit account.
        /// </summary>
        public decimal? OptMntValeur
        {
            get
            {
                return Attributes[CertificateReportAttributes.OptMntValeur].CastTo<decimal?>();
            }
        }

        /// <summary>
        /// Set to "X" for every credited certificate, with OptPasLibere always blank. Both are
        /// empty when there is no credit account.
        /// </summary>
        public string OptLibere
        {
            get
            {
                return Attributes[CertificateReportAttributes.OptLibere].CastTo<string>();
            }
        }

        public string OptPasLibere
        {
            get
            {
                return Attributes[CertificateReportAttributes.OptPasLibere].CastTo<string>();
            }
        }

        public string Canceled
        {
            get
            {
                return Attributes[CertificateReportAttributes.Canceled].CastTo<string>();
            }
        }

        /// <summary>
        /// Quantity of this certificate taken by the later transfer, or null when there was none or
        /// no matching operation.
        /// </summary>
        public decimal? TransfertNb
        {
            get
            {
                return Attributes[CertificateReportAttributes.TransfertNb].CastTo<decimal?>();
            }
        }

        public string TransfertTo
        {
            get
            {
                return Attributes[CertificateReportAttributes.TransfertTo].CastTo<string>();
            }
        }

        public string TransfertCert
        {
            get
            {
                return Attributes[CertificateReportAttributes.TransfertCert].CastTo<string>();
            }
        }

        public string TransfertCertSolde
        {
            get
            {
                return Attributes[CertificateReportAttributes.TransfertCertSolde].CastTo<string>();
            }
        }

        public DateTime? TransfertDate
        {
            get
            {
                return Attributes[CertificateReportAttributes.TransfertDate].CastTo<DateTime?>();
            }
        }

        /// <summary>
        /// Filled only for cancelled certificates with a known cancelling transaction.
        /// </summary>
        public DateTime? CancelDate
        {
            get
            {
                return Attributes[CertificateReportAttributes.CancelDate].CastTo<DateTime?>();
            }
        }

        public string CancelCause
        {
            get
            {
                return Attributes[CertificateReportAttributes.CancelCause].CastTo<string>();
            }
        }

        /// <summary>
        /// Comma-separated certificate numbers, or empty when the certificate is not cancelled or
        /// nothing matches.
        /// </summary>
        public string CancelCert
        {
            get
            {
                return Attributes[CertificateReportAttributes.CancelCert].CastTo<string>();
            }
        }

        /// <summary>
        /// "X" when consideration exceeds the amount paid. It is only assigned on the
        /// credit-account path of the transaction constructor.
        /// </summary>
        public string NotFullyPaid 
        { get 
            {
                return Attributes[CertificateReportAttributes.NotFullyPaid].CastTo<string>();
            }
        }
    }
}
