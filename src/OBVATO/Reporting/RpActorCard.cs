/*
 * Builds a flat, report-ready snapshot of an actor, copying its contact details, identifiers and
 * notes once so that templates can read simple row collections instead of the business objects.
 * The constructor fills the common data first and then adds moral-actor or physical-actor data
 * depending on the runtime type. For a moral actor it loads the corporation record by actor id and
 * derives administrators, directors, shareholder vote figures, founders, banks, accountants and
 * constitution rows from it. The CL_ properties forward to client information built during the
 * common step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Reporting.BusinessTools;
using System.Globalization;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities;
using System.Numerics;
using OBVATO.Core.DataObjects.CriteriaItem;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;

namespace OBVATO.Reporting
{
    /// <summary>
    /// An actor card abstracts an actor's representation to generate reports from it
    /// It does redundant work to normalize information from the actor card in such a way
    /// that it is easy to design its representation in any context and template.
    /// The actor details is extracted once and can be reused afterwards for reporting and other uses
    /// </summary>
    public class RpActorCard
    {
        /// <summary>
        /// With a null actor nothing is initialised, so every collection and the client info keep
        /// their defaults.
        /// </summary>
        public RpActorCard(Actor actor)
        {
            if (actor != null)
            {
                // Must run before the type-specific steps, because InitPhysicalActor inserts rows
                // into the Ids collection created here.
                InitCommon(actor);

                if (actor is MoralActor)
                {
                    InitMoralActor(actor as MoralActor);
                }

                if (actor is PhysicalActor)
                {
                    InitPhysicalActor(actor as PhysicalActor);
                }
            }
        }

        /// <summary>
        /// Common to Moral and Physical actors
        /// </summary>
        private void InitCommon(Actor actor)
        {
            Id = actor.Id;
            FullName = actor.DisplayName;


            Phones = new RpActorCardRowCollection();
            foreach (Phone phone in actor.Phones)
                Phones.Add(phone.Number.ToString(actor.Context.ApplicationSettings.PhoneNumberFormat), phone.Type.ToString());

            Emails = new RpActorCardRowCollection();
            foreach (Email email in actor.Emails)
                Emails.Add(email.Address, email.Type.ToString());

            Addresses = new RpActorCardRowCollection();
            foreach (Address address in actor.Addresses)
                Addresses.Add(address.FormatAddress(), address.Type.ToString(), address.Start, address.End);

            Classifications = new RpActorCardRowCollection();
            foreach (ClassificationItemLink classificationLink in actor.Classifications)
                Classifications.Add(classificationLink.ClassificationItem.Value.ToString(), classificationLink.ClassificationItem.Definition.Name.ToString());

            Contacts = new RpActorCardRowWithCoordCollection();
            foreach (Contact contact in actor.Contacts)
                Contacts.Add(contact.Actor, contact.Role != null ? contact.Role.ToString() : "", contact.Start, contact.End);
            
            Ids = new RpActorCardRowCollection();
            foreach(IdNumber id in actor.IdNumbers)
                Ids.Add(id.Value, id.Descriptor.Description.ToString());

            Notes = new RpActorCardRowCollection();
            foreach (Note note in actor.Notes)
                Notes.Add(note.Value, "", note.Date);

            // Holds the client-specific data that the CL_ properties below expose.
            Client = new RpActorClientInfo(actor);

            Start = actor.Start;
            End = actor.End;
        }

        /// <summary>
        /// Cards for moral actors are conveniently enriched with context sensitive information
        /// that is normally not available on the profile of the actor business object.
        /// </summary>
        private void InitMoralActor(MoralActor actor)
        {
            Constitution = new RpActorCardRowCollection();

            if (actor.Start.HasValue || actor.End.HasValue)
            {
                if (actor.Start.HasValue)
                {
                    // For a moral actor the actor's start and end dates are shown as constitution
                    // start and end rows, placed ahead of the corporate rows added later.
                    Constitution.Add(actor.Start.Value.ToShortDateString(), CoreStrings.Txt_CorpoConstitutionStart);
                }

                if (actor.End.HasValue)
                {
                    Constitution.Add(actor.End.Value.ToShortDateString(), CoreStrings.Txt_CorpoConstitutionEnd);
                }
            }


            // The corporation record is looked up by ActorId. Only when the load returns Status.OK
            // are OtherNames, Administrators or Trustees/Beneficiaries, Directors, Shareholders,
            // Founders, Banks and Accountants created; otherwise they stay null, while
            // Constitution and Employees are still filled.
            CorporationInfo corpo = new CorporationInfo(0, actor.Context);

            if ((Status)corpo.Load(new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actor.Id)) == Status.OK)
            {
                OtherNames = new List<RpOtherName>();
                foreach (OBVATO.Core.Corporate.DataObjects.OtherName on in corpo.OtherNames)
                {
                    ClassificationItem jurisdiction = on.Jurisdiction;

                    // A missing type or jurisdiction yields ids of 0 and empty text instead of
                    // null references.
                    OtherNames.Add(new RpOtherName()
                    {
                        Name = on.Name,
                        TypeId = on.Type != null ? on.Type.Id : 0,
                        TypeSystemId = on.Type != null ? on.Type.SystemId : 0,
                        TypeValue = on.Type != null ? on.Type.Value : "",
                        JurisdictionId = jurisdiction != null ? jurisdiction.Id : 0,
                        JurisdictionValue = jurisdiction != null ? jurisdiction.PathValue : "",
                        RefNumber = on.ReferenceNumber,
                        Start = on.Start,
                        End = on.End
                    });
                }

                // With no legal form, or a legal form whose SystemId is not 5, every administrator
                // goes into Administrators and Trustees/Beneficiaries stay null. Otherwise
                // Administrators stays null and administrators are split by title SystemId: 5 goes
                // to Trustees, 6 to Beneficiaries, and any other title appears in neither list.
                if (corpo.LegalForm == null || corpo.LegalForm.SystemId != 5)
                {
                    Administrators = new RpCorpoActorRowCollection();

                    foreach (CorpoActor administrator in BTCorpo.GetAdministrators(corpo))
                    {
                        RpCorpoActorRow corpoActorRow = new RpCorpoActorRow(administrator);
                        Administrators.Add(corpoActorRow);
                    }
                }
                else
                {
                    Trustees = new RpCorpoActorRowCollection();

                    // GetAdministrators is queried again for each filter instead of reusing a
                    // single result.
                    foreach (CorpoActor administrator in BTCorpo.GetAdministrators(corpo).Where(x => x.TitleRef.SystemId == 5))
                    {
                        RpCorpoActorRow corpoActorRow = new RpCorpoActorRow(administrator);
                        Trustees.Add(corpoActorRow);
                    }

                    Beneficiaries = new RpCorpoActorRowCollection();

                    foreach (CorpoActor administrator in BTCorpo.GetAdministrators(corpo).Where(x => x.TitleRef.SystemId == 6))
                    {
                        RpCorpoActorRow corpoActorRow = new RpCorpoActorRow(administrator);
                        Beneficiaries.Add(corpoActorRow);
                    }
                }


                Directors = new RpCorpoActorRowCollection();

                foreach (CorpoActor director in BTCorpo.GetDirectors(corpo))
                {
                    RpCorpoActorRow corpoActorRow = new RpCorpoActorRow(director);
                    Directors.Add(corpoActorRow);
                }

                // Passing null builds the shareholder rows with no report end date; callers can
                // call InitShareholders again with a date to replace them.
                InitShareholders(corpo, null);


                Founders = new RpActorCardRowCollection();
                foreach (Incorporator incorporator in corpo.Incorporators)
                {
                    // Incorporators without a linked actor are skipped, so Founders may hold fewer
                    // rows than corpo.Incorporators.
                    if (incorporator.Actor == null)
                    {
                        continue;
                    }

                    Founders.Add(incorporator.Actor.DisplayName, null);
                }



                Banks = new RpActorBankRowCollection();
                foreach(BankInfo bank in corpo.BankInfos)
                {
                    // Missing bank, branch or contact become empty strings so each bank row always
                    // has three text columns.
                    Banks.Add(bank.Bank != null ? bank.Bank.DisplayName : "", bank.Sucursal != null ? bank.Sucursal.FormatAddress() : "", bank.Contact != null ? bank.Contact.DisplayName : "", bank.Start, bank.End);
                }



                Accountants = new RpActorAccountantRowCollection();
                foreach (Accountant accountant in corpo.Accountants)
                {
                    Accountants.Add(accountant.AccountantFirm, accountant.Contact, accountant.Role.GetLabel(), accountant.Start, accountant.End, accountant.AddressRef);
                }



                // These rows are appended after the start/end rows, in a fixed order: place of
                // issue, legal form, current legal system, initial legal system, employee count,
                // fiscal year end.
                if (!string.IsNullOrEmpty(corpo.PlaceOfIssue))
                {
                    Constitution.Add(corpo.PlaceOfIssue, CoreStrings.Txt_CorpoPlaceOfIssue);
                }

                if (corpo.LegalForm != null)
                {
                    Constitution.Add(corpo.LegalForm.Value, CoreStrings.Txt_CorpoLegalForm);
                }

                if (corpo.CurrentLegalSystem != null)
                {
                    Constitution.Add(corpo.CurrentLegalSystem.Value, CoreStrings.Txt_CorpoCurrentLegalSystem);
                }

                if (corpo.IntialLegalSystem != null)
                {
                    Constitution.Add(corpo.IntialLegalSystem.Value, CoreStrings.Txt_CorpoConstLegalSystem);
                }

                if (corpo.NumberEmployees != null)
                {
                    Constitution.Add(corpo.NumberEmployees.Value, CoreStrings.Txt_CorpoNomberOfEmployees);
                }

                if (corpo.FinancialYearEnd != null)
                {
                    // Only day and month are shown. For 31 December a French culture gives "31
                    // décembre"; other cultures give "December 31".
                    Constitution.Add(corpo.FinancialYearEnd.Value.ToString(CultureInfo.CurrentCulture.IsFrench() ? "dd MMMM" : "MMMM d"), CoreStrings.Txt_CorpoFiscalYear);
                }
            }



            // Employees are every physical actor whose CompanyId equals this actor's id; this runs
            // whether or not the corporation record loaded.
            Employees = new RpActorCardRowCollection();

            ActorCollection collection = new ActorCollection(actor.Context);

            Criterion criterion = new Criterion(BusinessEntity.PhysicalActor, PhysicalActorAttributes.CompanyId, actor.Id);

            collection.Load(criterion);

            foreach (Actor physicalActor in collection)
            {
                Employees.Add(physicalActor.DisplayName, null);
            }
        }

        /// <summary>
        /// Specific information, normally not directly and composed on the PhysicalActor business object, but required for this card
        /// </summary>
        private void InitPhysicalActor(PhysicalActor actor)
        {
            Employers = new RpActorCardRowCollection();

            if (actor.Company != null)
            {
                Employers.Add(actor.Company.DisplayName, null);
            }

            if (actor.Start.HasValue || actor.End.HasValue)
            {
                if (actor.Start.HasValue)
                {
                    // The birth date is inserted at index 0 so that it comes before the identity
                    // numbers.
                    Ids.Insert(0, new RpActorCardRow()
                    {
                        Value = actor.Start.Value.ToShortDateString(),
                        Description = CoreStrings.Txt_BirthDate
                    });
                }

                if (actor.End.HasValue)
                {
                    // The death date goes right after the birth date when one exists. For example,
                    // Ids [A, B] with both dates becomes [birth, death, A, B].
                    Ids.Insert(actor.Start.HasValue ? 1 : 0, new RpActorCardRow()
                    {
                        Value = actor.End.Value.ToShortDateString(),
                        Description = CoreStrings.Txt_DeceasedDate
                    });
                }
            }

            if (actor.Citizenships.Count > 0)
            {
                // Each citizenship contributes its country's name; with none, an empty list is
                // assigned so the property is never left null here.
                Citizenships = actor.Citizenships.Select(x => x.Country.Name.Value).ToList();
            }
            else
            {
                Citizenships = new List<string>();
            }
        }

        /// <summary>
        /// Replaces Shareholders with a new collection on every call, producing one row per
        /// shareholder per share category held at reportEnd.
        /// </summary>
        public void InitShareholders(CorporationInfo corpo, DateTime? reportEnd)
        {
            Shareholders = new RpActorShareHolderCardRowCollection();

            ShareholderReportGenerator generator = new ShareholderReportGenerator(corpo);

            ShareholderReportGenerator.SharePerCategoryPerShareholderReport share = generator.GetSharesPerCategoryPerShareholder(reportEnd);

            // Only voting categories count toward the company-wide vote total.
            var applicableShareCategories = share.Results.
                SelectMany(x => x.SharesPerCategory).
                    Where(x => x.Category.CanVote);

            // Total company votes are the sum of quantity × VotePerShare. For example, shareholder
            // X holds 100 voting shares at 2 votes each and Y holds 50 at 1 vote each, giving 200
            // + 50 = 250.
            decimal totalSharecompanyVotes = applicableShareCategories.Sum(x => x.Quantity *
                   (x.Category.VotePerShare));

            foreach (ShareholderReportGenerator.SharePerCategoryPerShareholderReport.SharePerCategoryPerShareholderForDate shareHolderData in share.Results)
            {
                CorpoActor shareholder = shareHolderData.Shareholder;

                // Counts every share the shareholder holds, non-voting categories included.
                decimal totalShareholderActions = shareHolderData.SharesPerCategory.Sum(x => x.Quantity);

                // Non-voting categories contribute 0, so with the example above X gets 200 votes.
                decimal shareholderVotes = shareHolderData.SharesPerCategory.Sum(
                    x => x.Category.CanVote ?
                x.Category.VotePerShare * x.Quantity : 0);

                //Across all categories

                foreach (ShareholderReportGenerator.SharePerCategoryPerShareholderReport.SharePerCategoryPerShareholder.SharesInCategory
                    shareCategory in shareHolderData.SharesPerCategory)
                {
                    RpActorShareholderCardRow row = new RpActorShareholderCardRow(shareholder)
                    {
                        ActionCategory = shareCategory.Category.FullName,
                        Voting = shareCategory.Category.CanVote,
                        NumberOfAction = shareCategory.Quantity,
                    };

                    // If the category id is missing, FirstOrDefault returns a default pair whose
                    // value is 0, so TotalAction becomes 0.
                    KeyValuePair<int, decimal> totalCategoryActionResult = share.SharePerCategoryTotalQuantity.FirstOrDefault(x => x.Key == shareCategory.Category.Id);

                    row.TotalAction = totalCategoryActionResult.Value;

                    if (row.Voting)
                    {
                        // Non-voting rows keep their default NumberOfVote and VotePercentage.
                        row.NumberOfVote = shareCategory.Quantity *
                            shareCategory.Category.VotePerShare;

                        // VotePercentage is the holder's share of the category's quantity, not of
                        // votes: 30 of 120 shares gives 0.25. The zero checks avoid dividing by
                        // zero.
                        if (row.NumberOfAction <= 0 || row.TotalAction <= 0)
                            row.VotePercentage = 0;
                        else
                            row.VotePercentage = row.NumberOfAction / row.TotalAction;
                    }

                    row.TotalShareholderActions = totalShareholderActions ;

                    row.TotalShareholderVotes = shareholderVotes;

                    // When the company has no votes, the percentage keeps its default. In the
                    // example, X's rows get 200 / 250 = 0.8.
                    if (totalSharecompanyVotes > 0)

                        row.TotalShareholderVotePercentage = shareholderVotes / totalSharecompanyVotes;

                    Shareholders.AddItem(row);
                }
            }
        }

        public int Id { get; set; } = 0;

        // An actor full name can be a company name ou composition of first names and last name
        public string FullName { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
        /// <summary>
        /// Remains null unless the corporation record of a moral actor loaded.
        /// </summary>
        public List<RpOtherName> OtherNames { get; set; } = null;
        public RpActorCardRowCollection Phones { get; set; }
        public RpActorCardRowCollection Emails { get; set; }
        public RpActorCardRowCollection Addresses { get; set; }
        public RpActorCardRowCollection Constitution { get; set; }
        public RpActorCardRowCollection Classifications { get; set; }
        public RpActorCardRowWithCoordCollection Contacts { get; set; }
        public RpCorpoActorRowCollection Administrators { get; set; } = null;
        public RpCorpoActorRowCollection Directors { get; set; } = null;
        public RpActorShareHolderCardRowCollection Shareholders { get; set; } = null;
        public RpActorCardRowCollection Employees { get; set; } = null;
        /// <summary>
        /// Only a physical actor gets this collection; it holds at most one row, for the actor's
        /// company.
        /// </summary>
        public RpActorCardRowCollection Employers { get; set; } = null;
        public RpActorCardRowCollection Ids { get; set; }
        public RpActorCardRowCollection Notes { get; set; }
        public RpActorBankRowCollection Banks { get; set; } = null;
        public RpActorAccountantRowCollection Accountants { get; set; } = null;
        public RpActorCardRowCollection Founders { get; set; } = null;
        public RpCorpoActorRowCollection Trustees { get; set; } = null;
        public RpCorpoActorRowCollection Beneficiaries { get; set; } = null;
        public List<string> Citizenships { get; set; } = null;


        /// <summary>
        /// Private; templates reach it only through the CL_ pass-through properties below.
        /// </summary>
        RpActorClientInfo Client { get; set; } = null;

        public bool CL_IsClient { get { return Client.IsClient; } }
        public string CL_Number { get { return Client.Number; } }
        public string CL_ERC { get { return Client.ERC; } }
        public string CL_AttentionOf { get { return Client.AttentionOf; } }
        public string CL_InvoiceAddress { get { return Client.InvoiceAddress; } }
        public RpActorCardRowCollection CL_InvoiceEmails { get { return Client.InvoiceEmails; } }
        public bool CL_UseCreditLimit { get { return Client.UseCreditLimit; } }
        public decimal CL_CreditLimitMnt { get { return Client.CreditLimitMnt; } }
        public decimal CL_CreditLimitHrs { get { return Client.CreditLimitHrs; } }
        public decimal CL_CreditBlockMnt { get { return Client.CreditBlockMnt; } }
        public decimal CL_CreditBlockHrs { get { return Client.CreditBlockHrs; } }
        public string CL_InvoiceTemplate { get { return Client.InvoiceTemplate; } }
        public string CL_StatementTemplate { get { return Client.StatementTemplate; } }
        public bool CL_ManageStatement { get { return Client.ManageStatement; } }

    }
}
