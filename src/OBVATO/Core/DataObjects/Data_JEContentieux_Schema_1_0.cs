/*
 * Seeds the reference data of the data_je_contentieux schema during a database migration. Migrate
 * first runs the base Schema migration. It then walks a fixed chain of steps on one shared
 * Context: hidden feature permissions for roles, industry classification imports, colleague roles,
 * holidays and two statutory holiday sets, activity types, definitions and statuses, intervenor
 * roles, folders, corporate titles and functions, legal forms and legal systems. Most steps report
 * a Status, and the first failing one ends the chain with its status, leaving earlier saves in
 * place. The static CreateClassificationItem builds items with a per-parent duplicate check and is
 * reused for intervenor roles and title sub-levels. Titles come before legal forms and legal forms
 * before legal systems, because each later step looks up what the earlier one saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Resources;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.DataAccess.Schema.Data;

#pragma warning disable CS1591

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Apart from a lazily created logger, the class keeps no state. The base class receives the
    /// schema name, GetDataAccessInstance supplies the storage-bound data-access object, and
    /// Migrate is called with storage and a progress reporter to seed data. The progress reporter
    /// is passed only to base.Migrate. None of the seeding steps in this class report progress
    /// through it, so a long import shows no progress of its own.
    /// </summary>
    public sealed class Data_JEContentieux_Schema_1_0 : Schema
    {
        #region Constructors
        /// <summary>
        /// Takes no arguments and hands c_name to the base Schema constructor, so every instance of
        /// this schema carries that one name.
        /// </summary>
        public Data_JEContentieux_Schema_1_0()
            : base(c_name)
        {

        }
        #endregion

        #region Constant
        /// <summary>
        /// As a public const, its value is copied into any assembly that refers to it at compile
        /// time. A change here therefore needs those callers rebuilt before they see the new name.
        /// </summary>
        public const string c_name = "data_je_contentieux";
        #endregion

        #region Public Methods

        /// <summary>
        /// Creates a fresh data-access object bound to the given storage on each call. Nothing is
        /// cached on this instance, so two calls return two separate objects over the same storage.
        /// </summary>
        internal override DASchema GetDataAccessInstance(Storage.DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_0(storage);
        }

        #endregion

        #region Protected Override Methods

        /// <summary>
        /// Returns the status of the first failing step, or Success when the whole chain completes.
        /// This method does not remove objects saved before a failure, so a rerun after a partial
        /// failure starts with some reference data already present. No exception is caught here, so
        /// one raised by a step, such as a First lookup in the legal system step, leaves Migrate
        /// without a status.
        /// </summary>
        protected override Status Migrate(Storage.DbStorage storage, IJCProgress progress)
        {
            // One context is shared by every object created in this migration, so all of them
            // carry this user code and the Migration mode.
            var context = new Context { Storage = storage };
            context.CurrentUserCode = @"jcupdate";
            context.Mode = ContextMode.Migration;

            // Base schema migration must succeed first, since everything below writes into tables
            // it prepares.
            var status = base.Migrate(storage, progress);
            // When the base migration fails, its status is returned unchanged and none of the
            // seeding below runs, so none of this schema's reference data is written.
            if (status != Status.Success) return status;

            //creating missing roles
            RoleCollection roles = new RoleCollection(context);
            // If roles fail to load, the permission step is skipped and migration carries on.
            if (roles.Load() == Status.Success)
            {
                // Select is lazy, so the feature definitions are enumerated again for each role
                // passed to AddPropertyFeaturePermissionToRole.
                var IdFeatures = Singleton<PermissionManager>.Instance.GetHiddenFeatureDefinitions(context).Select(x => x.FeatureId);
                // Only roles with SystemId 0 get the hidden feature permissions. Each role is
                // saved right away, and the first failed save aborts the whole migration.
                foreach (var role in roles.Where(x => x.SystemId == 0))
                {
                    BTRole.AddPropertyFeaturePermissionToRole(role, IdFeatures, context);
                    status = role.Save();
                    if (status != Status.Success) return status;
                }
            }

            #region entreprise
            // Load fills this empty object from the definition that matches the criterion. When
            // nothing matches or the load fails, the object is dropped and no CAE rows are
            // imported, while status stays at the Success left by the earlier steps.
            ClassificationDef ClassificationDef11 = new ClassificationDef(context);
            // The criterion compares the definition's SystemId attribute with the Cae system id
            // using equality. The same entity, attribute and operator shape is reused below for
            // the NAICS, colleague role and activity status definitions.
            Criterion Criterion11 = new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.Cae, Criterion.Operators.Equal);
            // The industry code CSV is imported only when the matching classification definition
            // exists. Its import result is not checked.
            if (ClassificationDef11.Load(Criterion11) == Status.Success)
            {
                // The resource string is turned into UTF-16 bytes, and ImportFromCSV is told the
                // same encoding so it reads them back unchanged.
                using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(DataSchemaRes_1_0.req_2_0)))
                {
                    // ImportFromCSV reads from the stream created just above. The using block then
                    // disposes the MemoryStream once the import returns, or if it throws.
                    ClassificationDef11.ImportFromCSV(ms, Encoding.Unicode);
                }
            }

            // Same load-then-import pattern for the NAICS definition and the scian resource text.
            // Like the CAE import, its outcome leaves status untouched, so the colleague role step
            // still runs when either definition is absent.
            ClassificationDef ClassificationDef12 = new ClassificationDef(context);
            Criterion Criterion12 = new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.NAICS, Criterion.Operators.Equal);
            if (ClassificationDef12.Load(Criterion12) == Status.Success)
            {
                // The same UTF-16 round trip as for the CAE import: the bytes are produced with
                // Encoding.Unicode and read back with that encoding, so accented labels in the
                // resource text come through unchanged.
                using (MemoryStream ms = new MemoryStream(Encoding.Unicode.GetBytes(DataSchemaRes_1_0.scian_2_0)))
                {
                    ClassificationDef12.ImportFromCSV(ms, Encoding.Unicode);
                }
            }
            #endregion


            #region Rôles collègues



            // The step runs only if the base migration and role saves left status at Success.
            if (status == Status.Success)
            {
                // CreateColleagueRoles returns the definition load status when the ColleagueRole
                // definition cannot be loaded, or the status of the first failed save. Either one
                // ends the migration here, before the holidays are imported.
                status = CreateColleagueRoles(context);
                if (status != Status.Success) return status;
            }
            #endregion

            #region Jours fériés
            // The holidays are imported once and the same collection feeds both statutory sets
            // below. Both sets therefore reference identical Holiday objects.
            var holidays = CreateHolidays(context);
            // A null here means only that the holiday CSV import failed. CreateHolidays does not
            // pass the import status out, so the general UnknownError is reported instead and
            // neither statutory set is built.
            if (holidays == null)
            {
                return Status.UnknownError;
            }
            // The Quebec set is saved first. If it fails, migration stops before the non-juridical
            // set is attempted.
            status = AddQuebecStatutoryHolidays(context, holidays);
            if (status != Status.Success)
            {
                return status;
            }

            // If the non-juridical set fails to save, migration stops and returns that status.
            status = AddNonJuridicalDays(context, holidays);
            if (status != Status.Success)
            {
                return status;
            }



            #endregion

            #region Types d'activités

            // System activity definitions are keyed by fixed ids. Only 7 and 8 get
            // CanHaveLocation. The others are created with no adjustment (null).
            status = BTActivityDefinition.CreateSystemActivityDefinitions(new List<SystemActivityDef>
            {
                new SystemActivityDef(1,null),
                new SystemActivityDef(2,null),
                new SystemActivityDef(3,null),
                new SystemActivityDef(4,null),
                new SystemActivityDef(5,null),
                new SystemActivityDef(6,null),
                new SystemActivityDef(7, x => x.CanHaveLocation = true),
                new SystemActivityDef(8, x => x.CanHaveLocation = true),
                new SystemActivityDef(9,null),
                new SystemActivityDef(10,null),
                new SystemActivityDef(11,null),
            }, context);

            #endregion

            #region Définitions d'activités

            // From here on, each step runs only if every earlier one succeeded, so one failure
            // skips all the steps after it and its status is returned.
            if (status == Status.Success)
            {
                // The status argument is passed in, but CreateDefaultActivityDefinitions never
                // reads it. Its result comes only from the fixed list it hands to
                // BTActivityDefinition.
                status = CreateDefaultActivityDefinitions(status, context);
            }

            #endregion

            #region Statuts d'activités

            if (status == Status.Success)
            {
                // Runs only after the activity definitions succeeded. Inside the method, the
                // passed status is overwritten at once by the load of the ActivityStatus
                // definition.
                status = CreateDefaultActivityStatuses(status, context);
            }

            #endregion

            #region Intervenant

            if (status == Status.Success)
            {
                // Intervenor roles link to MatterTypes items by SystemId, so they rely on that
                // classification being present. A matter type it lacks simply leaves that link out
                // and does not fail the step.
                status = CreateIntervenor(context);
            }

            #endregion


            #region Folders

            if (status == Status.Success)
            {
                // The folder tree is created only after the activity statuses and intervenor roles
                // succeeded. Its status then gates all three corporate steps that follow.
                status = CreateFolders(context);
            }

            #endregion

            #region Corpo Actor Titles

            // Titles and functions must exist before legal forms, because InitializeLinkedTitles
            // looks them up by TitleAndFunctionSystemID.
            if (status == Status.Success)
            {
                status = CreateCorpoActorTitlesAndFunctions(context);
            }

            #endregion

            #region Corpo Legal Forms

            // Legal forms must be saved before legal systems, because each system finds its form
            // with First on the form's SystemId.
            if (status == Status.Success)
            {
                status = CreateDefaultCorpoLegalForms(context);
            }

            #endregion

            #region Corpo Legal Systems

            if (status == Status.Success)
            {
                // Legal systems load every saved legal form once and pick each one through the
                // SystemId of its name. This is the last step, so its status becomes the
                // migration's final result.
                status = CreateDefaultCorpoLegalSystems(context);
            }

            #endregion


            // Reaching this line means the base migration, the colleague roles and both holiday
            // sets succeeded. status then carries the result of the chain that starts with the
            // activity types, and it is Success only when every step from there on succeeded.
            return status;

        }

        /// <summary>
        /// Adds ten bilingual colleague roles (fr, en) to the ColleagueRole classification. The
        /// tuple is (French, English).
        /// </summary>
        private Status CreateColleagueRoles(Context context)
        {
            // Each tuple feeds one item: Item1 becomes the fr value and Item2 the en value. The
            // ten roles are saved in list order, so on a failure the roles listed before it exist
            // and those after it do not.
            var roles = new List<Tuple<string, string>>();
            roles.Add(new Tuple<string, string>("Avocat conseil", "Legal adviser"));
            roles.Add(new Tuple<string, string>("Avocat sénior", "Senior lawyer"));
            roles.Add(new Tuple<string, string>("Avocat junior", "Junior lawyer"));
            roles.Add(new Tuple<string, string>("Assistant principal", "Senior assistant"));
            roles.Add(new Tuple<string, string>("Assistant", "Assistant"));
            roles.Add(new Tuple<string, string>("Parajuriste principal", "Senior paralegal"));
            roles.Add(new Tuple<string, string>("Parajuriste", "Paralegal"));
            roles.Add(new Tuple<string, string>("Stagiaire", "Trainee"));
            roles.Add(new Tuple<string, string>("Comptable", "Accountant"));
            roles.Add(new Tuple<string, string>("Secrétaire", "Secretary"));

            // One loaded definition object is assigned to every new item, so all ten roles hang
            // off the same ColleagueRole definition.
            ClassificationDef ClassificationDef;
            ClassificationDef = new ClassificationDef(context);
            Criterion Criterion = new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.ColleagueRole, Criterion.Operators.Equal);
            // q starts as the load status and is replaced by each save result. After the loop it
            // holds the load failure, the first failed save, or the Success of the last save.
            var q = ClassificationDef.Load(Criterion);

            foreach (var role in roles)
            {
                // If the ColleagueRole definition fails to load, no role is created and the load
                // status is returned. Otherwise the first failed save stops the loop and its
                // status is returned.
                if (q != Status.Success) break;

                // Only fr and en keys are supplied here. Unlike CreateClassificationItem below, no
                // sys entry is added for these labels.
                Dictionary<string, string> LStr1 = new Dictionary<string, string>();
                LStr1.Add("fr", role.Item1);
                LStr1.Add("en", role.Item2);
                // These strings are created without a system id, and the items get no SystemId.
                // CreateClassificationItem's duplicate check therefore never covers them.
                LocalizableString LStr = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", LStr1, context);
                // The item gets only a value and a definition. No Code, SystemId, parent or
                // dependencies are set, so these roles can be told apart only by their labels.
                var colleage = new ClassificationItem(context)
                {
                    Value = LStr,
                    Definition = ClassificationDef,
                };
                q = colleage.Save();
            }
            return q;

        }

        /// <summary>
        /// Seeds the intervenor (litigation party) role classification with fixed codes, bilingual
        /// labels, system ids and the matter types each role applies to.
        /// </summary>
        private Status CreateIntervenor(Context context)
        {
            // These are SystemIds of items in the MatterTypes classification. Each intervenor role
            // below becomes dependent on the matter types listed with it. The gaps (6, 8 to 12)
            // are ids this list never uses.
            var responsibleLawyer = 1;
            var defender = 2;
            var steno = 3;
            var soutien = 4;
            var regular = 5;
            var conseiller = 7;
            var other = 13;

            // Loaded once and handed to every CreateClassificationItem call, so every role
            // resolves its dependencies against the same snapshot.
            ClassificationItemCollection itemcollection = BTClassification.GetClassificationDef(context, ClassificationSystemIds.MatterTypes).Items;


            // Each helper takes a code, the French label, the English label, the intervenor role
            // SystemId and the MatterTypes SystemIds it depends on. For example, WAU (Accused)
            // depends only on id 3, while WIN (Intervener) and WAL (Appelant) each list seven ids.
            // WDIR gets an empty array, so it is saved with no dependencies. List order is save
            // order.
            var items = new List<ClassificationItemCreatorHelper>
            {
                new ClassificationItemCreatorHelper("WPL", "Demandeur", "Plaintiff", IntervenorRoleSystemIds.Plaintiff, new int[] { responsibleLawyer,defender,soutien,regular,conseiller,other }),
             new ClassificationItemCreatorHelper("WDF", "Défendeur", "Defendant", IntervenorRoleSystemIds.Defendant, new int[] { responsibleLawyer,defender,soutien,regular,conseiller,other }),
             new ClassificationItemCreatorHelper("WAC", "Requérant", "Applicant",  IntervenorRoleSystemIds.Applicant, new int[] { responsibleLawyer,defender,steno,soutien,conseiller,other }),
             new ClassificationItemCreatorHelper("WOP", "Opposant", "Opposing party",  IntervenorRoleSystemIds.OpposingParty, new int[] { responsibleLawyer,defender,steno,conseiller }),
             new ClassificationItemCreatorHelper("WAL", "Appelant", "Appelant",  IntervenorRoleSystemIds.Appelant, new int[] { responsibleLawyer,defender,steno,soutien,regular,conseiller,other }),
             new ClassificationItemCreatorHelper("WRE", "Intimé", "Respondent",  IntervenorRoleSystemIds.Respondent, new int[] { responsibleLawyer,defender,steno,soutien,regular,conseiller,other }),
             new ClassificationItemCreatorHelper("WIP", "Mis en cause", "Impleaded party",  IntervenorRoleSystemIds.ImpleadedParty, new int[] { responsibleLawyer,defender,steno,regular,conseiller }),
             new ClassificationItemCreatorHelper("WGA", "Tiers-saisi", "Garnishee",  IntervenorRoleSystemIds.Garnishee, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WTG", "Tiers en garantie", "Third party",  IntervenorRoleSystemIds.ThirdParty, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WRA", "Majeur intimé", "Respondent of full age",  IntervenorRoleSystemIds.RespondentOfFullAge, new int[] { responsibleLawyer,steno,regular }),
             new ClassificationItemCreatorHelper("WTP", "Tiers mis en cause", "Third party respondent",  IntervenorRoleSystemIds.ThirdPartyRespondent, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WTI", "Tiers intéressé", "Interested third-party",  IntervenorRoleSystemIds.InterestedThirdParty, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WTT", "Tiers intervenant", "Third-party intervener",  IntervenorRoleSystemIds.ThirdPartyIntervenor, new int[] { responsibleLawyer,defender,regular,conseiller,soutien,other }),
             new ClassificationItemCreatorHelper("WBK", "Failli", "Bankrupt",  IntervenorRoleSystemIds.Bankrupt, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WTR", "Syndic", "Trustee",  IntervenorRoleSystemIds.Trustee, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WAU", "Accusé", "Accused",  IntervenorRoleSystemIds.Accused, new int[] { steno }),
             new ClassificationItemCreatorHelper("WCP", "Plaignant", "Complainant",  IntervenorRoleSystemIds.Complainant, new int[] { steno }),
             new ClassificationItemCreatorHelper("WPP", "Poursuivant", "Pursuer",  IntervenorRoleSystemIds.Pursuer, new int[] { steno }),
             new ClassificationItemCreatorHelper("WSC", "Saississant", "Seizing creditor",  IntervenorRoleSystemIds.SeizingCreditor, new int[] { responsibleLawyer }),
             new ClassificationItemCreatorHelper("WSZ", "Saisi", "Under seizure",  IntervenorRoleSystemIds.Debtor, new int[] { responsibleLawyer }),
             new ClassificationItemCreatorHelper("WGU", "Gardien", "Guardian",  IntervenorRoleSystemIds.Guardian, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WPG", "Procureur général", "Public prosecutor",  IntervenorRoleSystemIds.PublicProsecutor, new int[] { steno }),
             new ClassificationItemCreatorHelper("WFG", "Demandeur en garantie", "Plaintiff in warranty",  IntervenorRoleSystemIds.PlaintiffWarranty, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WDG", "Défendeur en garantie", "Defendant in warranty",  IntervenorRoleSystemIds.DefendantWarranty, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WFS", "Demandeur en arrière garantie", "Plaintiff in second warranty",  IntervenorRoleSystemIds.PlaintiffSecondWarranty, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WDS", "Défendeur en arrière garantie", "Defendant in second warranty",  IntervenorRoleSystemIds.DefendantSecondWarranty, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WFC", "Défendeur reconventionnel", "Cross-defendant",  IntervenorRoleSystemIds.CrossDefendant, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WDC", "Demandeur reconventionnel", "Cross-plaintiff",  IntervenorRoleSystemIds.CrossPlaintiff, new int[] { responsibleLawyer,regular }),
             new ClassificationItemCreatorHelper("WFI", "Demandeur en reprise d’instance", "Plaintiff in continuance of an instance",  IntervenorRoleSystemIds.PlaintiffContinuanceInstance, new int[] { responsibleLawyer,defender,steno,regular,conseiller }),
             new ClassificationItemCreatorHelper("WDI", "Defendeur en reprise d’instance", "Defendant in continuance of an instance",  IntervenorRoleSystemIds.DefendantContinuanceInstance, new int[] { responsibleLawyer,defender,steno,regular,conseiller }),
             new ClassificationItemCreatorHelper("PWIT", "Témoin", "Witness",  IntervenorRoleSystemIds.Witness, new int[] { responsibleLawyer,defender,steno,
                soutien,other }),
             new ClassificationItemCreatorHelper("PCON", "Contrevenant", "Offender",  IntervenorRoleSystemIds.Offender, new int[] { soutien,other }),
             new ClassificationItemCreatorHelper("PFAT", "Père", "Father",  IntervenorRoleSystemIds.Father, new int[] { defender }),
             new ClassificationItemCreatorHelper("PMOT", "Mère", "Mother",  IntervenorRoleSystemIds.Mother, new int[] { defender }),
             new ClassificationItemCreatorHelper("PCHL", "Enfant", "Child",  IntervenorRoleSystemIds.Child, new int[] { defender }),
             new ClassificationItemCreatorHelper("WIN", "Intervenant", "Intervener",  IntervenorRoleSystemIds.Intervenor, new int[] { responsibleLawyer,defender,steno,regular,conseiller,soutien,other }),
             new ClassificationItemCreatorHelper("PENQ", "Enquêteur", "Investigator",  IntervenorRoleSystemIds.Investigator, new int[] { steno }),
             new ClassificationItemCreatorHelper("PPOL", "Agent de la paix impliqué", "Police officer",  IntervenorRoleSystemIds.PoliceOfficer, new int[] { steno }),
             new ClassificationItemCreatorHelper("AVP", "Partie adverse", "Adverse party",  IntervenorRoleSystemIds.AdverseParty, new int[] { responsibleLawyer,defender,steno,conseiller }),
             new ClassificationItemCreatorHelper("WQA", "Requérant accusé", "Accused applicant",  IntervenorRoleSystemIds.RequerentAccuse, new int[] { steno }),
             new ClassificationItemCreatorHelper("WQD", "Requérant admissible", "Admissible applicant",  IntervenorRoleSystemIds.RequerentAdmissible, new int[] { responsibleLawyer,steno,soutien,other }),
             new ClassificationItemCreatorHelper("WQP", "Requérant opposant", "Opposing party applicant",  IntervenorRoleSystemIds.RequerantOpposant, new int[] { responsibleLawyer,soutien,other }),
             new ClassificationItemCreatorHelper("WTAC", "Tiers acquéreur", "Buyer third party",  IntervenorRoleSystemIds.TiersAcquereur, new int[] { responsibleLawyer,soutien,other }),
             new ClassificationItemCreatorHelper("WTAU", "Tiers autorisé", "Authorized third party",  IntervenorRoleSystemIds.TiersAutoriser, new int[] { responsibleLawyer,soutien,other }),
             new ClassificationItemCreatorHelper("WTBE", "Tiers bénéficiaire", "Third party beneficiary",  IntervenorRoleSystemIds.TiersBeneficiaire, new int[] { responsibleLawyer }),
             new ClassificationItemCreatorHelper("PMIE", "Mineur émancipé", "Emancipated minor",  IntervenorRoleSystemIds.EmancipatedMinor, new int[] { defender }),
             new ClassificationItemCreatorHelper("PTUT", "Tuteur", "Tutor",  IntervenorRoleSystemIds.Tutor, new int[] { defender }),
             new ClassificationItemCreatorHelper("PCUR", "Curateur", "Curator",  IntervenorRoleSystemIds.Curator, new int[] { responsibleLawyer }),
             new ClassificationItemCreatorHelper("PMJI", "Majeur inapte", "person of full age under protective supervision (unable to)",  IntervenorRoleSystemIds.MajeurInapte, new int[] { defender }),
             new ClassificationItemCreatorHelper("PMJP", "Majeur protégée", "person of full age under protective supervision (protected)",  IntervenorRoleSystemIds.MajeurProtege, new int[] { defender }),
             new ClassificationItemCreatorHelper("PINT", "Intéressé", "Interested",  IntervenorRoleSystemIds.Interested, new int[] { responsibleLawyer,defender,conseiller }),
             new ClassificationItemCreatorHelper("WRV", "Représentant", "Representative",  IntervenorRoleSystemIds.Representative, new int[] { responsibleLawyer,other }),
             new ClassificationItemCreatorHelper("PCOJ", "Conjoint", "Spouse",  IntervenorRoleSystemIds.Conjoint, new int[] { defender }),
             new ClassificationItemCreatorHelper("PEPO", "Époux", "Husband",  IntervenorRoleSystemIds.Epoux, new int[] { defender }),
             new ClassificationItemCreatorHelper("PCOF", "Conjoint de fait", "Common-law partner",  IntervenorRoleSystemIds.LawSpouse, new int[] { defender }),
             new ClassificationItemCreatorHelper("PMAN", "Mandant", "Mandant",  IntervenorRoleSystemIds.Mandant, new int[] { responsibleLawyer }),
             new ClassificationItemCreatorHelper("PMAD", "Mandataire", "Mandatary",  IntervenorRoleSystemIds.Mandataire, new int[] { responsibleLawyer }),
             new ClassificationItemCreatorHelper("PCUP", "Curateur public", "public curator",  IntervenorRoleSystemIds.PublicCurator, new int[] { defender }),
             new ClassificationItemCreatorHelper("WCR", "Créancier", "Creditor",  IntervenorRoleSystemIds.Creditor, new int[] { responsibleLawyer,defender,steno,conseiller,regular }),
             new ClassificationItemCreatorHelper("WDB", "Débiteur", "Debtor",  IntervenorRoleSystemIds.Debiteur, new int[] { responsibleLawyer,defender,steno,conseiller,regular }),
             new ClassificationItemCreatorHelper("WRP", "Personne raisonnable", "Reasonable person", IntervenorRoleSystemIds.ReasonablePerson, new int[] { responsibleLawyer }),
             new ClassificationItemCreatorHelper("SLR","Vendeur","Seller",IntervenorRoleSystemIds.Vendor, new int[] { regular }),
             new ClassificationItemCreatorHelper("BYR", "Acquéreur", "Purchaser", IntervenorRoleSystemIds.Buyer, new int[] { regular }),
             new ClassificationItemCreatorHelper("CTR", "Contractant", "Contracting party", IntervenorRoleSystemIds.Contractor, new int[] { regular }),
             new ClassificationItemCreatorHelper("CSLR","Covendeur","Co-seller",IntervenorRoleSystemIds.CoVendor, new int[] { regular }),
             new ClassificationItemCreatorHelper("CBYR", "Coacquéreur", "Co-purchaser", IntervenorRoleSystemIds.CoBuyer, new int[] { regular }),
             new ClassificationItemCreatorHelper("CCTR", "Cocontractant", "Co-contracting party", IntervenorRoleSystemIds.CoContractor, new int[] { regular }),
              new ClassificationItemCreatorHelper("WDIR", "Autorisé à donner des directives", "Person authorised to give directives",
                                                 IntervenorRoleSystemIds.AuthorisedToGiveDirective, new int[0])

            };
            // The target definition is fetched apart from the MatterTypes one. Since none of these
            // helpers has a ParentId, its Items, when present, are what CreateClassificationItem
            // scans for same-labelled top-level roles.
            ClassificationDef IntervenorRoleClassification = BTClassification.GetClassificationDef(context, ClassificationSystemIds.IntervenorRole);
            // Items are saved one at a time in list order. The first failure is logged with its
            // French label and stops the loop. Roles saved before it stay saved.
            foreach (var item in items)
            {
                // renameExistingOne keeps its default of true, so an existing top-level role with
                // the same localized values is renamed with the user suffix before this system
                // role is built. The MatterTypes snapshot loaded above serves as the dependency
                // source for every role.
                var r = CreateClassificationItem(item, context, itemcollection, IntervenorRoleClassification);
                // Each item is saved on its own right after it is built, so the duplicate scan for
                // the next helper runs while this one is already stored.
                Status st = r.Save();
                if (st != Status.Success)
                {
                    // The French label identifies which role failed to save. It comes from the
                    // managed string that CreateClassificationItem set as the item's value.
                    Log.Error("Unable to create the IntervenorRoleClassification - " + r.Value.Values["fr"]);
                    return st;
                }
            }
            // Reached only when every helper in the list was saved.
            return Status.Success;
        }
        /// <summary>
        /// Builds an unsaved ClassificationItem from a helper: code, fr/en/sys labels, definition,
        /// an optional parent and matter-type dependencies. The caller must Save it. The method
        /// returns null when a same-valued sibling blocks creation (see below).
        /// </summary>
        public static ClassificationItem CreateClassificationItem(ClassificationItemCreatorHelper item, Context context, ClassificationItemCollection Dependancies, ClassificationDef definition, bool renameExistingOne = true)
        {
            // The new item is filled field by field. SystemId and Code are copied straight from
            // the helper, so a null Code, as in the title sub-levels, stays null on the item.
            ClassificationItem r = new ClassificationItem(context);
            r.SystemId = item.SystemId;
            r.Code = item.Code;
            r.Definition = definition;
            // This first string only holds the three values. It is replaced by the managed string
            // created from those values below.
            var l = new LocalizableString(true, false);
            // Example: the WPL helper yields fr Demandeur, en Plaintiff and sys Demandeur.
            l.Values["fr"] = item.FRValue;
            l.Values["en"] = item.ENValue;
            l.Values["sys"] = item.FRValue;
            // The sys value mirrors the French label. Passing true with the SystemId registers the
            // string as a system string under that id.
            l = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", l.Values, context, true, item.SystemId);
            // The managed system string becomes the item's value, and it is also what the
            // duplicate scan below compares against existing siblings.
            r.Value = l;
            // Duplicate checking runs only for items with a non-zero SystemId whose definition has
            // loaded Items. Other items are always built as new rows.
            if (item.SystemId != 0 && definition.Items != null)
            {
                // Stays null when a ParentId is given but no parent object is returned. No
                // duplicate scan then runs and the item is built as a new row.
                IEnumerable<ClassificationItem> parentItemCollection = null;
                // With a ParentId, only that parent's children are compared. Without one, the
                // definition's top-level Items are compared, so the same label may exist under two
                // different parents.
                if (item.ParentId.HasValue)
                {
                    // The parent is built by its id through the ClassificationItemCreator
                    // singleton, using the caller's context.
                    var parentItem = Singleton<ClassificationItemCreator>.Instance.Create(item.ParentId.Value, context);
                    if (parentItem != null)
                    {
                        // Children must be loaded before they are enumerated. If they are not, the
                        // duplicate scan compares against an empty set.
                        parentItem.Children.CastTo<ClassificationItemCollection>().Load();
                        // OfType keeps only the ClassificationItem entries of the loaded children,
                        // so the scan ignores any element of another type.
                        parentItemCollection = parentItem.Children.OfType<ClassificationItem>();
                    }
                }
                else
                {
                    // Top-level case. definition.Items was checked for null above, so
                    // parentItemCollection is not null on this path.
                    parentItemCollection = definition.Items;
                }
                if (parentItemCollection != null)
                {
                    // A rename does not end the scan: every matching sibling is renamed in turn.
                    // Example: if two existing items are both valued Témoin/Witness, each gains
                    // the suffix before the new Witness item is built, because the second one
                    // still holds the original values when compared.
                    foreach (var citem in parentItemCollection)
                    {
                        // An existing sibling with the same localized values counts as a
                        // duplicate. With renaming on, the old item gets " (usager)" in French and
                        // " (user)" in English and sys, then the scan moves on. If that rename
                        // fails to save, or renaming is off, the method returns null and no new
                        // item is built.
                        if (citem.Value.EqualValues(r.Value))
                        {
                            if (renameExistingOne)
                            {
                                // Suffixes are appended to the current values, so renaming the
                                // same item again would stack them. The sys value takes the
                                // English suffix, even though sys mirrors the French label for
                                // items built here.
                                citem.Value.Values["fr"] = citem.Value.Values["fr"] + " (usager)";
                                citem.Value.Values["en"] = citem.Value.Values["en"] + " (user)";
                                citem.Value.Values["sys"] = citem.Value.Values["sys"] + " (user)";
                                // The rename is saved through the string itself, under the same
                                // classification_item_value name used when item strings are
                                // created.
                                if (citem.Value.Save(context, "classification_item_value") == Status.Success)
                                {
                                    continue;
                                }
                                else
                                {
                                    return null;
                                }
                            }
                            return null;

                        }
                    }
                }
            }


            // A dependency is added only when the given collection holds an item with that
            // SystemId. Missing ids are skipped without error, so a matter type absent from the
            // database simply leaves that link out.
            if (Dependancies != null)
            {
                // DependancyTypes is read only when a collection is given. Callers that pass null
                // Dependancies may therefore leave the helper's types null, as the title
                // sub-levels do.
                foreach (var dependancyType in item.DependancyTypes)
                {
                    // Any and then First scan the collection twice for the same id. First cannot
                    // fail for lack of a match here, because Any has just confirmed one.
                    if (Dependancies.Any(x => x.SystemId == dependancyType))
                    {
                        ClassificationItemDependency dependancy = new ClassificationItemDependency(context);
                        // Each dependency points back to the new item and is added to its
                        // Dependencies list, so it is held only by r and nothing in this method
                        // saves it.
                        dependancy.ClassificationItem = r;
                        // If several matter types share a SystemId, only the first one found is
                        // linked.
                        dependancy.DependsOnItem = Dependancies.First(x => x.SystemId == dependancyType);
                        r.Dependencies.Add(dependancy);
                    }
                }
            }

            // ParentId is copied only when set, so top-level items keep the default parent of a
            // new ClassificationItem.
            if (item.ParentId.HasValue)
            {
                // For sub-titles this is the parent's Id, read when the helper was built, which is
                // why each parent title has to be saved before its children are described.
                r.ParentId = item.ParentId;
            }
            // Example: for the WPL helper, when MatterTypes holds ids 1, 2, 4, 5, 7 and 13, this
            // returns an unsaved Plaintiff item with code WPL and six dependency links.
            return r;
        }

        /// <summary>
        /// Returns null when the CSV import fails. Migrate treats that as UnknownError before
        /// either holiday set is built.
        /// </summary>
        private HolidayCollection CreateHolidays(Context context)
        {
            // The resource text is encoded as UTF-16 (Encoding.Unicode), so whatever reads this
            // stream must decode it as UTF-16.
            var holByti = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(Resources.CoreResources.holidays));
            // The collection uses the migration context. The import fills it, and both statutory
            // holiday sets later read from it.
            var holidays = new HolidayCollection(context);
            var statut = holidays.ImportFromCSV(holByti);
            // On failure, any rows already read are dropped along with the collection, and the
            // caller sees only null.
            if (statut != Status.Success)
            {
                return null;
            }
            // Each statutory holiday item finds its holiday in this collection by SystemId.
            return holidays;
        }

        /// <summary>
        /// Quebec non-juridical days: the eight Quebec statutory holidays plus the day after New
        /// Year's Day, Good Friday and Boxing Day. The set is saved as one object under
        /// QuebecNonJuridicalDays.
        /// </summary>
        private Status AddNonJuridicalDays(Context context, HolidayCollection holidays)
        {
            // The set is built fully in memory and stored with one Save at the end, so no part of
            // it is saved when an item is added.
            var nonJuridicalDays = new StatutoryHolidays(context);
            // The name comes from the NonJuridicalDaysName resource entry. It is registered as a
            // system string under the same id the set receives two lines below.
            nonJuridicalDays.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("statutory_holidays_name",
                                                                 CoreStrings.ResourceManager, "NonJuridicalDaysName", context,
                                                                 true, StatutoryHolidaysSystemId.QuebecNonJuridicalDays);
            // Both statutory sets in this class are stamped with Version 1.0.
            nonJuridicalDays.Version = new Version("1.0");
            nonJuridicalDays.SystemId = StatutoryHolidaysSystemId.QuebecNonJuridicalDays;
            // Each item looks its holiday up by HolidaySystemId in the imported collection. A
            // holiday missing from the CSV gives an item whose Holiday is null rather than an
            // error.
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.NewYearsDay, holidays, nonJuridicalDays));
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.DayAfterNewYearsDay, holidays, nonJuridicalDays));
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.GoodFriday, holidays, nonJuridicalDays));
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.EasterMonday, holidays, nonJuridicalDays));
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.PatriotsDay, holidays, nonJuridicalDays));
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.QuebecNationalDay, holidays, nonJuridicalDays));
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.CanadaDay, holidays, nonJuridicalDays));
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.LabourDay, holidays, nonJuridicalDays));
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.Thanksgiving, holidays, nonJuridicalDays));
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.ChristmasDay, holidays, nonJuridicalDays));
            nonJuridicalDays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.BoxingDay, holidays, nonJuridicalDays));
            // The set's Save result is returned unchanged. No separate save of its eleven items is
            // made here.
            return nonJuridicalDays.Save();
        }

        /// <summary>
        /// Quebec statutory holiday set, saved under StatutoryHolidaysSystemId.Quebec. It shares
        /// its holiday rows with the non-juridical set through the same imported collection.
        /// </summary>
        private Status AddQuebecStatutoryHolidays(Context context, HolidayCollection holidays)
        {
            // Built the same way as the non-juridical set, but with eight items and the Quebec
            // system id.
            var quebecHolidays = new StatutoryHolidays(context);
            // The QuebecStatutoryHolidays resource entry supplies the name, registered as a system
            // string under StatutoryHolidaysSystemId.Quebec.
            quebecHolidays.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("statutory_holidays_name",
                                                                 CoreStrings.ResourceManager, "QuebecStatutoryHolidays", context,
                                                                 true, StatutoryHolidaysSystemId.Quebec);
            quebecHolidays.Version = new Version("1.0");
            quebecHolidays.SystemId = StatutoryHolidaysSystemId.Quebec;
            quebecHolidays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.NewYearsDay, holidays, quebecHolidays));
            quebecHolidays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.EasterMonday, holidays, quebecHolidays));
            quebecHolidays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.PatriotsDay, holidays, quebecHolidays));
            quebecHolidays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.QuebecNationalDay, holidays, quebecHolidays));
            quebecHolidays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.CanadaDay, holidays, quebecHolidays));
            quebecHolidays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.LabourDay, holidays, quebecHolidays));
            quebecHolidays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.Thanksgiving, holidays, quebecHolidays));
            quebecHolidays.Items.Add(CreateStatutoryHolidaysItem(HolidaySystemId.ChristmasDay, holidays, quebecHolidays));
            // This status decides whether Migrate goes on to the non-juridical set.
            return quebecHolidays.Save();
        }

        /// <summary>
        /// Builds an unsaved link between one imported holiday and a statutory holiday set, using
        /// the set's context.
        /// </summary>
        private StatutoryHolidaysItem CreateStatutoryHolidaysItem(int holidayId, HolidayCollection holidays, StatutoryHolidays statutoryHolidays)
        {
            // The item takes the context of the set, not one passed in, so it shares the context
            // of the set it is added to. FirstOrDefault turns a missing holiday id into a null
            // Holiday instead of throwing.
            return new StatutoryHolidaysItem(statutoryHolidays.Context)
            {
                Holiday = holidays.Where(x => x.SystemId == holidayId).FirstOrDefault(),
                StatutoryHolidays = statutoryHolidays
            };
        }

        /// <summary>
        /// Creates the five default activity statuses, each tied to its ActivityStatusIds value so
        /// code can find them by SystemId. The incoming status parameter is overwritten before use.
        /// </summary>
        private Status CreateDefaultActivityStatuses(Status status, Context context)
        {
            // Each entry gives the French label, the English label and the ActivityStatusIds
            // value. Example: En Cours is paired with Scheduled, not with a literal translation.
            var activityStatus = new List<DefaultActivityStatus>
            {
                new DefaultActivityStatus("En attente", "Pending", ActivityStatusIds.Pending),
                new DefaultActivityStatus("En Cours", "Scheduled", ActivityStatusIds.Scheduled),
                new DefaultActivityStatus("Annulé", "Canceled", ActivityStatusIds.Canceled),
                new DefaultActivityStatus("Terminé", "Done", ActivityStatusIds.Done),
                new DefaultActivityStatus("Nouveau", "New", ActivityStatusIds.New)
            };
            ClassificationDef ClassificationDef;
            ClassificationDef = new ClassificationDef(context);
            Criterion Criterion = new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId, ClassificationSystemIds.ActivityStatus, Criterion.Operators.Equal);
            status = ClassificationDef.Load(Criterion);

            foreach (var item in activityStatus)
            {
                // Same pattern as the colleague roles. A failed definition load or the first
                // failed save ends the loop, and that status is returned.
                if (status != Status.Success) break;

                Dictionary<string, string> LStr1 = new Dictionary<string, string>();
                LStr1.Add("fr", item.DescFR);
                LStr1.Add("en", item.DescEN);
                // Unlike CreateClassificationItem, these strings are created without the system
                // flag. Only the items themselves carry the SystemId.
                LocalizableString LStr = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("classification_item_value", LStr1, context);
                // Each item gets a value, its SystemId and the shared definition, but no Code or
                // parent.
                var address = new ClassificationItem(context)
                {
                    Value = LStr,
                    SystemId = item.SystemId,
                    Definition = ClassificationDef,
                };
                status = address.Save();
            }
            return status;
        }

        /// <summary>
        /// Hands nine default activity definitions to BTActivityDefinition and returns its status.
        /// The status parameter is never read.
        /// </summary>
        private Status CreateDefaultActivityDefinitions(Status status, Context context)
        {
            // Each entry gives a code, French and English labels and an optional setup action.
            // Only REN and ENT set CanHaveLocation, in the same way as system types 7 and 8 in
            // Migrate.
            return BTActivityDefinition.CreateDefaultActivityDefinitions(new List<DefaultActivityDef>
                {
                    new DefaultActivityDef("CT", "Conversation téléphonique", "Phone conversation"),
                    new DefaultActivityDef("REN", "Rencontre", "Meeting", x => x.CanHaveLocation = true),
                    new DefaultActivityDef("ENT", "Entrevue", "Meeting / interview", x => x.CanHaveLocation = true),
                    new DefaultActivityDef("MEMO", "Mémo interne au dossier", "Memo to matter"),
                    new DefaultActivityDef("EAD", "Étude et analyse du dossier", "Study and analysis of the matter"),
                    new DefaultActivityDef("RED", "Travail de rédaction", "Proofreading"),
                    new DefaultActivityDef("CORR", "Correspondance", "Correspondence"),
                    new DefaultActivityDef("TRANS", "Temps lié à la transmission de documents", "Document Transmission Time"),
                    new DefaultActivityDef("TRECHE", "Temps de recherche", "Search time"),
            }, context);

        }

        /// <summary>
        /// Builds a fixed tree of seven folder entries and lets BTJaltetroFolder create it. Its
        /// status is returned unchanged.
        /// </summary>
        private Status CreateFolders(Context context)
        {
            // Each tuple is (folder name, parent path using backslashes, int array or null).
            // Parents appear before their children so the path can be resolved when the child is
            // created.
            var items = new List<Tuple<string, string, int[]>>
            {
                new Tuple<string, string, int[]>("Correspondances", null, null),
                new Tuple<string, string, int[]>("Courriels", "Correspondances", null),
                new Tuple<string, string, int[]>("Reçus", @"Correspondances\Courriels", null),
                new Tuple<string, string, int[]>("Envoyés", @"Correspondances\Courriels", null),
                new Tuple<string, string, int[]>("Procédures", null, new int[]{3,1,2,13}),
                new Tuple<string, string, int[]>("Pièces", null,  new int[]{3,1,13}),
                new Tuple<string, string, int[]>("Livre de minutes", null, new int[]{10}),
            };

            // Example: Reçus gives its parent as Correspondances\Courriels, so both
            // Correspondances and Courriels appear earlier in the list.
            return BTJaltetroFolder.CreateFolders(items, context);

        }


        /// <summary>
        /// Creates the seven default legal forms, each named by a system string tied to its
        /// LegalFormIds value. A form's first failed save ends the method and its status is
        /// returned.
        /// </summary>
        public static Status CreateDefaultCorpoLegalForms(Context context)
        {

            // Starts at Success, so the return after the loop reports Success when every form was
            // saved.
            Status status = Status.Success;

            //Inc
            foreach (var item in new List<LocalizableString>()  {
            Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form",
                                                new Dictionary<string, string> { { "fr", "Société par actions" }, { "en", "Business corporation" }, { "sys", "CORPORATION" } }, context, true, CorporateLegalFormSystemIds.BusinessCorporation),
            Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form",
                                                new Dictionary<string, string> { { "fr", "Organisme à but non lucratif (OBNL) / Organisme sans but lucratif (OSBL)" }, { "en", "Non-Profit legal person (NPO)" }, { "sys", "OSBL" } }, context, true, CorporateLegalFormSystemIds.NonProfit),
             Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form",
                                                new Dictionary<string, string> { { "fr", "Coopérative" }, { "en", "Cooperative" },{ "sys", "COOP" } }, context, true, CorporateLegalFormSystemIds.Coop),
                Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form",
                                                new Dictionary<string, string> { { "fr", "Fiducie" }, { "en", "Trust" },{ "sys", "TRUST" } }, context, true, CorporateLegalFormSystemIds.Trust),
                Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form",
                                                new Dictionary<string, string> { { "fr", "Société en nom collectif (SENC)" }, { "en", "General Partnership" }, { "sys", "SENC" } }, context, true, CorporateLegalFormSystemIds.SENC),
                Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form",
                                                new Dictionary<string, string> { { "fr", "Société en commandite (SEC)" }, { "en", "Limited Partnership" }, { "sys", "SEC" } }, context, true, CorporateLegalFormSystemIds.SEC),
                Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_form",
                                                new Dictionary<string, string> { { "fr", "Association" }, { "en", "Association" }, { "sys", "ASSOCIATION" } }, context, true, CorporateLegalFormSystemIds.Association),
            })
            {
                //company
                var l = new LegalForm(context);
                
                // The form's name is the system string itself. Its SystemId later selects the
                // branch in InitializeLinkedTitles and is what the First lookups in
                // CreateDefaultCorpoLegalSystems compare.
                l.Name = item;

                // Every name here is created with the system flag, so each form gets linked titles
                // and share operations.
                if (item.IsSystem)
                {
                    // The titles depend on the TitlesAndFunctions items already existing.
                    // GetClassification resolves each one by system id.
                    l.LinkedTitles = InitializeLinkedTitles(item, context);
                    // Share operations do not depend on the form, so every form gets the same ten.
                    l.LinkedShareOperations = InitializeLinkedShareOperations(item);
                }


                status = l.Save();
                if (status != Status.Success) return status;
            }

            return status;
        }

        /// <summary>
        /// Maps a legal form's SystemId to the titles its actors may hold. Each title has flags:
        /// CanHaveFunction (can take a sub-function), CanHaveShareTransaction, and CanBeAMoralActor
        /// (can be held by a legal person). Ids that match no case get the Director, Officer and
        /// Shareholder defaults in the final else.
        /// </summary>
        public static LegalFormTitles InitializeLinkedTitles(LocalizableString item, Context context)
        {
            // Each branch adds titles by resolving their TitlesAndFunctions item through
            // GetClassification and storing its Id. Flags left out of an initializer keep the
            // LegalFormTitle defaults.
            var linkedTitles = new LegalFormTitles();
            if (item.SystemId == CorporateLegalFormSystemIds.BusinessCorporation)
            {
                // For a business corporation, directors and officers must be natural persons,
                // while a shareholder may be a legal person.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Director).Id, CanHaveFunction = true, CanBeAMoralActor = false });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Officer).Id, CanHaveFunction = true, CanBeAMoralActor = false });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Shareholder).Id, CanHaveShareTransaction = true, CanBeAMoralActor = true });
            }
            else if (item.SystemId == CorporateLegalFormSystemIds.NonProfit)
            {
                // Non-profit: Director, Officer and Member, all of which may be held by a legal
                // person. Only Member also takes share transactions.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Director).Id, CanHaveFunction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Officer).Id, CanHaveFunction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Member).Id, CanHaveFunction = true, CanHaveShareTransaction = true, CanBeAMoralActor = true });

            }
            else if (item.SystemId == CorporateLegalFormSystemIds.Coop)
            {
                // Cooperative: Director, Member and NotPartner. NotPartner takes share
                // transactions but no sub-function.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Director).Id, CanHaveFunction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Member).Id, CanHaveFunction = true, CanHaveShareTransaction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.NotPartner).Id, CanHaveShareTransaction = true, CanBeAMoralActor = true });
            }
            else if (item.SystemId == CorporateLegalFormSystemIds.Association)
            {
                // Association: Director, Member and Partner. Each may take a sub-function and be
                // held by a legal person, and Member and Partner also take share transactions.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Director).Id, CanHaveFunction = true, CanBeAMoralActor = true, });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Member).Id, CanHaveFunction = true, CanHaveShareTransaction = true, CanBeAMoralActor = true, });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Partner).Id, CanHaveFunction = true, CanHaveShareTransaction = true, CanBeAMoralActor = true });
            }
            else if (item.SystemId == CorporateLegalFormSystemIds.Trust)
            {
                // The trustee title gets no sub-function, while the beneficiary title does.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Trustee).Id, CanBeAMoralActor = true });
                // Beneficiary may take a sub-function, which lets it use the 6000 block of
                // sub-titles created under it.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Beneficiary).Id, CanHaveFunction = true, CanBeAMoralActor = true });
            }
            else if (item.SystemId == CorporateLegalFormSystemIds.SENC)
            {
                // SENC: Director and Partner. Only Partner takes share transactions.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Director).Id, CanHaveFunction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Partner).Id, CanHaveFunction = true, CanHaveShareTransaction = true, CanBeAMoralActor = true });
            }
            else if (item.SystemId == CorporateLegalFormSystemIds.SEC)
            {
                // SEC: SpecialPartner and GeneralPartner, both with share transactions and neither
                // with sub-functions.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.SpecialPartner).Id, CanHaveShareTransaction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.GeneralPartner).Id, CanHaveShareTransaction = true, CanBeAMoralActor = true });
            }
            else if (item.SystemId == 7)
            {
                // A string whose SystemId is the literal 7 gets Director and Member. Here Member
                // takes neither a sub-function nor share transactions.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Director).Id, CanHaveFunction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Member).Id, CanBeAMoralActor = true });
            }
            else if (item.SystemId == 8)
            {
                // The branch for the literal 8 is the widest, with ten titles: Director, Officer,
                // Shareholder, Beneficiary, Member, GeneralPartner, SpecialPartner, NotPartner,
                // Partner and Trustee.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Director).Id, CanHaveFunction = true, CanBeAMoralActor = false });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Officer).Id, CanHaveFunction = true, CanBeAMoralActor = false });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Shareholder).Id, CanHaveShareTransaction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Beneficiary).Id, CanHaveFunction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Member).Id, CanHaveFunction = true, CanHaveShareTransaction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.GeneralPartner).Id, CanHaveShareTransaction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.SpecialPartner).Id, CanHaveShareTransaction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.NotPartner).Id, CanHaveShareTransaction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Partner).Id, CanHaveFunction = true, CanHaveShareTransaction = true, CanBeAMoralActor = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Trustee).Id, CanBeAMoralActor = true });
            }
            else
            {
                // Fallback: Director and Officer set only CanHaveFunction, so CanBeAMoralActor
                // keeps its default. Shareholder is set up as in the corporation case.
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Director).Id, CanHaveFunction = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Officer).Id, CanHaveFunction = true });
                linkedTitles.Titles.Add(new LegalFormTitle { TitleId = BTClassification.GetClassification(context, ClassificationSystemIds.TitlesAndFunctions, TitleAndFunctionSystemID.Shareholder).Id, CanHaveShareTransaction = true, CanBeAMoralActor = true });
            }

            // The titles come back in the order added. Nothing is saved here, so they are stored
            // only with the legal form that receives them.
            return linkedTitles;
        }

        /// <summary>
        /// Every legal form gets the same ten share operations. The item argument does not change
        /// the result.
        /// </summary>
        public static LegalFormShareOperations InitializeLinkedShareOperations(LocalizableString item)
        {
           // ShareOperations = { ... } is a nested collection initializer. It calls Add on the
           // list the new object already exposes instead of assigning a new list, so
           // LegalFormShareOperations must create that list itself.
           return new LegalFormShareOperations
            {
                ShareOperations =
                {
                    ShareOperations.Emission,
                    ShareOperations.Transfert,
                    ShareOperations.Conversion,
                    ShareOperations.Split,
                    ShareOperations.Purchase,
                    ShareOperations.Consolidation,
                    ShareOperations.CertificateReplacement,
                    ShareOperations.CertificateReplacementFromLoss,
                    ShareOperations.CapitalActionIncrease,
                    ShareOperations.Note
                }
            };
        }

        /// <summary>
        /// Creates the TitlesAndFunctions definition, attached to the CorpoActor class, and then
        /// its top-level titles. A null definition gives UnknownError. Each parent title is saved
        /// before its sub-titles are added, because those take the parent's Id as their ParentId.
        /// </summary>
        public static Status CreateCorpoActorTitlesAndFunctions(Context context)
        {
            // The definition gets fr, en and sys labels, the TitlesAndFunctions system id and a
            // one-element array holding the class id of CorpoActor.
            var tf = BTClassification.CreateClassificationDef(new Dictionary<string, string> { { "fr", "Titre et fonction pour forme juridique" }, { "en", "Title and function for legal form" }, { "sys", "Titre et fonction pour forme juridique" } }, ClassificationSystemIds.TitlesAndFunctions, new int[] { ClassIds.Get(typeof(CorpoActor)) }, context);
            if (tf == null)
            {
                return Status.UnknownError;
            }

            // This is BTClassification's own item factory, not the static helper in this class. It
            // takes the definition, the labels, the context, a null parent and the title's system
            // id.
            ClassificationItem titleAndFunctionAdr = BTClassification.CreateClassificationItem(tf, new Dictionary<string, string> { { "fr", "Administrateur" }, { "en", "Director" }, { "sys", "Administrateur" } }, context,
                                                                             null, TitleAndFunctionSystemID.Director);
            // Saving is required before AddDirectorTitles, because its sub-titles read this item's
            // Id.
            Status saveRes = titleAndFunctionAdr.Save();
            if (saveRes != Status.Success)
            {
                return saveRes;
            }

            // AddDirectorTitles reads titleAndFunctionAdr.Id, which is only set once the Save
            // above has succeeded.
            saveRes = AddDirectorTitles(titleAndFunctionAdr);
            if (saveRes != Status.Success)
            {
                return saveRes;
            }



            // Officer follows the Director pattern: save it, then add its four sub-titles.
            ClassificationItem titleAndFunctionDir = BTClassification.CreateClassificationItem(tf, new Dictionary<string, string> { { "fr", "Dirigeant" }, { "en", "Officer" }, { "sys", "Dirigeant" } }, context,
                                                                            null, TitleAndFunctionSystemID.Officer);
            saveRes = titleAndFunctionDir.Save();
            if (saveRes != Status.Success)
            {
                return saveRes;
            }

            saveRes = AddOfficerTitles(titleAndFunctionDir);
            if (saveRes != Status.Success)
            {
                return saveRes;
            }
            // Shareholder, General Partner, Non member, Special Partner and Trustee have no
            // sub-titles, so they are saved inline.
            saveRes = BTClassification.CreateClassificationItem(tf, new Dictionary<string, string> { { "fr", "Actionnaire" }, { "en", "Shareholder" }, { "sys", "Actionnaire" } }, context,
                                                                null, TitleAndFunctionSystemID.Shareholder).Save();
            if (saveRes != Status.Success)
            {
                return saveRes;
            }

            // Member, Partner and Beneficiary each repeat the same save-then-children sequence,
            // returning as soon as either part fails.
            ClassificationItem titleAndFunctionMember = BTClassification.CreateClassificationItem(tf, new Dictionary<string, string> { { "fr", "Membre" }, { "en", "Member" }, { "sys", "Membre" } }, context,
                                                                              null, TitleAndFunctionSystemID.Member);
            saveRes = titleAndFunctionMember.Save();
            if (saveRes != Status.Success)
            {
                return saveRes;
            }
            saveRes = AddMemberTitles(titleAndFunctionMember);
            if (saveRes != Status.Success)
            {
                return saveRes;
            }
            ClassificationItem titleAndFunctionPartner = BTClassification.CreateClassificationItem(tf, new Dictionary<string, string> { { "fr", "Associé" }, { "en", "Partner" }, { "sys", "Associé" } }, context,
                                                                                    null, TitleAndFunctionSystemID.Partner);
            saveRes = titleAndFunctionPartner.Save();
            if (saveRes != Status.Success)
            {
                return saveRes;
            }
            saveRes = AddPartnerTitles(titleAndFunctionPartner);
            if (saveRes != Status.Success)
            {
                return saveRes;
            }

            // Beneficiary's sub-titles use the 6000 block.
            ClassificationItem titleAndFunctionBeneficiary = BTClassification.CreateClassificationItem(tf, new Dictionary<string, string> { { "fr", "Bénéficiaire" }, { "en", "Beneficiary" }, { "sys", "Bénéficiaire" } }, context,
                                                                                    null, TitleAndFunctionSystemID.Beneficiary);

            saveRes = titleAndFunctionBeneficiary.Save();
            if (saveRes != Status.Success)
            {
                return saveRes;
            }

            saveRes = AddBeneficiaryTitles(titleAndFunctionBeneficiary);
            if (saveRes != Status.Success)
            {
                return saveRes;
            }

            // From here on, the sys value is the English label, while the earlier titles carry the
            // French one.
            saveRes = BTClassification.CreateClassificationItem(tf, new Dictionary<string, string> { { "fr", "Commandité" }, { "en", "General Partner" }, { "sys", "General Partner" } }, context,
                                                                null, TitleAndFunctionSystemID.GeneralPartner).Save();
            if (saveRes != Status.Success)
            {
                return saveRes;
            }

            saveRes = BTClassification.CreateClassificationItem(tf, new Dictionary<string, string> { { "fr", "Non-membre" }, { "en", "Non member" }, { "sys", "Non member" } }, context,
                                                                null, TitleAndFunctionSystemID.NotPartner).Save();
            if (saveRes != Status.Success)
            {
                return saveRes;
            }

            saveRes = BTClassification.CreateClassificationItem(tf, new Dictionary<string, string> { { "fr", "Commanditaire" }, { "en", "Special Partner" }, { "sys", "Special Partner" } }, context,
                                                                null, TitleAndFunctionSystemID.SpecialPartner).Save();
            if (saveRes != Status.Success)
            {
                return saveRes;
            }

            // Trustee is the last of the ten top-level titles. All ten must exist before the legal
            // forms resolve them in InitializeLinkedTitles.
            saveRes = BTClassification.CreateClassificationItem(tf, new Dictionary<string, string> { { "fr", "Fiduciaire" }, { "en", "Trustee" }, { "sys", "Trustee" } }, context,
                                                                null, TitleAndFunctionSystemID.Trustee).Save();


            if (saveRes != Status.Success)
            {
                return saveRes;
            }

            return Status.Success;
        }

        /// <summary>
        /// Director sub-titles use system ids 1000 to 1006. Each family uses its own thousand block
        /// (officer 2000, member 4000, beneficiary 6000, partner 7000) so ids never collide across
        /// parents.
        /// </summary>
        private static Status AddDirectorTitles(ClassificationItem director)
        {
            // Helper arguments: a null code, French and English labels, a system id, null
            // dependency types and the director's Id as ParentId.
            var items = new List<ClassificationItemCreatorHelper>
            {
                new ClassificationItemCreatorHelper(null, "Président", "Chairman",1000,null,director.Id),
                new ClassificationItemCreatorHelper(null, "Vice-président", "Vice chairman",1001,null,director.Id),
                new ClassificationItemCreatorHelper(null, "Secrétaire", "Secretary",1002,null,director.Id),
                new ClassificationItemCreatorHelper(null, "Trésorier", "Treasurer",1003,null,director.Id),
                new ClassificationItemCreatorHelper(null, "Secrétaire-trésorier", "Secretary-treasurer",1004,null,director.Id),
                new ClassificationItemCreatorHelper(null, "Administrateur", "Director",1005,null,director.Id),
                new ClassificationItemCreatorHelper(null, "Autre", "Other",1006,null,director.Id)

            };
            foreach (var item in items)
            {
                // No dependency collection is passed, so sub-titles get no matter-type links.
                // Their duplicate check looks only at the parent's own children.
                Status status = CreateClassificationItem(item, director.Context, null, director.Definition).Save();
                if (status != Status.Success)
                {
                    return status;
                }
            }
            return Status.Success;
        }

        /// <summary>
        /// Officer sub-titles use ids 2000 to 2003. Labels may repeat under a different parent,
        /// because duplicates are checked per parent.
        /// </summary>
        private static Status AddOfficerTitles(ClassificationItem officer)
        {
            // Président, Vice-président and Secrétaire also exist under Director. Here they are
            // compared only with Officer's children, so the Director copies stay as they are.
            var items = new List<ClassificationItemCreatorHelper>
            {
                new ClassificationItemCreatorHelper(null, "Président", "Chairman",2000,null,officer.Id),
                new ClassificationItemCreatorHelper(null, "Vice-président", "Vice chairman",2001,null,officer.Id),
                new ClassificationItemCreatorHelper(null, "Secrétaire", "Secretary",2002,null,officer.Id),
                new ClassificationItemCreatorHelper(null, "Principal dirigeant", "Principal officer",2003,null,officer.Id)
            };
            foreach (var item in items)
            {
                Status status = CreateClassificationItem(item, officer.Context, null, officer.Definition).Save();
                if (status != Status.Success)
                {
                    return status;
                }
            }
            return Status.Success;
        }

        /// <summary>
        /// The single Member sub-title uses id 4000.
        /// </summary>
        public static Status AddMemberTitles(ClassificationItem member)
        {
            // Example: Membre (4000) repeats its parent's label, but it sits under that parent, so
            // the top-level Member item is not renamed.
            var items = new List<ClassificationItemCreatorHelper>
            {
                new ClassificationItemCreatorHelper(null, "Membre", "Member",4000,null,member.Id),
            };
            foreach (var item in items)
            {
                Status status = CreateClassificationItem(item, member.Context, null, member.Definition).Save();
                if (status != Status.Success)
                {
                    return status;
                }
            }
            return Status.Success;
        }

        /// <summary>
        /// Partner sub-titles use ids 7000 to 7002.
        /// </summary>
        public static Status AddPartnerTitles(ClassificationItem partner)
        {
            // Associé (7002) repeats its parent's label and is handled like Membre under Member.
            var items = new List<ClassificationItemCreatorHelper>
            {
                new ClassificationItemCreatorHelper(null, "Sénior", "Senior",7000,null,partner.Id),
                new ClassificationItemCreatorHelper(null, "Junior", "Junior",7001,null,partner.Id),
                new ClassificationItemCreatorHelper(null, "Associé", "Partner",7002,null,partner.Id)
            };
            foreach (var item in items)
            {
                Status status = CreateClassificationItem(item, partner.Context, null, partner.Definition).Save();
                if (status != Status.Success)
                {
                    return status;
                }
            }
            return Status.Success;
        }

        /// <summary>
        /// Beneficiary sub-titles use ids 6000 to 6003.
        /// </summary>
        public static Status AddBeneficiaryTitles(ClassificationItem beneficiary)
        {
            // Four beneficiary orders and kinds, saved in list order. The first failed save stops
            // the rest.
            var items = new List<ClassificationItemCreatorHelper>
            {
                new ClassificationItemCreatorHelper(null, "Premier ordre", "First order",6000,null,beneficiary.Id),
                new ClassificationItemCreatorHelper(null, "Second ordre", "Second order",6001,null,beneficiary.Id),
                new ClassificationItemCreatorHelper(null, "Bénéficiaire de capital", "Capital beneficiary",6002,null,beneficiary.Id),
                new ClassificationItemCreatorHelper(null, "Bénéficiaire de revenus", "Income beneficiary",6003,null,beneficiary.Id)
            };
            foreach (var item in items)
            {
                Status status = CreateClassificationItem(item, beneficiary.Context, null, beneficiary.Definition).Save();
                if (status != Status.Success)
                {
                    return status;
                }
            }
            return Status.Success;
        }

        /// <summary>
        /// Creates the governing statutes and links each one to its legal form. The system ids 0 to
        /// 14 passed to each name also drive CreateDefaultLegalSystemMetadata, so each statute must
        /// keep its own id. The first failed save ends the method.
        /// </summary>
        private Status CreateDefaultCorpoLegalSystems(Context context)
        {
            // Uses the migration context, like the forms saved in the previous step.
            LegalFormCollection legalFormCollection = new LegalFormCollection(context);

            Status status;
            // The forms are loaded once. Each later lookup reads this in-memory collection.
            status = legalFormCollection.Load();
            if (status != Status.Success)
            {
                return status;
            }

            // IsCurrent marks the statute in force for its form. The repealed Quebec Companies Act
            // and Canada Corporations Act entries are kept with IsCurrent false.
            CorpoLegalSystem corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "QUÉBEC : Loi sur les sociétés par actions, R.L.R.Q. c. S-31.1" },
                                                                                               {"sys", "QUÉBEC : Loi sur les sociétés par actions, R.L.R.Q. c. S-31.1" },
                                                                                               { "en", "QUEBEC : Business Corporations Act, C.Q.L.R. c. S-31.1" }
                                                                                           }, context,
                                                                                       true, 0),
                ReportPrefix = "",
                IsCurrent = true
            };
            // First throws if no loaded form has the CORPORATION system id, so the legal forms
            // must already be saved.
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.BusinessCorporation).Id;
            // The metadata comes from the string's SystemId (0 here), so it must be set after Name
            // is created.
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            // Each statute is saved before the variable is reused for the next one. A failure
            // returns at once and leaves the earlier statutes saved.
            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }

            // Id 1 goes to the same corporation form as id 0 and is marked as not current.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "QUÉBEC : Loi sur les compagnies, R.L.R.Q. c. C-38" },
                                                                                               {"sys", "QUÉBEC : Loi sur les compagnies, R.L.R.Q. c. C-38" },
                                                                                               { "en", "QUEBEC : Companies Act, C.Q.L.R. c. C-38" }
                                                                                           }, context,
                                                                                       true, 1),
                ReportPrefix = "",
                IsCurrent = false
            };
            // The First lookup is repeated for every statute, each time against the same in-memory
            // collection.
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.BusinessCorporation).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }

            // Id 2, the federal business corporations statute, is also tied to the corporation
            // form and is current.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "CANADA : Loi canadienne sur les sociétés par actions, L.R.C. (1985) c. C-44" },
                                                                                               {"sys", "CANADA : Loi canadienne sur les sociétés par actions, L.R.C. (1985) c. C-44" },
                                                                                               { "en", "CANADA : R.S.C., 1985, c. C-44" }
                                                                                           }, context,
                                                                                       true, 2),
                ReportPrefix = "",
                IsCurrent = true
            };
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.BusinessCorporation).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }
            // Id 3 is the second repealed entry on the corporation form.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "CANADA : Loi sur les Corporations canadiennes, Partie 1, S.R.C. 1970, c. C-32" },
                                                                                               {"sys", "CANADA : Loi sur les Corporations canadiennes, Partie 1, S.R.C. 1970, c. C-32" },
                                                                                               { "en", "CANADA : Canada Corporations Act, R.S.C. 1970, c. C-32" }
                                                                                           }, context,
                                                                                       true, 3),
                ReportPrefix = "",
                IsCurrent = false
            };
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.BusinessCorporation).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }
            // Id 4, Part IA of the Quebec Companies Act, is tied to the corporation form and
            // marked as not current.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "QUÉBEC : Loi sur les compagnies, Partie IA" },
                                                                                               {"sys", "QUÉBEC : Loi sur les compagnies, Partie IA" },
                                                                                               { "en", "QUEBEC : Business Corporations Act, Part IA" }
                                                                                           }, context,
                                                                                       true, 4),
                ReportPrefix = "",
                IsCurrent = false
            };
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.BusinessCorporation).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }


            // Id 5 is flagged current and is the first statute not attached to the corporation
            // form.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "QUÉBEC : Loi sur les compagnies, Partie III" },
                                                                                               {"sys", "QUÉBEC : Loi sur les compagnies, Partie III" },
                                                                                               { "en", "QUEBEC : Business Corporations Act, Part III" }
                                                                                           }, context,
                                                                                       true, 5),
                ReportPrefix = "",
                IsCurrent = true
            };
            // Part III of the Companies Act is linked to the non-profit form, not to the
            // corporation form.
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.NonProfit).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }

            // Ids 6, 8, 9 and 10 are the Civil Code entries, one for each of the SENC, SEC,
            // Association and Trust forms. Id 6 is the only statute on the SENC form.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (SENC)" },
                                                                                               {"sys", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (SENC)" },
                                                                                               { "en", "QUEBEC : Civil Code of Québec, CQLR c C-1991 (General Partnership)" }
                                                                                           }, context,
                                                                                       true, 6),
                ReportPrefix = "",
                IsCurrent = true
            };
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.SENC).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }

            // Id 8 is the only statute attached to the SEC form.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (SEC)" },
                                                                                               {"sys", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (SEC)" },
                                                                                               { "en", "QUEBEC : Civil Code of Québec, CQLR c C-1991 (Limited Partnership)" }
                                                                                           }, context,
                                                                                       true, 8),
                ReportPrefix = "",
                IsCurrent = true
            };
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.SEC).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }

            // Id 9 is the only statute attached to the association form.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (Association)" },
                                                                                               {"sys", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (Association)" },
                                                                                               { "en", "QUEBEC : Civil Code of Québec, CQLR c C-1991 (Association)" }
                                                                                           }, context,
                                                                                       true, 9),
                ReportPrefix = "",
                IsCurrent = true
            };
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.Association).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }

            // Id 10 attaches to the trust form, which later also receives ids 11 and 12.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (Fiducie)" },
                                                                                               {"sys", "QUÉBEC : Code civil du Québec, RLRQ c. C-1991 (Fiducie)" },
                                                                                               { "en", "QUEBEC : Civil Code of Québec, CQLR c C-1991 (Trust)" }
                                                                                           }, context,
                                                                                       true, 10),
                ReportPrefix = "",
                IsCurrent = true
            };
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.Trust).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }

            // The Ontario statute takes system id 7 even though it is created after ids 8 to 10.
            // The order of creation does not affect the ids.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "ONTARIO - Loi sur les sociétés par actions (L.R.O. 1990, chapitre B.16)" },
                                                                                               {"sys", "ONTARIO - Loi sur les sociétés par actions (L.R.O. 1990, chapitre B.16)" },
                                                                                               { "en", "ONTARIO - Business Corporations Act (RSO 1990, c. B.16)" }
                                                                                           }, context,
                                                                                       true, 7),
                ReportPrefix = "",
                IsCurrent = true
            };
            // With id 7, the corporation form holds the most statutes: ids 0 to 4 and 7.
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.BusinessCorporation).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }


            // Both trust-company statutes (ids 11 and 12) hang off the TRUST form, alongside the
            // Civil Code trust entry (id 10).
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "CANADA : Loi sur les sociétés de fiducie et de prêt" },
                                                                                               {"sys", "CANADA : Loi sur les sociétés de fiducie et de prêt" },
                                                                                               { "en", "CANADA : Trust and Loan Companies Act" }
                                                                                           }, context,
                                                                                       true, 11),
                ReportPrefix = "",
                IsCurrent = true
            };
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.Trust).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }


            // Id 12, the Quebec statute on trust and savings companies, also attaches to the trust
            // form.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "QUÉBEC : Loi sur les sociétés de fiducie et les sociétés d'épargne, RLRQ c S-29.02" },
                                                                                               {"sys", "QUÉBEC : Loi sur les sociétés de fiducie et les sociétés d'épargne, RLRQ c S-29.02" },
                                                                                               { "en", "QUEBEC : Act respecting trust companies and savings companies CQLR c S-29.02" }
                                                                                           }, context,
                                                                                       true, 12),
                ReportPrefix = "",
                IsCurrent = true
            };
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.Trust).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }


            // Id 13 joins the non-profit form, which thus holds Part III (id 5) and this federal
            // statute.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "CANADA : Loi canadienne sur les organisations à but non lucratif" },
                                                                                               {"sys", "CANADA : Loi canadienne sur les organisations à but non lucratif" },
                                                                                               { "en", "CANADA : Canada Not-for-profit Corporations Act" }
                                                                                           }, context,
                                                                                       true, 13),
                ReportPrefix = "",
                IsCurrent = true
            };
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.NonProfit).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            if (status != Status.Success)
            {
                return status;
            }

            // Id 14 is the only statute attached to the cooperative form.
            corpoLegalSystem = new CorpoLegalSystem(context)
            {
                Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("corpo_legal_system",
                                                                                       new Dictionary<string, string>
                                                                                           {
                                                                                               { "fr", "QUÉBEC : Loi sur les coopératives, RLRQ c C-67.2" },
                                                                                               {"sys", "QUÉBEC : Loi sur les coopératives, RLRQ c C-67.2" },
                                                                                               { "en", "QUEBEC : Cooperatives Act C-67.2" }
                                                                                           }, context,
                                                                                       true, 14),
                ReportPrefix = "",
                IsCurrent = true
            };
            // The last save's status is returned directly, so Success here means every statute was
            // saved.
            corpoLegalSystem.LegalFormId = legalFormCollection.First(x => x.Name.SystemId == CorporateLegalFormSystemIds.Coop).Id;
            corpoLegalSystem.Metadata = BTCorpo.CreateDefaultLegalSystemMetadata(corpoLegalSystem.Name.SystemId);

            status = corpoLegalSystem.Save();
            return status;

        }

        #endregion
        /// <summary>
        /// The logger is created on first use and then reused for this instance.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            // Only this getter writes the field, so code in this class reads the logger through
            // Log.
            get
            {
                // GetLogger is called with a fixed category name. Every message logged here, such
                // as an intervenor role save failure, goes under it.
                if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.Data_JE_Schema_1_0");
                return m_logger;
            }
        }

        /// <summary>
        /// Holds the logger once created. As an instance field, each schema object fetches its own.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger m_logger = null;
    }
}
