/*
 * Migration step for data_je_contentieux that runs after 1_10 and installs four system activity
 * definitions with the codes EVA, EMA, EFE and EFO. Once the base migration succeeds, it creates a
 * French and English description string for each of the ids 27 to 30. Next it renames any existing
 * activity definitions that already use one of the four codes by adding a numeric suffix. Only
 * then does it create the system definitions, so the new codes do not clash with the old ones. The
 * status of that creation call is returned.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    // [03.11.02 - 2021-07-19]
    public sealed class Data_JEContentieux_Schema_1_11 : Schema
    {
        private Logger m_logger;

        public Data_JEContentieux_Schema_1_11() : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_10");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_11(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context()
            {
                Storage = storage,
                CurrentUserCode = "jcupdate",
                Mode = ContextMode.Migration
            };
            // Returns right away if the base migration fails, before any strings or codes are
            // touched.
            var result = base.Migrate(storage, progress);
            if (result != Status.Success)
            {
                return result;
            }

            // Modifier les Codes erronés
            var lsm = Singleton<LocalizableStringManager>.Instance;

            // The integer after the flag equals the id of the SystemActivityDef created below for
            // the same text: 27 Vacances, 28 Maladie, 30 Férié, 29 Formation.
            lsm.CreateLocalisableString("activity_definition_description", new Dictionary<string, string>() {
                    {"fr", "Vacances" }, { "en", "Vacation" } }, context, true, 27, 0);

            lsm.CreateLocalisableString("activity_definition_description", new Dictionary<string, string>() {
                    {"fr", "Maladie" }, { "en", "Illness" } }, context, true, 28, 0);

            lsm.CreateLocalisableString("activity_definition_description", new Dictionary<string, string>() {
                    {"fr", "Férié" }, { "en", "Holiday" } }, context, true, 30, 0);

            lsm.CreateLocalisableString("activity_definition_description", new Dictionary<string, string>() {
                    {"fr", "Formation" }, { "en", "Training" } }, context, true, 29, 0);

            // Change existing Code that are the same as the new Code
            var actDeflColl = new ActivityDefinitionCollection(context);
            // The In operator matches any of the four codes. ToArray below copies the loaded
            // items, so the loop can reuse the actDeflColl variable for count queries.
            actDeflColl.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, new[] { "EVA", "EMA", "EFE", "EFO" }, Criterion.Operators.In));
            foreach (var ac in actDeflColl.ToArray())
            {
                var currentCode = ac.Code;
                var i = 0;
                // For example, EVA becomes EVA_0 unless that code is already taken (compared
                // ignoring case). In that case the loop keeps building suffixed candidates until
                // QueryCount returns 0.
                var newCode = $"{currentCode}_{i}";
                actDeflColl = new ActivityDefinitionCollection(context);
                while (actDeflColl.QueryCount(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, newCode, Criterion.Operators.EqualIgnoreCase)) > 0)
                {
                    newCode = $"{currentCode}_{i++}";
                }
                ac.Code = newCode;
                // The save status is ignored, so a failed rename does not stop the migration.
                ac.Save();
            }

            // Each entry pairs a system id with a callback that sets the code, marks the
            // definition active and clears the IsFacturable, IsOutlay and IsLegalFees flags.
            result = BTActivityDefinition.CreateSystemActivityDefinitions(new List<SystemActivityDef>
            {
                // Ajout du Code, mettre que le code est actif et les options vac,sick,hol,trn
                new SystemActivityDef(27, x =>
                {
                    x.Code = "EVA";
                    x.IsActive = true;
                    x.IsFacturable = false;
                    x.IsOutlay = false;
                    x.IsLegalFees = false;
                }),
                new SystemActivityDef(28, x =>
                {
                    x.Code = "EMA";
                    x.IsActive = true;
                    x.IsFacturable = false;
                    x.IsOutlay = false;
                    x.IsLegalFees = false;
                }),
                new SystemActivityDef(30, x =>
                {
                    x.Code = "EFE";
                    x.IsActive = true;
                    x.IsFacturable = false;
                    x.IsOutlay = false;
                    x.IsLegalFees = false;
                }),
                new SystemActivityDef(29, x =>
                {
                    x.Code = "EFO";
                    x.IsActive = true;
                    x.IsFacturable = false;
                    x.IsOutlay = false;
                    x.IsLegalFees = false;
                })
            }, context);

            return result;
        }

        /// <summary>
        /// Created on first access and then cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_11"));
            }
        }
    }
}
