/*
 * Builds the certificate register of a corporation as a flat list of RpCertificate rows. When
 * Certificate is set, only the transaction that issued it is passed on. Otherwise the corporation
 * is resolved from CorpoId or from the first matter, and the Ids of every transaction that issued
 * a certificate are collected in category order, then certificate order. CertificateReport loads
 * those transactions, and each loaded item is copied into a row stamped with the corporation's
 * name, main address and production date.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Interfaces;
using OBVATO.Core.Types;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace OBVATO.Reporting.Builder
{
    /// <summary>
    /// Rapport du registre des certificats d'une corporation
    /// </summary>
    public class CertificatesRegistersReport : BaseReport, IReportBuilder
    {
        /// <summary>
        /// Only the context returned by PermissionManager's GetUnrestrictedContext is handed to the
        /// base.
        /// </summary>
        public CertificatesRegistersReport(Context context)
               : base(Singleton<PermissionManager>.Instance.GetUnrestrictedContext(context)) { }

        /// <summary>
        /// ID système du rapport 
        /// </summary>
        /// <returns>Rapport Classes.ReportSystemIds.CertificatesRegistersReport</returns>
        public override int GetReportSystemId() { return Classes.ReportSystemIds.CertificatesRegistersReport; }

        public override ReportBuilderParams GetAvailableParams() { return base.GetAvailableParams() | ReportBuilderParams.DateEnd; }

        /// <summary>
        /// ID de la corporation pour laquelle on doit produire le rapport. N'est utilisé que si aucun ActorId n'est fourni par le rapport.
        /// </summary>
        public int CorpoId { get; set; }
        /// <summary>
        /// Certificat pour lequel on veut produire cette fiche (si aucun, la fiche de tous les certificats sera produite)
        /// </summary>
        public ShareCertificate Certificate { get; set; }

        public override object FetchData(IJCProgress progress = null, CancellationToken? cancellationToken = null)
        {
            var api = new List<RpCertificate>();
            string CorpoName = "";
            string CorpoAdd1Line = "";
            DateTime? produDate = null;
            CorporateBookMatter matter = null;
            // Ids are added in the order the loops below visit them, and that list is the only
            // selection handed to CertificateReport.
            var trsIds = new List<int>();

            CorporationInfo corpo = null;          
            // A given certificate takes priority, so CorpoId and MatterIds are not read on this
            // path.
            if (Certificate != null)
            {
                corpo = Certificate.IssuedFrom.Corporation;
                // Only the issuing transaction's Id is collected, so only that transaction is
                // passed to CertificateReport.
                trsIds.Add(Certificate.IssuedFrom.Id);
            }
            else
            {
                if (CorpoId == 0)
                {
                    // Pas de ID Actor donc on prend le premier Mandat
                    if (MatterIds == null || MatterIds.Length == 0) { return api; }
                    matter = Singleton<MatterCreator>.Instance.Create(MatterIds[0], Context) as CorporateBookMatter;
                    if (matter == null) { return api; }

                    corpo = BTMatter.GetCorporationInfo(matter) ?? new CorporationInfo(matter.ForActor, matter.Context);
                }
                else
                {
                    corpo = Singleton<CorporationInfoCreator>.Instance.Create(CorpoId, Context);
                    if (corpo != null)
                    {
                        if (corpo.Actor != null)
                        {
                            int minuteBookId = corpo.Actor.CastTo<MoralActor>().MinuteBookId;
                            if (minuteBookId > 0) matter = Singleton<MatterCreator>.Instance.Create(minuteBookId, Context) as CorporateBookMatter;
                        }
                    }
                }
                // Either lookup path can end with no corporation, and then an empty list is
                // returned.
                if (corpo == null) { return api; }                
                // Categories are visited by CertificatePrefix ignoring case. For example, prefixes
                // a and B sort as a then B, where a case-sensitive ordinal sort would give B then
                // a.
                foreach (var categ in corpo.ShareCategories.OrderBy(x => x.CertificatePrefix, StringComparer.OrdinalIgnoreCase))
                {
                    // Within a category, a transaction is kept only if it issued a certificate and
                    // credits an account of that category, and the kept ones are ordered by
                    // certificate Id. A transaction with no credit account is never collected.
                    foreach (var trs in corpo.ShareTransactions.Where(x => x.CertificateIssued != null && x.CreditAccount != null && x.CreditAccount.CategoryId== categ.Id).OrderBy(x=> x.CertificateIssued.Id ))
                    {
                        trsIds.Add (trs.Id);
                    }
                }               
            }
            CorpoName = BTCorpo.GetCorporationName(corpo, Dates.End);
            CorpoAdd1Line = BTRpData.GetCorpoMainAddress(corpo, Dates.End, true);
            // The production date is the day before the range end, so an end on the 10th gives the
            // 9th; with no end it stays null.
            if (Dates.End != null) { produDate = Dates.End.Value.AddDays(-1); }

            CertificateReport certificats = new CertificateReport(trsIds, LanguageCode, Context);
            // No rows are added when the load does not return OK or returns nothing.
            if (certificats.Load() == Status.OK && certificats.Count > 0)
            {
                foreach (var item in certificats)
                {
                    // The heading values are copied onto every row, because the result is a plain
                    // list with no separate header object.
                    var row = new RpCertificate(item);
                    row.CorpoAdd1Line = CorpoAdd1Line;
                    row.ProductionDate = produDate;
                    row.CorpoName = CorpoName;
                    api.Add(row);
                }
                
            }
            return api;
        }

        /// <summary>
        /// This method always reports zero, whatever the data holds.
        /// </summary>
        public override long GetCount() { return 0; }

        public override string DataName { get { return "Certificates"; } }
    }
}
