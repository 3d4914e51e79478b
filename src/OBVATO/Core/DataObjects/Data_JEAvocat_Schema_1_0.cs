/*
 * Sets up version 1_0 of the "data_je_avocat" schema. After the base migration it builds ledger
 * data, then the system and default activity definitions, then a folder tree. Every step shares
 * one migration Context that runs as user "jcupdate". Each activity method builds a list of
 * definitions whose lambdas set flags and, in most cases, the GST/PST tax-group classification and
 * a GL account looked up by code. It then hands the whole list to one BTActivityDefinition create
 * or update call. The steps run in a fixed order, and the first status other than Ok ends the
 * chain and is returned, except where noted below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

using OBVATO.Core.DataObjects.Extra_Tables.JEF;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Update;
using OBVATO.Core.Types;
using OBVATO.Core.Catalog;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Administration;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEAvocat_Schema_1_0 : Schema
    {
        /// <summary>
        /// Holds the same text that both constructors pass to the base class as a literal rather
        /// than through this constant, so renaming the schema means changing all three places.
        /// </summary>
        public const string c_name = "data_je_avocat";

        /// <summary>
        /// Declares no parent, only dependencies on four JEContentieux schema versions;
        /// Data_JEAvocat_Schema_1_1 names this class as its parent.
        /// </summary>
        public Data_JEAvocat_Schema_1_0()
            : base("data_je_avocat")
        {
            AddDependency("Data_JEContentieux_Schema_1_39");
            AddDependency("Data_JEContentieux2_Schema_1_3");
            AddDependency("Data_JEContentieux3_Schema_1_1");
            AddDependency("Data_JEContentieux4_Schema_1_0");
        }

        #region Methods

        /// <see cref="Schema"/>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            // Each schema version in this chain returns a data-access object whose class name
            // matches its own version.
            return new DAData_JEAvocat_Schema_1_0(storage);
        }

        /// <summary>
        /// Migration du schéma.
        /// </summary>
        /// <param name="storage">Le stockage</param>
        /// <param name="progress">La progression de la migration</param>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // One Context carries the storage, the user code and the Migration mode through every
            // call below; it is filled in before any business-tool call receives it.
            Context context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // The base migration runs before any data is written, and a non-Ok status from it
            // skips every data step.
            Status result = base.Migrate(storage, progress);
            if (result != Status.Ok)
            {
                return result;
            }

            // Only the account-group classification is checked. The chart, system account mapping
            // and tax calls that follow are made without reading a status, so the chain goes on
            // whatever they do. All of them run before the activity steps, which look up accounts
            // 4100, 4150, 4200 and 4250 and the GST/PST tax group.
            result = LedgerTestData.CreateAccountGroupClassification(context);
            if (result != Status.Ok)
            {
                return result;
            }

            LedgerTestData.CreateAccountingChart(context);
            LedgerTestData.CreateSystemAccountMapping(context);
            LedgerTestData.CreateTaxes(context);

            // Recrée les Localisable string des activités (GenerationCode_STA)
            Singleton<LocalizableStringManager>.Instance.ResetStringList("activity_definition_description", context);

            // The activity steps run in four stages: create the system definitions, adjust
            // existing system definitions, create default definitions by code, then adjust
            // existing default definitions. Each stage stops the migration with its status if that
            // status is not Ok.
            result = CreateSystemActivityDefs(context);
            if (result != Status.Ok)
            {
                return result;
            }

            // Modifier les activités Systemes existante avec les TaxGroup, Compte LG, et facturables
            result = AdjustSystemDefActivityDefs(context);
            if (result != Status.Ok)
            {
                return result;
            }

            result = CreateDefaultActivityDefs(context);
            if (result != Status.Ok)
            {
                return result;
            }

            // Modifier les activités existante pour les TaxGroup et Compte LG
            result = AdjustDefaultActivityDefs(context);
            if (result != Status.Ok)
            {
                return result;
            }

            // Once every earlier step has returned Ok, the folder step's status is the migration's
            // result.
            result = CreateFolders(context);
            return result;
        }


        /// <summary>
        /// Création des défnitons d'activités par défaut de la base de donnée
        /// </summary>
        /// <param name="context">Contexte d'éxécution.</param>
        /// <returns>Le statut.</returns>
        private Status CreateDefaultActivityDefs(Context context)
        {
            // FirstOrDefault takes the first tax-group classification whose SystemId is
            // GSTPSTTaxes, or null when none matches; the same item is captured by every lambda in
            // the list. All four activity methods repeat this lookup.
            ClassificationItem taxGroupType = BTTax.GetAvailableTaxGroupClassification(context, null).FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes);
            // Both accounts are fetched once, while the dictionary is built, so before any lambda
            // runs; the lambdas index it only with these two keys.
            var glAccounts = new Dictionary<string, GLAccount>
            {
                    { "4150", BTGL.GetAccount("4150", context) },
                    { "4250", BTGL.GetAccount("4250", context) }
            };

            // Each entry gives a code, a French and an English description, and a lambda that sets
            // its properties. FAX, FPO, FRECHE, PHO and STA get identical settings: facturable,
            // outlay, the GST/PST group and account 4250.
            var defaultDefs = new List<DefaultActivityDef>
            {
                new DefaultActivityDef("FAX", "Frais de télécopie", "Fax charges", x =>
                    {
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new DefaultActivityDef("FPO", "Frais de poste", "Postage expenses", x =>
                    {
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new DefaultActivityDef("FRECHE", "Frais de recherche", "Search fee", x =>
                    {
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new DefaultActivityDef("PHO", "Frais de photocopie", "Photocopying expenses", x =>
                    {
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new DefaultActivityDef("STA", "Frais de stationnement", "Parking fees", x =>
                    {
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new DefaultActivityDef("TJ", "Timbre judiciaire", "Judicial stamp", x =>
                    {
                        // TJ is the only entry here that is also legal fees, and it goes to
                        // account 4150. This lambda fetches that account with its own GetAccount
                        // call instead of through the dictionary, so the lookup happens whenever
                        // the lambda is invoked.
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.IsLegalFees = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = BTGL.GetAccount("4150", context);
                    }
                )
            };

            // The status of the single create call is returned unchanged; unlike
            // CreateSystemActivityDefs, an AlreadyExists is not absorbed here.
            return BTActivityDefinition.CreateDefaultActivityDefinitions(defaultDefs, context);
        }

        /// <summary>
        /// Modifications des default def pour les groupes de taxes et compte GL.
        /// </summary>
        /// <param name="context">Contexte d'éxécution.</param>
        /// <returns>Le statut.</returns>
        private Status AdjustDefaultActivityDefs(Context context)
        {
            // Every adjusted default definition below shares this one tax group and the single
            // account 4200.
            ClassificationItem taxGroupType = BTTax.GetAvailableTaxGroupClassification(context, null).FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes);
            var glAccount = BTGL.GetAccount("4200", context);

            // Entries carry only a code and a lambda, with no descriptions, because they update
            // definitions by code. Eight of the nine codes become facturable with the GST/PST
            // group and account 4200.
            var defaultDefs = new List<DefaultActivityDef>
            {
                new DefaultActivityDef("CORR", x =>
                    {
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccount;
                    }
                ),
                new DefaultActivityDef("CT", x =>
                    {
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccount;
                    }
                ),
                new DefaultActivityDef("EAD", x =>
                    {
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccount;
                    }
                ),
                new DefaultActivityDef("ENT", x =>
                    {
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccount;
                    }
                ),
                new DefaultActivityDef("MEMO", x =>
                    {
                        // MEMO only gets account 4200; its lambda sets neither IsFacturable nor a
                        // tax group.
                        x.GLAccount = glAccount;
                    }
                ),
                new DefaultActivityDef("RED", x =>
                    {
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccount;
                    }
                ),
                new DefaultActivityDef("REN", x =>
                    {
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccount;
                    }
                ),
                new DefaultActivityDef("TRANS", x =>
                    {
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccount;
                    }
                ),
                new DefaultActivityDef("TRECHE", x =>
                {
                    x.IsFacturable = true;
                    x.TaxGroupType = taxGroupType;
                    x.GLAccount = glAccount;
                }
                )
            };

            // The update status is returned as is and is checked by Migrate.
            return BTActivityDefinition.UpdateDefaultActivityDefinitions(defaultDefs, context);
        }

        /// <summary>
        /// Création des défnitons d'activités STA_*
        /// </summary>
        /// <param name="context">Contexte d'éxécution.</param>
        /// <returns>Le statut.</returns>
        private Status CreateSystemActivityDefs(Context context)
        {
            // This method uses the same GST/PST lookup as the others. The dictionary holds four
            // accounts, all fetched before the list is built.
            ClassificationItem taxGroupType = BTTax.GetAvailableTaxGroupClassification(context, null).FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes);
            var glAccounts = new Dictionary<string, GLAccount>
                             {
                                 { "4100", BTGL.GetAccount("4100", context) },
                                 { "4150", BTGL.GetAccount("4150", context) },
                                 { "4200", BTGL.GetAccount("4200", context) },
                                 { "4250", BTGL.GetAccount("4250", context) }
                             };

            // Definitions here are keyed by system id. Ids 12 to 19 come in pairs with identical
            // settings, and all eight start inactive: 13 and 17 are outlay and legal fees on 4150,
            // 12 and 16 are outlay on 4250, 15 and 19 are legal fees on 4100, and 14 and 18 are
            // plain facturable on 4200. For example, id 15 ends up inactive, facturable, legal
            // fees, GST/PST group, account 4100.
            var systemDefs = new List<SystemActivityDef>
            {
                new SystemActivityDef(13, x =>
                    {
                        x.IsActive = false;
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.IsLegalFees = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4150"];
                    }
                ),
                new SystemActivityDef(12, x =>
                    {
                        x.IsActive = false;
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(15, x =>
                    {
                        x.IsActive = false;
                        x.IsFacturable = true;
                        x.IsLegalFees = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4100"];
                    }
                ),
                new SystemActivityDef(14, x =>
                    {
                        x.IsActive = false;
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4200"];
                    }
                ),
                new SystemActivityDef(17, x =>
                    {
                        x.IsActive = false;
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.IsLegalFees = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4150"];
                    }
                ),
                new SystemActivityDef(16, x =>
                    {
                        x.IsActive = false;
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(19, x =>
                    {
                        x.IsActive = false;
                        x.IsFacturable = true;
                        x.IsLegalFees = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4100"];
                    }
                ),
                new SystemActivityDef(18, x =>
                    {
                        x.IsActive = false;
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4200"];
                    }
                ),
                new SystemActivityDef(22, x =>
                    {
                        // The lambdas for ids 22, 23 and 24 do not set IsActive; otherwise these
                        // ids get the same settings as the five 4250 outlays in the default list.
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(23, x =>
                    {
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(24, x =>
                    {
                        x.IsFacturable = true;
                        x.IsOutlay = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(25, x =>
                    {
                        // Id 25 is the one entry set explicitly as not facturable, and it receives
                        // neither a tax group nor a GL account.
                        x.IsActive = false;
                        x.IsFacturable = false;
                        x.IsOutlay = true;
                    }
                )
            };

            // A failure of the creation is returned before the code types are assigned; a
            // definition that already exists is no failure.
            Status result = BTActivityDefinition.CreateSystemActivityDefinitions(systemDefs, context);
            if (result != Status.Ok && result != Status.AlreadyExists)
            {
                return result;
            }

            // Item 8 of the ActivityDefTypes classification becomes the code type of every
            // definition loaded below.
            ClassificationItem stepsType = BTClassification.GetClassification(context, ClassificationSystemIds.ActivityDefTypes, 8, false);
            // These are the eight ids created above plus 26, which this method does not create;
            // Data_JEAvocat_Schema_1_1 creates id 26.
            int[] stepsDefinitions = new int[] { 14, 15, 12, 13, 18, 19, 16, 17, 26 };
            ActivityDefinitionCollection defs = new ActivityDefinitionCollection(context);
            // Only stored definitions whose SystemId is in the array are loaded and retagged; ids
            // 22 to 25 are not in the array and keep whatever code type they have.
            defs.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, stepsDefinitions, Criterion.Operators.In));
            foreach (var def in defs)
            {
                def.CodeTypeId = stepsType.Id;
            }
            // One Save on the collection writes every retagged definition, and its status becomes
            // the method's result, so an AlreadyExists from the creation step is not passed on.
            result = defs.Save();
            return result;
        }

        /// <summary>
        /// Modifications des system def pour les groupes de taxes et compte GL.
        /// </summary>
        /// <param name="context">Contexte d'éxécution.</param>
        /// <returns>Le statut.</returns>
        private Status AdjustSystemDefActivityDefs(Context context)
        {
            // Only accounts 4200 and 4250 are needed for the twelve adjustments below.
            ClassificationItem taxGroupType = BTTax.GetAvailableTaxGroupClassification(context, null).FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes);
            var glAccounts = new Dictionary<string, GLAccount>
                             {
                                 { "4200", BTGL.GetAccount("4200", context) },
                                 { "4250", BTGL.GetAccount("4250", context) }
                             };

            // Twelve existing system definitions are updated. Ids 1, 2, 3, 4, 5, 6, 10, 11 and 21
            // become outlays on account 4250 with no tax group set. Ids 7 and 8 become facturable
            // with the GST/PST group on 4200, and id 9 only gets account 4200.
            var systemDefs = new List<SystemActivityDef>
            {
                new SystemActivityDef(10, x =>
                    {
                        x.IsOutlay = true;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(8, x =>
                    {
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4200"];
                    }
                ),
                new SystemActivityDef(11, x =>
                    {
                        x.IsOutlay = true;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(4, x =>
                    {
                        x.IsOutlay = true;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(2, x =>
                    {
                        x.IsOutlay = true;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(21, x =>
                    {
                        x.IsOutlay = true;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(1, x =>
                    {
                        x.IsOutlay = true;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(5, x =>
                    {
                        x.IsOutlay = true;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(7, x =>
                    {
                        x.IsFacturable = true;
                        x.TaxGroupType = taxGroupType;
                        x.GLAccount = glAccounts["4200"];
                    }
                ),
                new SystemActivityDef(9, x =>
                    {
                        x.GLAccount = glAccounts["4200"];
                    }
                ),
                new SystemActivityDef(3, x =>
                    {
                        x.IsOutlay = true;
                        x.GLAccount = glAccounts["4250"];
                    }
                ),
                new SystemActivityDef(6, x =>
                    {
                        x.IsOutlay = true;
                        x.GLAccount = glAccounts["4250"];
                    }
                )
            };

            // The update status goes back to Migrate unchanged.
            Status result = BTActivityDefinition.UpdateSystemActivityDefinitions(systemDefs, context);
            return result;
        }

        /// <summary>
        /// Création des dossiers
        /// </summary>
        /// <param name="context">Contexte d'éxécution.</param>
        /// <returns>Le statut.</returns>
        private Status CreateFolders(Context context)
        {
            // Each tuple holds a folder name, its parent folder's name and an int array; the list
            // is handed to BTJaltetroFolder.CreateFolders in this order.
            var folderDefs = new List<Tuple<string, string, int[]>>();
            // The root Administration has a null parent and a null array, and it is listed before
            // the five children that name it as parent.
            folderDefs.Add(Tuple.Create<string, string, int[]>("Administration", null, null));
            // Factures, États de compte and Reçus share the same eight-value array, while the two
            // folders after them share the array { 14 }.
            folderDefs.Add(Tuple.Create<string, string, int[]>("Factures", "Administration", new int[] { 3, 5, 1, 2, 10, 13, 7, 6 }));
            folderDefs.Add(Tuple.Create<string, string, int[]>("États de compte", "Administration", new int[] { 3, 5, 1, 2, 10, 13, 7, 6 }));
            folderDefs.Add(Tuple.Create<string, string, int[]>("Reçus", "Administration", new int[] { 3, 5, 1, 2, 10, 13, 7, 6 }));
            folderDefs.Add(Tuple.Create<string, string, int[]>("Factures à payer", "Administration", new int[] { 14 }));
            folderDefs.Add(Tuple.Create<string, string, int[]>("Factures payées", "Administration", new int[] { 14 }));
            // The status of the folder creation is the last result of the migration chain.
            return BTJaltetroFolder.CreateFolders(folderDefs, context);
        }


        #endregion
    }
}
