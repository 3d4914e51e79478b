/*
 * Adds two bilingual classification definitions, one for bailiff procedures and one for bailiff
 * parties, to a stored database as a versioned migration step. Migrate builds a migration Context,
 * and the work then runs in a fixed order: the procedure definition and its items, then the party
 * definition and its items. Each definition is created only if no definition with the same French
 * name already exists. Its items are built with
 * Data_JEContentieux_Schema_1_0.CreateClassificationItem and saved one by one. The first failing
 * Status is logged and returned up the chain, and the steps after it are skipped.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using OBVATO.Core.BusinessTools;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Schema for multiple bailiffs ordres
    /// </summary>
    public sealed class Data_JEContentieux_Schema_1_39 : Schema
    {
        /// <summary>
        /// Generates a schema instance with the proper dependencies.
        /// DO NOT INVOKE DIRECTLY; use the SchemaManager to generate a new schema.
        /// </summary>
        public Data_JEContentieux_Schema_1_39()
            : base("data_je_contentieux")
        {
            // Declares that this schema depends on ListSchema_1_6, registered by name so that the
            // schema machinery can resolve it; the name must match that schema exactly.
            AddDependency("ListSchema_1_6");
            // Links this version to the 1.38 schema of the same "data_je_contentieux" family by
            // name, making this migration the step that follows it.
            AddParent("Data_JEContentieux_Schema_1_38");
        }

        /// <inheritdoc/>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Returns the data-access object paired with this schema version, bound to the storage
            // it is given; a new instance is made on each call.
            return new DAData_JEContentieux_Schema_1_39(storage);
        }

        /// <summary>
        /// Implements logic to update data based on this version migration.
        /// </summary>
        /// <param name="storage"> The source storage where to save the document</param>
        /// <param name="progress"> Provide progress status for the execution</param>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {

            // Every lookup, creation and save below runs under this one Context. It carries the
            // target storage, the user code "jcupdate" recorded as the acting user, and
            // ContextMode.Migration.
            Context context = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            // Starts as Success, so the method reports success when every step below succeeds or
            // has nothing to create.
            Status status = Status.Success;

            // Runs the whole creation chain; the returned Status is either Success or the first
            // non-success value met inside it.
            status = CreateBailiffClassificationsDef(context);
            if (status != Status.Success)
            {
                // One message covers both definitions, because the failing step is not told apart
                // at this level; the more precise item-level messages are logged further down.
                Log.Error("Failed to create bailiff procedures and parties.");
                return status;
            }

            // Reached only when status is Success, so this always returns Status.Success.
            return status;
        }

        /// <summary>
        /// Runs the procedure step first and the party step only after it, so the party definition
        /// is never created when the procedure step fails. When the procedure definition already
        /// exists, its step returns Success and the party step still runs.
        /// </summary>
        private Status CreateBailiffClassificationsDef(Context context)
        {
            // Stops early on any non-success value, so no party data is touched after a procedure
            // failure.
            Status status = CreateBailiffProcedureDef(context);
            if (status != Status.Success)
                return status;

            // The party step's result is returned unchanged, so a failure here surfaces as this
            // method's result.
            status = CreateBailiffPartyDef(context);

            return status;
        }

        /// <summary>
        /// Creates the bailiff-procedure classification definition and fills it with items, but
        /// only when no definition with the French name is found. If one exists, nothing is created
        /// or changed and Success is returned. When the definition is created here, its items are
        /// added only after the definition itself has saved successfully.
        /// </summary>
        private Status CreateBailiffProcedureDef(Context context)
        {
            // Maps language codes to display names; the keys "fr" and "en" are the same two codes
            // used for the item labels below.
            Dictionary<string, string> names = new Dictionary<string, string>();
            Status status = Status.Success;
            // The French name does two jobs: it is stored as the "fr" name and it is the key of
            // the existence check below, so changing this text makes a later run treat the
            // definition as absent and create it again.
            string docFr = $"Commande d’huissier - Procédures";
            string docEn = $"Bailiff order - Procedures";
            names.Add("fr", docFr);
            names.Add("en", docEn);

            // Looks the definition up by its French name only. Because the check covers the
            // definition and not its items, a run after the definition exists skips item creation
            // entirely, even if some items were never saved.
            if (BTClassification.GetClassificationDefByName(context, docFr, true) == null)
            {
                // Builds the definition from the bilingual names under the BailiffProcedures
                // system id; the null argument is passed through to CreateClassificationDef as
                // given.
                var classsificationDef = BTClassification.CreateClassificationDef(names, ClassificationSystemIds.BailiffProcedures, null, context);
                // A null result from the creator is turned into Status.NotFound, which then
                // propagates up to Migrate and is logged there.
                if (classsificationDef == null)
                {
                    status = Status.NotFound;
                }
                else
                {
                    // Sets the system id and the management flag on the returned object before its
                    // first Save, so both values are part of what gets stored.
                    classsificationDef.SystemId = ClassificationSystemIds.BailiffProcedures;
                    // CanBeManaged is set to false for this definition before it is saved.
                    classsificationDef.CanBeManaged = false;
                    // The definition must be saved before its items are created, because the item
                    // step looks the definition up again by system id.
                    status = classsificationDef.Save();
                    if (status == Status.Success)
                    {
                        // The item step's Status replaces the save status, so any failure in item
                        // creation becomes this method's result.
                        status = CreateBailiffProcedureDefItems(context);
                    }

                }
            }

            // Returns Success when the definition already existed or everything was created;
            // otherwise it returns NotFound or the first failing save status.
            return status;
        }

        /// <summary>
        /// Creates the procedure items under the BailiffProcedures definition that the previous
        /// step just saved. Each entry gives a two-digit code, a French label and an English label,
        /// in ascending code order; not every number in the range is used. Items are saved in list
        /// order, and the method stops at the first failed save.
        /// </summary>
        private Status CreateBailiffProcedureDefItems(Context context)
        {
            Status status = Status.Success;
            // Fetches the definition by system id rather than by name, so it relies on the
            // SystemId set before the earlier Save.
            var classDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.BailiffProcedures, false);
            // The top-level item collection of the definition; every item built below is passed
            // this collection, so all procedures are created at the first level.
            ClassificationItemCollection level1 = classDef.Items;
            #region lists

            // Each helper carries the code, the French and English labels, the owning system id,
            // and FixFormat as its FormatFunction. The same system id must appear on every entry
            // so each item belongs to the procedure definition.
            var procedureTypes = new List<ClassificationItemCreatorHelper>
            {
                new ClassificationItemCreatorHelper("01", "AFFIDAVIT", "AFFIDAVIT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("02", "ARRÊT", "Court Judgment", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("03", "ASSIGNATION", "ASSIGNMENT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("04", "ACTE", "ACT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("05", "DELAISSEMENT", "RELEASE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("06", "DÉSISTEMENT", "DISCLAIMER", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("07", "ATTESTATION", "CERTIFICATE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("08", "REPRÉSENTATION", "REPRESENTATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("09", "AUTORITÉ", "AUTHORITY", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("10", "AVIS", "NOTICE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("11", "AVEX DE SAISIE", "NOTICE OF SEIZURE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("12", "AVIS DE SIGNIFICATION", "NOTICE OF SERVICE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("13", "AVEX DE VENTE", "NOTICE OF SALE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("14", "COMPARUTION", "APPEARANCE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("15", "CORRESPONDANCE", "CORRESPONDANCE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("16", "CESSION CRÉANCE", "ASSIGNMENT OF DEBT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("17", "CONSENTEMENT", "CONSENT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("18", "CAUTION", "BAIL", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("19", "CONSTAT", "OBSERVATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("20", "CITATION", "QUOTE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("21", "CERTIFICAT", "CERTIFICATE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("22", "CONTRE OFFRE", "COUNTER OFFER", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("23", "CONTESTATION", "CONTESTATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("24", "CONVOCATION", "CONVOCATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("25", "CONVENTION", "Convention", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("26", "DÉCLARATION", "STATEMENT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("27", "DOCUMENT", "DOCUMENT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("29", "DÉCISION", "DECISION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("30", "DÉFENSE", "DEFENSE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("31", "DÉLAISSEMENT", "Abandonment", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("32", "DEMANDE", "REQUEST", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("33", "DÉMISSION", "RESIGNATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("34", "DÉNONCIATION", "DENUNCIATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("35", "DÉPOSITION", "DEPOSITION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("36", "DIRECTIVE", "DIRECTIVE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("37", "DOSSIER", "MATTER", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("38", "VÉRIFICATION", "Verification", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("39", "Échéancier", "DEADLINE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("40", "ENGAGEMENT", "COMMITMENT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("41", "ÉTAT DE CRÉANCE", "claim statement", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("42", "ÉTAT DE COMPTE", "ACCOUNT STATEMENT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("43", "ENTENTE", "AGREEMENT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("44", "ÉVALUATION", "EVALUATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("45", "FORMULAIRE", "FORM", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("46", "REFUS", "REFUSAL", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("47", "GRIEF", "GRIEVANCE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("48", "Honoraires et déboursés", "Fees and disbursements", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("49", "INSCRIPTION", "REGISTRATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("50", "INJONCTION", "INJUNCTION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("51", "INVENTAIRE", "INVENTORY", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("52", "JUGEMENT", "JUDGEMENT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("53", "LETTRE", "LETTER", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("54", "LISTE", "LIST", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("55", "MANDAT", "MANDATE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("56", "MAINLEVÉE", "RELEASE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("57", "MÉMOIRE", "MEMORY", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("58", "MISE EN DEMEURE", "Formal notice", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("59", "MISE EN POSSESSION", "POSSESSION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("60", "NOTIFICATION", "NOTIFICATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("61", "ORDONNANCE", "Ordinance", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("62", "OFFRE", "OFFER", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("63", "OPPOSITION", "OPPOSITION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("64", "PRÉAVIS", "PRIOR NOTICE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("65", "PUBLICATION", "PUBLICATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("66", "PLUMITIF", "PLUMITIVE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("67", "PROPOSITION", "PROPOSAL", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("68", "PLAINTE", "COMPLAINT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("69", "Procès-verbaux", "MINUTES", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("70", "PREUVE", "EVIDENCE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("71", "QUITTANCE", "Quittance", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("72", "QUESTIONNAIRE", "questionnaire", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("73", "RECOMMANDATION", "RECOMMENDATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("74", "RADIATION", "Expungement", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("76", "REMISE VOLONTAIRE", "Voluntary surrender", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("77", "RAPPORT", "REPORT", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("78", "RÉPLIQUE", "REPLY", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("79", "REQUÊTE", "REQUEST", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("80", "RÉSOLUTION", "RESOLUTION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("81", "RÉVOCATION", "REVOCATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("82", "SUBROGATION", "SUBROGATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("83", "SOMMATION", "SUMMATION", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("84", "SUBPOENA", "SUBPOENA", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("85", "SENTENCE", "SENTENCE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("86", "VENTE", "SALE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("87", "AVIS DE VENTE", "NOTICE OF SALE", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("88", "Générique", "GENERIC", ClassificationSystemIds.BailiffProcedures, FormatFunction: FixFormat)
        };


            #endregion

            // Processes the list strictly in order; items saved before a failure stay saved, since
            // the loop returns at once without undoing earlier saves.
            foreach (var t in procedureTypes)
            {
                // The shared helper from the 1.0 schema builds the item from the descriptor, the
                // context, the target collection and its definition, with true passed as the last
                // argument.
                var item = Data_JEContentieux_Schema_1_0.CreateClassificationItem(t, context, level1, classDef, true);
                // Saves each item on its own right after it is built, so the number of saves
                // equals the number of entries that were reached.
                status = item.Save();
                if (status != Status.Success)
                {
                    // The log names the failing item by its French value, read from the "fr" key
                    // of item.Value.Values.
                    Log.Error($"Unable to create the BailiffProceduresClassification - {item.Value.Values["fr"]}");
                    return status;
                }
            }

            // Reached only after every save succeeded, or with Success if the list were empty.
            return status;
        }

        /// <summary>
        /// Mirrors the procedure step for bailiff parties. It creates the "Parties" definition
        /// under the BailiffParties system id only when no definition with the French name exists,
        /// saves it with CanBeManaged false, and then adds its items. It returns Success when the
        /// definition already exists.
        /// </summary>
        private Status CreateBailiffPartyDef(Context context)
        {
            Dictionary<string, string> names = new Dictionary<string, string>();
            Status status = Status.Success;
            // As with procedures, this French name is both the stored "fr" name and the key of the
            // existence check, so it must stay stable between runs.
            string docFr = $"Commande d’huissier - Parties";
            string docEn = $"Bailiff order - Parties";
            names.Add("fr", docFr);
            names.Add("en", docEn);

            // Checks by the French name alone; when a match is found the whole block, item
            // creation included, is skipped and Success is returned.
            if (BTClassification.GetClassificationDefByName(context, docFr, true) == null)
            {
                // Creates the party definition under BailiffParties; a null result yields NotFound
                // just below.
                var classsificationDef = BTClassification.CreateClassificationDef(names, ClassificationSystemIds.BailiffParties, null, context);
                if (classsificationDef == null)
                {
                    // NotFound is the only non-success value this method makes itself; the other
                    // failures come from Save.
                    status = Status.NotFound;
                }
                else
                {
                    // System id and flag are set before the save, and the item step later finds
                    // the definition through this system id.
                    classsificationDef.SystemId = ClassificationSystemIds.BailiffParties;
                    classsificationDef.CanBeManaged = false;
                    // The definition is persisted first; items are created only when this returns
                    // Success.
                    status = classsificationDef.Save();
                    if (status == Status.Success)
                    {
                        // The Status of the item step becomes the method's result.
                        status = CreateBailiffPartyDefItems(context);
                    }

                }
            }

            return status;
        }

        /// <summary>
        /// Creates the party items under the BailiffParties definition, in the same way as the
        /// procedure items. Entries are saved in list order, and the first failing save is logged
        /// and returned. Codes are two-digit strings in ascending order, and not every number in
        /// the range is used.
        /// </summary>
        private Status CreateBailiffPartyDefItems(Context context)
        {
            Status status = Status.Success;
            // Looks the party definition up by system id, which relies on the SystemId assigned
            // before its save.
            var classDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.BailiffParties, false);
            // All party items are added to the definition's top-level collection.
            ClassificationItemCollection level1 = classDef.Items;
            #region lists

            // Same descriptor layout as the procedure list: code, French label, English label,
            // BailiffParties system id and FixFormat. Labels are written in capitals or mixed case
            // here and handed to FixFormat as the FormatFunction.
            var partyTypes = new List<ClassificationItemCreatorHelper>
            {
                new ClassificationItemCreatorHelper("01", "ARBITRE", "ARBITRATOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("02", "ACCUSÉ", "ACCUSED", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("03", "ADMINISTRATEUR", "ADMINISTRATOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("04", "APPELANT", "Appealer", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("05", "ACQUÉREUR", "PURCHASER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("06", "ASSUREUR", "INSURER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("07", "ASSURÉ", "INSURED", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("08", "ACHETEUR", "BUYER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("09", "AVOCAT(ES)", "LAWYER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("10", "BAILLEUR", "LESSOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("11", "BÉNÉFICIAIRE", "BENEFICIARY(IES)", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("12", "BANQUE", "BANK", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("13", "CRÉANCIER", "CREDITOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("14", "CANDIDAT", "CANDIDATE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("15", "CÉDANT(ES)", "Assignor", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("16", "CLIENT", "CLIENT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("17", "COMMERÇANT", "MERCHANT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("18", "COORDONNATEUR", "COORDINATOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("19", "CO-DÉFENDEURS(ERESSES)", "CO-DEFENDANTS", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("20", "CO-DEMANDEURS(ERESSES)", "CO-Plaintiffs", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("21", "CO-INTIMÉS", "CO-RESPONDENTS", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("22", "CO-LOCATAIRE", "ROOMMATE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("23", "CO-PROPRIÉTAIRE", "CO-OWNER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("24", "CURATEUR(TRICE)", "CURATOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("25", "CRÉDITEUR", "CREDITOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("26", "CO-REQUÉRANT(E)", "CO-Applicant", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("27", "CONSTITUANT(E)", "COMPONENT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("28", "CESSIONNAIRE-CREANCIER", "ASSIGNEE-CREDITOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("29", "CONSOMMATEUR(TRICE)", "CONSUMER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("30", "CESSIONNAIRE", "ASSIGNEE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("31", "CONSEIL DE TUTELLE", "TUTORSHIP COUNCIL", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("32", "CAUTION", "CAUTION", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("33", "CONTRÔLEUR", "CONTROLLER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("34", "COURTIER(ES)", "COURTIER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("35", "DÉBITEUR(TRICE)", "DEBTOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("36", "DÉFENDEUR(ERESSES)", "DEFENDANT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("37", "DEMANDEUR(ERESSES)", "Plaintiffs", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("38", "DÉNONCIATEUR", "WHISTLEBLOWER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("39", "DÉPOSANTE", "DEPOSITOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("40", "DÉTENTEUR", "HOLDER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("41", "ENFANT", "Child", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("42", "ÉMETTEUR", "ISSUER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("43", "EMPLOYEUR", "EMPLOYER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("44", "EXPERT", "EXPERT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("45", "ÉPOUSE", "SPOUSE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("47", "EXPROPRIANT(E)", "EXPROPRIATE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("48", "EXPROPRIÉ(E)", "EXPROPRIATED", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("49", "EMPRUNTEUR", "BORROWER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("50", "ÉPOUX", "HUSBAND", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("51", "EMPLOYÉ", "EMPLOYEE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("52", "ENTREPRISE", "ENTERPRISE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("53", "FAILLI(E)", "BANKRUPTEE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("54", "GARDIEN", "GUARDIAN", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("55", "GARANT", "GUARANTEE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("56", "HÉRITIER(ÈRE)", "HEIR(ESS)", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("57", "HUISSIER ", "BAILIFF ", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("58", "INCULPÉ", "CHARGED", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("59", "INTIMÉ(ÉS)", "RESPONDENT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("60", "INTÉRESSÉE", "INTERESTED", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("61", "INTERVENANT(E)", "SPEAKER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("62", "LOCATEUR(RICE)", "Landlord", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("63", "LIQUIDATEUR", "LIQUIDATOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("64", "MIS EN CAUSE", "Defendant", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("65", "MANDANT(ES)", "Principal", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("66", "MANDATAIRE", "REPRESENTATIVE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("67", "MINEUR-INTIME", "MINOR-INTIMATE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("68", "MÈRE", "MOTHER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("69", "OCCUPANT", "OCCUPANT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("70", "OFFICIER", "OFFICER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("71", "OPPOSANT(E)", "OPPONENT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("72", "PROCUREUR", "PROSECUTOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("73", "PLAIGNANT(ES)", "Complainant", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("75", "MISE EN CAUSE", "CLAIM", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("76", "PROPRIÉTAIRE", "OWNER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("77", "PARENTS", "PARENTS", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("78", "POURSUIVANT(E)", "PURSUANT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("79", "PERSONNE", "PERSON", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("80", "POSSESSEUR", "POSSESSOR", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("81", "PRÊTEUR", "LENDER", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("82", "APPELÉ(E)", "CALLED", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("84", "PRÉVENU", "NOTICED", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("85", "RECLAMANT-REQUERANT", "CLAIMANT-APPLICANT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("86", "RÉPONDANT", "RESPONDENT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("87", "REPRÉSENTANT", "REPRESENTATIVE", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("88", "REQUÉRANT(ES)", "APPLICANT", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("89", "SYNDIC", "SYNDIC", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("90", "SÉQUESTRÉ", "Sequestrator", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("91", "SAISI", "Seized", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("92", "SOUS-LOCATAIRE", "Sub-tenant", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("93", "SAISISSANT(E)", "Repossessor", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("94", "TIERS PARTIE", "Third party", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("95", "TITULAIRE", "Holder", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("96", "TUTREUR(ICE)", "Tutor", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("97", "VENDEUR(EUSE)", "Vendor", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("98", "VICTIME", "Victim", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat),
                new ClassificationItemCreatorHelper("99", "GÉNÉRIQUE", "Generic", ClassificationSystemIds.BailiffParties, FormatFunction: FixFormat)

        };


            #endregion

            // Items are built and saved one after another; on a failed save the loop ends at once
            // and the earlier items stay saved.
            foreach (var t in partyTypes)
            {
                // Uses the same 1.0 helper as the procedure items, with the party collection and
                // definition as targets.
                var item = Data_JEContentieux_Schema_1_0.CreateClassificationItem(t, context, level1, classDef, true);
                // Each item is saved right after it is built, and the result decides whether the
                // loop goes on.
                status = item.Save();
                if (status != Status.Success)
                {
                    // The failing item is named by its French value, read from the "fr" key.
                    Log.Error($"Unable to create the BailiffPartiesClassification - {item.Value.Values["fr"]}");
                    return status;
                }
            }

            // Success here means every party item in the list was saved.
            return status;
        }

        /// <summary>
        /// Passed as FormatFunction to every item descriptor. It lowercases the whole value and
        /// then hands it to the CapitalizeFirstLetter extension; for example "AVIS DE VENTE" first
        /// becomes "avis de vente" before that call.
        /// </summary>
        private string FixFormat(string value)
        {

            // ToLower with no arguments uses the current culture's casing rules, and the
            // lowercasing is done before the first-letter call.
            return value.ToLower().CapitalizeFirstLetter();

        }

        /// <summary>
        ///     Logger instance
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_39"));
        /// <summary>
        /// Backing field for Log; it stays null until Log is first read, then holds the logger
        /// named after this class so later reads reuse it.
        /// </summary>
        private Logger m_logger;
    }
}
