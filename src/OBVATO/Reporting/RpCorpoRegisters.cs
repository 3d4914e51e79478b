/*
 * Defines report rows for corporate registers: share, share transfer, address change and
 * admin/director registers. RpCorpoRegistersSection pairs a sequence of rows with the actor,
 * production date and matter header it inherits from RpCorpoRegister. That base creates its matter
 * info lazily and exposes it through flattened read-only Matter* properties. Most row classes copy
 * fields from a report item. RpShareRegister also loads the share transaction and category through
 * singleton creators, picks the register detail text, splits certificate numbers and formats
 * amounts for display.
 */
using OBVATO.Classes.SearchCriterias;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.Data;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.LanguageDictionnary;
using OBVATO.Core.DataObjects.Options;
using OBVATO.Core.Reporting;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Extensions.XtraRichEdit;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Windows;
using OBVATO.Utilities.Windows.WPF.Dialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpShareRegisters : RpCorpoRegistersSection<RpShareRegister>
    {
        
        public RpShareRegisters()
        {
        }
    }

    public class RpShareTransfertRegisters : RpCorpoRegistersSection<RpShareTransfertRegister>
    {
        public RpShareTransfertRegisters()
        {
        }
    }

    public class RpAddressChangeRegisters : RpCorpoRegistersSection<RpAddressChangeRegister>
    {
        public RpAddressChangeRegisters()
        {
        }
    }

    /// <summary>
    /// Generic section: the inherited header fields plus the rows of type T set by the caller.
    /// </summary>
    public class RpCorpoRegistersSection<T> : RpCorpoRegister
    {
        public IEnumerable<T> Registers{ get; set;}

        public RpCorpoRegistersSection()
        {
        }
    }
   
    public class RpCorpoRegister
    {
        RpMatterInfos m_Matter;                

        public String ActorName { get; set; }
        public String ActorAdd1Line { get; set; }
        public DateTime? ProductionDate { get; set; }

        /// <summary>
        /// The getter creates an empty RpMatterInfos on first read, so the Matter* properties below
        /// can be read before any matter is assigned. Setting null makes the next read create a
        /// fresh empty instance.
        /// </summary>
        internal RpMatterInfos Matter
        {
            get
            {
                if (m_Matter == null)
                    m_Matter = new RpMatterInfos();
                return m_Matter;
            }
            set
            {
                m_Matter = value;
            }
        }

        /// <summary>
        /// Read-only pass-throughs of the matter fields. Reading any of them on a register with no
        /// matter gives the default values of a new RpMatterInfos.
        /// </summary>
        public int MatterMatterId => Matter.MatterId;
        public string MatterMatterNumber => Matter.MatterNumber;
        public DateTime? MatterOpenDate => Matter.OpenDate;
        public DateTime? MatterEndDate => Matter.EndDate;

        public int MatterClientId=> Matter.ClientId;
        public string MatterClientName => Matter.ClientName;
        public string MatterClientNumber => Matter.ClientNumber;
        public string MatterClientPhone => Matter.ClientPhone;
        
        public int MatterERDId=> Matter.ERDId;
        public string MatterERDName => Matter.ERDName;

        public int MatterERCId=> Matter.ERCId;
        public string MatterERCName => Matter.ERCName;

    }
    /// <summary>
    /// Admin and director register, holding two separate actor row sequences under one header.
    /// </summary>
    public class RpAdminAndDirectorRegister: RpCorpoRegister
    {

        public IEnumerable<RpCorpoActorRegister> Admins { get; set; }

        public IEnumerable<RpCorpoActorRegister> Directors { get; set; }

    }

    public class RpAddressChangeRegister
    {
        public DateTime? Date {get;set;}
        public string Name{get;set;}
        public string From {get;set;}
        public string To { get; set; }

        /// <summary>
        /// Copies the four address change fields unchanged; addressChange must not be null.
        /// </summary>
        public RpAddressChangeRegister(AddressChangeReportItem addressChange)
        {
            Date = addressChange.Date;
            Name = addressChange.Name;
            From = addressChange.From;
            To = addressChange.To;
        }
    }

    public class RpShareTransfertRegister 
    {
        public Int32 Id { get; set; }
        public string Category { get; set; }
        public string Series { get; set; }
        public string CategoryDescription { get; set; }
        public string Number { get; set; }
        public DateTime? Date { get; set; }
        public string DateAndTime { get; set; }
        public string Transferor { get; set; }
        public string Assignee { get; set; }
        public decimal? NumberOfShares { get; set; }
        public string NumberOfSharesFormatted { get; set; }
        public string CanceledCertificate { get; set; }
        public string IssuedCertificate { get; set; }

        public RpShareTransfertRegister(ShareTransfertReportItem shareTransfert)
        {
            Id = shareTransfert.Id;
            Category = shareTransfert.Category ;
            Series = shareTransfert.Series;
            CategoryDescription = shareTransfert.CategoryDescription;
            Number = shareTransfert.Number;

            Date = shareTransfert.Date;
            // DateAndTime is empty when there is no date. Otherwise it holds the short date, plus
            // a new line and the 24-hour time when hour or minute is non-zero. A 14:05 date shows
            // both lines, while 00:00:30 shows only the date.
            DateAndTime = string.Empty;
            if (Date != null)
            {
                var date = Date.Value;
                DateAndTime = date.ToShortDateString();
                if (date.Hour != 0 || date.Minute != 0)
                {
                    DateAndTime += Environment.NewLine + date.ToString("HH:mm"); 
                }
            }

            Transferor = shareTransfert.Transferor;
            Assignee = shareTransfert.Assignee;
            // The share count shown is the transfer's number of canceled shares.
            NumberOfShares = shareTransfert.NumberOfCanceledShares;
            CanceledCertificate = shareTransfert.CanceledCertificate;
            IssuedCertificate = shareTransfert.IssuedCertificate;

            // A null share count is formatted as zero.
            NumberOfSharesFormatted = NumberOfShares.GetValueOrDefault().ToCorporativeNumber();            
        }
    }

    public class RpShareRegister
    {
        public string Name { get; set; }
        public string Address { get; set; }

        public int CategoryId { get; set; }
        public string Category { get; set; }
        public string CategoryDescription { get; set; }

        public string Series { get; set; }
        public DateTime? Date { get; set; }
        public string DateAndTime { get; set; }
        public string Details { get; set; }
        public string TransfertNumber { get; set; }
        public string CertificateNumber { get; set; }
        public string CanceledCertificate { get; set; }
        public string ConsiderationTotalFormatted { get; set; }
        public decimal? ConsiderationTotal { get; set; }
        public string NumberOfShareFormatted { get; set; }
        public decimal? NumberOfShare { get; set; }
        public string BalanceFormatted { get; set; }
        public decimal? Balance { get; set; }
        public string PaidTotalFormatted { get; set; }
        public decimal? PaidTotal { get; set; }
        public string Note { get; set; }
        public decimal ConsiderationAndPaidTotal { get; set; }
        public string ConsiderationAndPaidTotalFormatted { get; set; }

        public bool IsCapitalIncreaseDescrease  { get; set; }
        public int ActorId { get; set; }

        public bool IsInactive { get; set; }
        public bool HasNote => !string.IsNullOrEmpty(Note);

        public string FirstFormatedCertificates { get; set; }

        public List<RpCertificateSummary> OtherCertificates{get; private set;}

        /// <summary>
        /// Keeps the source item so Clone can rebuild the row from it.
        /// </summary>
        protected ShareReportItem ShareReportItem { get; private set; }

        public decimal? ConsiderationPerShare { get; private set; }


        /// <summary>
        /// Builds a display row from one share item. It copies the basic fields, then chooses
        /// Details from the share transaction, then builds the certificate lists, then formats the
        /// amounts. allShares is needed to find the sibling rows of a conversion, and matterRef is
        /// passed only to the default conversion label builders.
        /// </summary>
        public RpShareRegister(ShareReportItem share, List<ShareReportItem> allShares =null, CorporateBookMatter matterRef =null)
        {
            ShareReportItem = share;
            // The transaction may be null; in that case all the detail logic is skipped and
            // Details stays share.Details.
            ShareTransaction trans = Singleton<ShareTransactionCreator>.Instance.Create(share.Id, share.Context);

            Name = share.Name;
            ActorId = share.ActorId;
            Address = share.Address;

            CategoryId = share.CategoryId;
            Category = share.Category;
            // Strips one enclosing pair of parentheses, so "(A)" becomes "A" and "()" becomes
            // empty; other values stay unchanged.
            if (!string.IsNullOrEmpty(Category) && Category.StartsWith("(") && Category.EndsWith(")"))
            {
                Category = Category.Substring(1, Category.Length - 2);
            }

            Series = share.Series;
            // CategoryDescription stays null when no category is found for the id.
            var categoryRef = Singleton<ShareCategoryCreator>.Instance.Create(CategoryId, share.Context);
            if (categoryRef != null)
                CategoryDescription = categoryRef.Description;

            Date = share.Date;
            DateAndTime  = string.Empty;
            if (Date != null)
            {
                var date = Date.Value;
                DateAndTime = date.ToShortDateString();
                if (date.Hour != 0 || date.Minute != 0)
                {
                    DateAndTime += Environment.NewLine + date.ToString("HH:mm"); 
                }
            }


            // Created before the certificate handling, which appends to it.
            OtherCertificates = new List<RpCertificateSummary>();

            // Starting value; the transaction branches below replace it only when they find
            // non-empty text.
            Details = share.Details;
            // approximate the value of final detail (result from run time of register detail editor)
            if (trans != null)
            {
                IsCapitalIncreaseDescrease =trans.Operation == ShareOperations.CapitalActionIncrease || trans.Operation == ShareOperations.CapitalActionDecrease;

                // On rajoute le détail de RadiationRadiation ou autre selon le type de l'opération visée par le détail
                var detailItems = trans.GetRegisterDetails(share.CustomDetails);

                // Conversion case: the LinkedTransactionId check comes first, so
                // LinkedTransactionRef is read only when a link exists. Details is cleared and the
                // linked conversion's details are used instead of this transaction's, so the text
                // comes either from a matching conversion detail or from a generated label.
                if (trans.LinkedTransactionId != 0 && trans.LinkedTransactionRef.Operation == ShareOperations.Conversion)
                {
                    Details = String.Empty;
                    detailItems = trans.LinkedTransactionRef.Details;

                    // Collects the rows of allShares that belong to the same conversion and have
                    // the same role as this transaction: cancellation rows, stock balance rows, or
                    // the remaining rows. The list stays empty when allShares is null.
                    var multiConvItems = new List<ShareReportItem>();
                    if (allShares != null)
                    {
                        if (trans.Operation == ShareOperations.Cancellation)
                        {
                            multiConvItems = allShares.Where(x => x.LinkedTransactionId == trans.LinkedTransactionId
                                    && x.OperationType == (int)ShareOperations.Cancellation).ToList();
                        }
                        else if (trans.Operation == ShareOperations.StockBalance)
                        {
                            multiConvItems = allShares.Where(x => x.LinkedTransactionId == trans.LinkedTransactionId
                                    && x.OperationType == (int)ShareOperations.StockBalance).ToList();
                        }
                        else
                        {
                            multiConvItems = allShares.Where(x => x.LinkedTransactionId == trans.LinkedTransactionId
                                && (x.OperationType != (int)ShareOperations.StockBalance &&
                                    x.OperationType != (int)ShareOperations.Cancellation)).ToList();
                        }
                    }

                    // handle multi share conversion case (create the text right now)
                    var destCategories = multiConvItems.Select(x => Singleton<ShareCategoryCreator>.Instance.Create(x.CategoryId, trans.Context)).ToList();;
                    // Source categories come from the linked conversion's source items, skipping
                    // items whose category id is 0.
                    var sourceCategories = trans.LinkedTransactionRef.GetSourceItems().Where(x => x.CategoryId != 0)
                        .Select(x => Singleton<ShareCategoryCreator>.Instance.Create(x.CategoryId, trans.Context)).ToList();
                    
                    // The detail key is the operation name: "Cancellation" or "StockBalance" for
                    // those operations, otherwise "Conversion".
                    if (detailItems.Count() > 0)
                    {
                        // get corresponding detail type item
                        var cibledKey = trans.Operation == ShareOperations.Cancellation ? ShareOperations.Cancellation.ToString() : ShareOperations.Conversion.ToString();
                        if (trans.Operation == ShareOperations.StockBalance)
                        {
                            cibledKey = ShareOperations.StockBalance.ToString();
                        }

                        // When no key matches, FirstOrDefault returns a default pair with a null
                        // Value, which the test below treats as not found.
                        var kv = detailItems.FirstOrDefault(x=> x.Key == cibledKey);
                        if (!string.IsNullOrEmpty(kv.Value) )
                        {
                            Details = kv.Value;
                        }                        
                    }

                    // Fallback when the conversion details hold no text for this role: a default
                    // label is generated from the source and destination categories.
                    if (string.IsNullOrEmpty(Details))
                    {
                        // The source operation defaults to Emission. When allShares is given, it
                        // is replaced by the operation type of the first sibling row that is
                        // neither a cancellation nor a stock balance.
                        var sourceOperation = ShareOperations.Emission;                        
                        if (allShares != null)
                        {
                            var firstSrcItem = allShares.Where(x => x.LinkedTransactionId == trans.LinkedTransactionId &&
                                                                        (x.OperationType != (int)ShareOperations.StockBalance &&
                                                                        x.OperationType != (int)ShareOperations.Cancellation)).ToList();
                            if (firstSrcItem.Count > 0)
                            {
                                sourceOperation = (ShareOperations)firstSrcItem.First().OperationType;
                            }
                        }

                        // The operation picks the label: a cancellation label, a stock balance
                        // label, or a conversion label by default.
                        if (trans.Operation == ShareOperations.Cancellation)
                        {
                            Details = MultiShareConversionEditor.GetDefaultCancellationLabel(sourceOperation, sourceCategories, destCategories, matterRef);
                        }
                        else if (trans.Operation == ShareOperations.StockBalance)
                        {
                            Details = MultiShareConversionEditor.GetDefaultStockBalanceLabel(destCategories, matterRef);
                        }
                        else
                        {
                            Details = MultiShareConversionEditor.GetDefaultConversionLabel(sourceOperation, sourceCategories, destCategories, matterRef);
                        }
                    }                    
                }
                else if (detailItems.Count() == 1)
                {
                    // For a transaction that is not part of a conversion, a single detail entry is
                    // used whatever its key.
                    Details = detailItems.First().Value;
                }
                else if (detailItems.Count() > 0)
                {
                    // With several entries, the key depends on the operation. Emission,
                    // redesignation, split, consolidation and shareholder redemption details are
                    // keyed by category id. Transfer, transmission and company redemption take the
                    // first entry not keyed by this actor. For example, for actor 12 with keys
                    // "12" and "30", the "30" entry is chosen. All other operations use the entry
                    // keyed by this actor's id.
                    KeyValuePair<string, string> kv = new KeyValuePair<string, string>();

                    // problème: on ne veut que la catégorie dont il s'agit à ce moment là. On ne peux pas la trouver par son id compte tenu qu'elle peux disparaitre avec une nouvelle valeur
                    // SI on retrouve le category id dans la target, alors il est bon pfb.
                    if (trans.Operation ==ShareOperations.Emission ||
                                          trans.Operation ==ShareOperations.Emission ||
                                         trans.Operation ==ShareOperations.Redesignation ||
                                         trans.Operation == ShareOperations.Split ||
                                         trans.Operation == ShareOperations.Consolidation
                                         || trans.Operation == ShareOperations.ShareholderRedemption)
                    {
                        kv = detailItems.FirstOrDefault(x=> x.Key == share.CategoryId.ToString());
                    }
                    else if (trans.Operation == ShareOperations.Transfert ||
                            trans.Operation == ShareOperations.Transmission ||
                            trans.Operation == ShareOperations.CompanyRedemption)
                    {
                        kv = detailItems.FirstOrDefault(x=> x.Key != share.ActorId.ToString());
                    }
                    else
                    {
                        kv = detailItems.FirstOrDefault(x=> x.Key == share.ActorId.ToString());
                    }

                    // If no entry matches, or its text is empty, Details keeps share.Details.
                    if (!string.IsNullOrEmpty(kv.Value))
                    {
                        Details = kv.Value;
                    }
                }

            }

            TransfertNumber = share.TransfertNumber;
            CertificateNumber = share.CertificateNumber;

            if (!String.IsNullOrEmpty(share.CanceledCertificate))
            {
                // Splits on each character of Environment.NewLine; RemoveEmptyEntries drops the
                // blank piece between CR and LF.
                String[] cancCert = share.CanceledCertificate.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries);

                // Canceled numbers equal to this row's own certificate are left out. For example,
                // "101" and "102" with CertificateNumber "102" give CanceledCertificate "(101)"
                // and one summary for 101 with the flag true. When every number equals the own
                // certificate, CanceledCertificate stays null.
                if(!cancCert.All(x => x == CertificateNumber))
                {
                    CanceledCertificate = string.Join(Environment.NewLine, cancCert.Where(x=> x!=CertificateNumber).Select(x => "(" + x + ")"));
                    OtherCertificates.AddRange(cancCert.Where(x=> x!=CertificateNumber).Select(x => new RpCertificateSummary(x, true)));
                }
            }

            if (!String.IsNullOrEmpty(CertificateNumber))
            {
                // The row's own certificate goes after the canceled ones, with the flag false.
                OtherCertificates.Add(new RpCertificateSummary(CertificateNumber, false));
            }

            // The first summary moves to FirstFormatedCertificates and leaves the list. In the
            // example above, First is 101 and OtherCertificates keeps only 102; with no canceled
            // certificates, First is the own certificate and the list ends empty.
            if (OtherCertificates.Any())
            {
                FirstFormatedCertificates = OtherCertificates.First().FormattedNumber;
                OtherCertificates.RemoveAt(0);
            }

            ConsiderationTotal = share.ConsiderationTotal;
            PaidTotal = share.PaidTotal;
            NumberOfShare = share.NumberOfShare;
            Balance = share.Balance;
            Note = share.Note;
            // A null DueTotal becomes 0, so this total is never null.
            ConsiderationAndPaidTotal = share.DueTotal.GetValueOrDefault(0);
            // Null when no transaction was found.
            ConsiderationPerShare = trans?.ConsiderationPerShare;
            
            // We don't check and drop decimal here as we want this values to be seen
            NumberOfShareFormatted = NumberOfShare.GetValueOrDefault().ToCorporativeNumber();
            BalanceFormatted = Balance.GetValueOrDefault().ToCorporativeNumber();
            // The "N" format uses the current UI culture's group separator and default decimal
            // digits; null amounts are shown as zero.
            ConsiderationAndPaidTotalFormatted = ConsiderationAndPaidTotal.ToString("N", System.Globalization.CultureInfo.CurrentUICulture);
            PaidTotalFormatted = PaidTotal.GetValueOrDefault().ToString("N", System.Globalization.CultureInfo.CurrentUICulture);
            ConsiderationTotalFormatted = ConsiderationTotal.GetValueOrDefault().ToString("N", System.Globalization.CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Rebuilds the row from the stored item without allShares or matterRef, so every field
        /// except Details is recomputed, including new transaction and category lookups. Details is
        /// then copied so the clone keeps this row's chosen text.
        /// </summary>
        public RpShareRegister Clone()
        {
            RpShareRegister clone = new RpShareRegister(this.ShareReportItem);
            clone.Details = this.Details;

            return clone;
        }
        
    }
}
