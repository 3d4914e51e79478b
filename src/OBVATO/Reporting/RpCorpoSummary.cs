/*
 * Builds a summary of a matter's client as it stood on a report date, with all the work done in
 * the constructor. It first reads the matter's first client intervenor, the matter infos and its
 * classifications. For a corporate book matter it then loads the corporation of the book's actor
 * and fills its name, legal-form flags, legal form and system, year end, provincial and federal
 * numbers, head-office address, office contact and a merged list of administrators and directors.
 * When a report date is given, the CleanAfter overloads trim the actor card's dated rows so that
 * it reflects that date before the administrator and director list is built from it. For any other
 * matter, only an actor card for the client intervenor is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting;
using System.Data;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Extensions;
using System.Globalization;
using OBVATO.Classes;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Core;

namespace OBVATO.Reporting
{
    public class RpCorpoSummary
    {
        public RpMatterClientRow MatterClient { get; set; }
        public RpMatterInfos MatterInfos { get; set; }

        
        public RpActorCardRowCollection Classifications { get; set; }

        public RpActorCard ClientActorCard { get; set; }

        /// <summary>
        /// The constructor sets at most one of these legal-form flags, from
        /// corpo.LegalForm.SystemId; all stay false when the legal form is null or its system id
        /// matches no case.
        /// </summary>
        public bool IsSocietePerAction { get; set; }
        public bool IsOBNL { get; set; }
        public bool IsCooperative { get; set; }
        public bool IsFiducie { get; set; }
        public bool IsSENC { get; set; }
        public bool IsSEC { get; set; }
        public bool IsAssociation { get; set; }
        public bool IsAutre { get; set; }
        public bool IsSyndicatDeCopropriete { get; set; }

        public string ActorName { get; set; }


        public DateTime? ProductionDate { get; set; }



        public DateTime? ConstitutionDate { get; set; }
        /// <summary>
        /// Day and month only, formatted "dd MMMM" under a French culture and "MMMM d" otherwise,
        /// so the 31st of the last month reads "31 décembre" or "December 31".
        /// </summary>
        public string FinancialYearEnd { get; set; }

        /// <summary>
        /// Taken from the first of the actor's id numbers whose descriptor system id equals the
        /// division id derived from the current legal system; both stay null when no division id or
        /// no such number exists.
        /// </summary>
        public string ProvNumberValue { get; set; }
        public string ProvNumberDesc { get; set; }

        /// <summary>
        /// Federal enterprise number if the actor has one, otherwise its federal corporation
        /// number, otherwise null.
        /// </summary>
        public string FederalNumber { get; set; }
        public string HQAddress { get; set; }
        public string OfficeName { get; set; }
        public string OfficeAddress { get; set; }
        public string OfficeTel { get; set; }
        
        public string CurrentLegalForm { get; set; }
        public string CurrentLegalSystem { get; set; }


        /// <summary>
        /// One entry per actor who still has an open administrator or director row after trimming,
        /// sorted by actor name; stays empty for non-corporate matters.
        /// </summary>
        public List<RpCorpoSummaryAdmAndDir> AdminDirectors { get; set; }


        /// <summary>
        /// reportEnd is both the production date and the cut-off used for the corporation name, the
        /// head-office address, shareholders and row trimming; a null reportEnd skips shareholders
        /// and trimming entirely.
        /// </summary>
        public RpCorpoSummary(Matter matter, DateTime? reportEnd)
        {


            matter.Refresh();

            Intervenor intervenor = null;
            var intervenors = BTMatter.GetIntervenorFromMatterBySystemId(matter, IntervenorRoleSystemIds.ClientsRoleIds);
            // A null intervenor list ends construction here, leaving every property, including
            // Classifications and AdminDirectors, null.
            if (intervenors == null) return;

            // Only the first client intervenor is used; an empty list leaves intervenor null, so
            // MatterClient is not set but construction goes on.
            intervenor = intervenors.ToList().FirstOrDefault();

            if (intervenor != null)
            {

                MatterClient = new RpMatterClientRow(intervenor, matter);
                        
            }

          

            ProductionDate = reportEnd;
 
                MatterInfos = new RpMatterInfos(matter);


            List<int> actorIds = new List<int>();

            if (intervenor != null)
            {
                actorIds.Add(intervenor.ActorId);
            }

      
            
            this.Classifications = new RpActorCardRowCollection();

            // Each classification becomes a row of its item value and definition name, with the
            // two remaining columns null.
            foreach (var classif in matter.Classifications)
            {
                this.Classifications.Add(
                    classif.ClassificationItem.Value.ToString(),
                    classif.ClassificationItem.Definition.Name.ToString(),
                    null,
                    null);
            }



            this.AdminDirectors = new List<RpCorpoSummaryAdmAndDir>();

            // The corporate branch depends on the book's ForActor; when it is null,
            // ClientActorCard and every corporation field stay unset.
            if (matter is CorporateBookMatter)
            {

                var bep = (matter as CorporateBookMatter).ForActor;
                if (bep != null)
                {

                    ClientActorCard = new RpActorCard(bep);

                    if (bep.Start.HasValue)
                    {
                        ConstitutionDate = bep.Start.Value;

                    }



                    var corpo = new CorporationInfo(0, bep.Context);
                    // Loads the corporation record whose ActorId equals the book actor's id into
                    // the newly created object.
                    corpo.Load(new OBVATO.Core.Filter.Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, bep.Id, OBVATO.Core.Filter.Criterion.Operators.Equal));




                    if (corpo != null)
                    {

              

                        // The name is taken as of reportEnd.
                        this.ActorName = OBVATO.Core.BusinessTools.BTCorpo.GetCorporationName(corpo, reportEnd);

                        if (corpo.LegalForm != null)
                        switch (corpo.LegalForm.SystemId)
                        {
                            case CorporationInfoLegalFormSystemIds.Association:
                                this.IsAssociation = true;
                                break;
                            case CorporationInfoLegalFormSystemIds.Corporation:
                                this.IsSocietePerAction = true;
                                break;
                            case CorporationInfoLegalFormSystemIds.Cooperative:
                                this.IsCooperative = true;
                                break;
                            case CorporationInfoLegalFormSystemIds.NonProfit:
                                this.IsOBNL = true;
                                break;

                            case CorporationInfoLegalFormSystemIds.PartnershipSEC:
                                this.IsSEC = true;
                                break;
                            case CorporationInfoLegalFormSystemIds.PartnershipSENC:
                                this.IsSENC = true;
                                break;

                            case CorporationInfoLegalFormSystemIds.TrustAffiliated:
                                this.IsFiducie = true;
                                break;
                            case CorporationInfoLegalFormSystemIds.Undefined:
                                this.IsAutre = true;
                                break;
                            case CorporationInfoLegalFormSystemIds.SyndicateCopropriété:
                                this.IsSyndicatDeCopropriete = true;
                                break;

                        }

                        IdNumber idNumber = null;

                        // Shareholders are cut at the last millisecond of the report day, so a
                        // reportEnd at 00:00 becomes 23:59:59.999 of the same day; the rows below
                        // are trimmed against the raw reportEnd, so a row starting at 10:00 on
                        // that day is dropped when reportEnd carries 00:00.
                        if (reportEnd.HasValue)
                        {
                            // purge data based on reportEnd

                            this.ClientActorCard.InitShareholders(corpo, reportEnd.Value.AddDays(1).AddMilliseconds(-1));

                            var rpore = reportEnd.Value;

                            // This trimming must run before AdminDirectors is built, since that
                            // list keeps only rows whose End is empty and trimming clears ends
                            // that fall after the cut-off.
                            CleanAfter(this.ClientActorCard.OtherNames, rpore);
                            CleanAfter(this.ClientActorCard.Phones, rpore);
                            CleanAfter(this.ClientActorCard.Emails, rpore);
                            CleanAfter(this.ClientActorCard.Addresses, rpore);
                            CleanAfter(this.ClientActorCard.Constitution, rpore);
                            CleanAfter(this.ClientActorCard.Classifications, rpore);
                            CleanAfter(this.ClientActorCard.Contacts, rpore);
                            CleanAfter(this.ClientActorCard.Administrators, rpore);
                            CleanAfter(this.ClientActorCard.Directors, rpore);
                            CleanAfter(this.ClientActorCard.Employees, rpore);
                            CleanAfter(this.ClientActorCard.Employers, rpore);
                            CleanAfter(this.ClientActorCard.Ids, rpore);
                            CleanAfter(this.ClientActorCard.Notes, rpore);
                            CleanAfter(this.ClientActorCard.Banks, rpore);
                            CleanAfter(this.ClientActorCard.Accountants, rpore);
                            CleanAfter(this.ClientActorCard.Founders, rpore);

                            CleanAfter(this.ClientActorCard.Trustees, rpore);
                            CleanAfter(this.ClientActorCard.Beneficiaries, rpore);
                        }



                        // forme juridique actuelle

                        if (corpo.LegalForm != null)
                        {
                            this.CurrentLegalForm = corpo.LegalForm.Value;
                        }

                        if (corpo.CurrentLegalSystem != null)
                        {
                            this.CurrentLegalSystem = corpo.CurrentLegalSystem.Value;

                        }

                        // Date de fin d'exercice financier

                        if (corpo.FinancialYearEnd.HasValue )
                        {
                            // The year of FinancialYearEnd is not shown, only its day and month.
                            this.FinancialYearEnd = corpo.FinancialYearEnd.Value.ToString(CultureInfo.CurrentCulture.IsFrench() ? "dd MMMM" : "MMMM d");
                        }

                    
                        // Numéro du provinicial

                        int? provSysId = BTCorpo.GetDivisionIdNumberFromLegalSystem(corpo.CurrentLegalSystem, bep.Context);

                        // The provincial number is looked up only when the current legal system
                        // yields a division id.
                        if (provSysId.HasValue)
                        {
                            idNumber = bep.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == provSysId.Value);

                            if (idNumber != null)
                            {
                                this.ProvNumberValue = idNumber.Value;
                                this.ProvNumberDesc = idNumber.Descriptor.Description.ToString();
                            }

                        }

                        // Numéro du fédéral

                        idNumber = bep.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.FederalEnterpriseNumber);


                        // Si numéro  d'entreprise fédéral n'existe pas, alors on cherche un numéro d'entreprise corporative
                            if (idNumber == null)
                            idNumber = bep.IdNumbers.FirstOrDefault(x => x.Descriptor.SystemId == MoralActorIdNumbersSystemIds.FederalCorpoNumber);


                        // idNumber here holds the federal enterprise number or, failing it, the
                        // federal corporation number; if neither exists, FederalNumber stays null.
                        if (idNumber != null)
                        {
                            this.FederalNumber = idNumber.Value;

                        }




                        // address du corpo


                        this.HQAddress = BTRpData.GetCorpoMainAddress(corpo, reportEnd, false);

                        if (matter.InfoBureauRef != null)
                        {

                            // Office details come from the matter's bureau reference.
                            this.OfficeName = matter.InfoBureauRef.ActorRef.DisplayName;

                            // The address and phone set on the reference take precedence;
                            // otherwise the bureau actor's first address or first phone is used,
                            // and both stay null when the actor has none.
                            if (matter.InfoBureauRef.AddressRef != null)
                                this.OfficeAddress = BTRpData.FormatAddress(matter.InfoBureauRef.AddressRef, false);
                            else
                                if (matter.InfoBureauRef.ActorRef.Addresses.Any())
                                this.OfficeAddress = BTRpData.FormatAddress(matter.InfoBureauRef.ActorRef.Addresses.First(), false);
                            
                            // The phone number is formatted with the application's
                            // PhoneNumberFormat setting.
                            if (matter.InfoBureauRef.PhoneRef != null)
                                this.OfficeTel = matter.InfoBureauRef.PhoneRef.Number.ToString(bep.Context.ApplicationSettings.PhoneNumberFormat);
                            else
                                if (matter.InfoBureauRef.ActorRef.Phones.Any())
                                    this.OfficeTel = matter.InfoBureauRef.ActorRef.Phones.First().Number.ToString(bep.Context.ApplicationSettings.PhoneNumberFormat);
                            




                        }







                        // Open administrator and director rows are grouped by actor, so an actor
                        // who is both yields one entry. For example, actor 7 as an administrator
                        // and as a director with the functions "Secretary" and "President" gives
                        // one entry with IsAdmin true and DirectorRoles "President" and
                        // "Secretary" on two lines.
                        foreach (var item in this.ClientActorCard.Administrators.Union(this.ClientActorCard.Directors).Where(x=>!x.End.HasValue ).GroupBy(x=>x.ActorId))
                        {
                            RpCorpoSummaryAdmAndDir act = new RpCorpoSummaryAdmAndDir() { ActorId = item.Key };
                            // The name comes from the first row of the actor's group.
                            act.ActorName = item.First().ActorName;
                            // Checks every administrator row of the actor, ended or not.
                            act.IsAdmin = this.ClientActorCard.Administrators.Any(x => x.ActorId == item.Key);

                            // Functions come from every director row of the actor, including ended
                            // ones; empty functions are skipped, duplicates are removed and the
                            // rest are sorted before being joined with new lines.
                            var roles = from x in this.ClientActorCard.Directors where !string.IsNullOrEmpty(x.Function) && x.ActorId == item.Key select x.Function;
                            act.DirectorRoles = string.Join(Environment.NewLine, roles.Distinct().Select(x => x).OrderBy(x => x));
                            this.AdminDirectors.Add(act);

                      

                            
                        }

                        AdminDirectors = AdminDirectors.OrderBy(x => x.ActorName).ToList();


                    }
                    
                }
               
            } else
            {

                // is a personnal actor
                           
                if (intervenor != null)
                    this.ClientActorCard = new RpActorCard(intervenor.Actor);


            }


           }



        /// <summary>
        /// Makes rows look as they stood on dateEnd: rows starting after it are removed, rows
        /// ending after it get a null End so they read as ongoing, and rows with no Start are kept.
        /// A null list is ignored.
        /// </summary>
        private  void CleanAfter(List<RpActorCardRow> rows, DateTime dateEnd)
        {
            if (rows == null) return;

            rows.RemoveAll(x => x.Start.HasValue && x.Start.Value > dateEnd);

            rows.ForEach(x=> {
                
                if (x.End.HasValue && x.End.Value > dateEnd ) {
                    
                    ((RpActorCardRow)x).End = null;

                } 
            });  




              
        }


        /// <summary>
        /// Same trimming as the RpActorCardRow overload, for rows with coordinates.
        /// </summary>
        void CleanAfter(List<RpActorCardRowWithCoord> rows, DateTime dateEnd)
        {
            if (rows == null) return;
            rows.RemoveAll(x => x.Start.HasValue && x.Start.Value > dateEnd);

            rows.ForEach(x => {

                if (x.End.HasValue && x.End.Value > dateEnd)
                {

                    ((RpActorCardRowWithCoord)x).End = null;

                }
            });




        }

        /// <summary>
        /// Same trimming, for the card's other names.
        /// </summary>
        void CleanAfter(List<RpOtherName> rows, DateTime dateEnd)
        {
            if (rows == null) return;
            rows.RemoveAll(x => x.Start.HasValue && x.Start.Value > dateEnd);


            rows.ForEach(x => {

                if (x.End.HasValue && x.End.Value > dateEnd)
                {

                    ((RpOtherName)x).End = null;

                }
            });



        }

        /// <summary>
        /// Same trimming, for corporate actor rows.
        /// </summary>
        void CleanAfter(List<RpCorpoActorRow> rows, DateTime dateEnd)
        {
            if (rows == null) return;
            rows.RemoveAll(x => x.Start.HasValue && x.Start.Value > dateEnd);

            rows.ForEach(x => {

                if (x.End.HasValue && x.End.Value > dateEnd)
                {

                    ((RpCorpoActorRow)x).End = null;

                }
            });




        }

        /// <summary>
        /// Same trimming, for bank rows.
        /// </summary>
        void CleanAfter(List<RpActorBankRow> rows, DateTime dateEnd)
        {
            if (rows == null) return;
            rows.RemoveAll(x => x.Start.HasValue && x.Start.Value > dateEnd);

            rows.ForEach(x => {

                if (x.End.HasValue && x.End.Value > dateEnd)
                {

                    ((RpActorBankRow)x).End = null;

                }
            });




        }

        /// <summary>
        /// Same trimming, for accountant rows.
        /// </summary>
        void CleanAfter(List<RpActorAccountantRow> rows, DateTime dateEnd)
        {
            if (rows == null) return;
            rows.RemoveAll(x => x.Start.HasValue && x.Start.Value > dateEnd);

            rows.ForEach(x => {

                if (x.End.HasValue && x.End.Value > dateEnd)
                {

                    ((RpActorAccountantRow)x).End = null;

                }
            });




        }

        /// <summary>
        /// Same trimming, for system rows.
        /// </summary>
        void CleanAfter(List<RpActorCardSystemRow> rows, DateTime dateEnd)
        {
            if (rows == null) return;
            rows.RemoveAll(x => x.Start.HasValue && x.Start.Value > dateEnd);

            rows.ForEach(x => {

                if (x.End.HasValue && x.End.Value > dateEnd)
                {

                    ((RpActorCardSystemRow)x).End = null;

                }
            });




        }

    }


    /// <summary>
    /// One administrator or director of the corporation, as listed in
    /// RpCorpoSummary.AdminDirectors.
    /// </summary>
    public class RpCorpoSummaryAdmAndDir
    {
        public int ActorId { get; set; }
        public string ActorName { get; set; }
        public bool IsAdmin { get; set; }
        /// <summary>
        /// Newline-separated, sorted and distinct director functions; an empty string when the
        /// actor has none.
        /// </summary>
        public string DirectorRoles { get; set; }




    }
}
