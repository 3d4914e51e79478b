/*
 * Migration step that assigns short codes to colleague-role classification items that have none.
 * It flattens the role classification's item tree. Then, for each of ten fixed triples, it looks
 * for an uncoded item that matches both names, then the English name alone, then the French name
 * alone, all ignoring case, and gives the first match the code. All changes are persisted by one
 * Save on the classification definition. Nothing happens when that definition is null, and the
 * method returns success in every case.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    // [03.11.02 - 2021-07-23] Rôle tiers au collegue : Code du rôle format ISOnnn 
    public sealed class Data_JEContentieux_Schema_1_13 : Schema
    {
        private Logger m_logger;

        public Data_JEContentieux_Schema_1_13() : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_12");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_13(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var context = new Context()
            {
                Storage = storage,
                CurrentUserCode = "jcupdate",
                Mode = ContextMode.Migration
            };
            var result = Status.Success;

            var classDef = BTClassification.GetClassificationDef(context, ClassificationSystemIds.ColleagueRole, false);
            if (classDef != null)
            {
                // The list is built once. Because a matched item gets its code in place, the
                // IsNullOrEmpty check makes later searches skip it, so no item receives two codes.
                var list1 = classDef.Items.GetRecursiveList();
                // Item1 is the French name, Item2 the English name and Item3 the code to assign.
                var valueGroups = new List<Tuple<string, string, string>>
                {
                    new Tuple<string, string, string>("Avocat conseil", "Legal adviser", "LEG"),
                    new Tuple<string, string, string>("Avocat sénior", "Senior lawyer", "SLW"),
                    new Tuple<string, string, string>("Avocat junior", "Junior lawyer", "JLW"),
                    new Tuple<string, string, string>("Assistant principal", "Senior assistant", "SSS"),
                    new Tuple<string, string, string>("Assistant","Assistant", "SST"),
                    new Tuple<string, string, string>("Parajuriste principal", "Senior paralegal", "SPL"),
                    new Tuple<string, string, string>("Parajuriste", "Paralegal", "PLG"),
                    new Tuple<string, string, string>("Stagiaire", "Trainee", "TRN"),
                    new Tuple<string, string, string>("Comptable", "Accountant", "CPT"),
                    new Tuple<string, string, string>("Secrétaire", "Secretary", "SEC"),
                };
                // First round using the fr and en side by side
                foreach (var values in valueGroups)
                {
                    // For example, an uncoded item named Avocat junior / Junior lawyer matches
                    // here and gets JLW. An item whose English name is Junior lawyer but whose
                    // French text differs is only caught by the second search.
                    var ciMatch = list1.FirstOrDefault(x => string.IsNullOrEmpty(x.Code)
                                                         && values.Item1.Equals(x.Value["fr"], StringComparison.OrdinalIgnoreCase)
                                                         && values.Item2.Equals(x.Value["en"], StringComparison.OrdinalIgnoreCase));
                    if (ciMatch == null)
                    {
                        ciMatch = list1.FirstOrDefault(x => string.IsNullOrEmpty(x.Code) 
                                                         && values.Item2.Equals(x.Value["en"], StringComparison.OrdinalIgnoreCase));
                    }

                    if (ciMatch == null)
                    {
                        ciMatch = list1.FirstOrDefault(x => string.IsNullOrEmpty(x.Code) 
                                                         && values.Item1.Equals(x.Value["fr"], StringComparison.OrdinalIgnoreCase));
                    }

                    if (ciMatch != null)
                    {
                        ciMatch.Code = values.Item3;
                    }
                }
                // Save runs even when nothing matched, and its status is not checked.
                classDef.Save();
            }

            return result;
        }

        private Logger Log
        {
            get
            {
                // Created on first access and then cached in m_logger.
                return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_13"));
            }
        }
    }
}
