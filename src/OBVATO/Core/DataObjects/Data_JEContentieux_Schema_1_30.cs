/*
 * Migration step that copies each title-and-function item's French value into its sys value, then
 * removes duplicate system legal-system rows. Legal systems are loaded in ascending Id order. For
 * each name system id, the first row met is kept, and every later row with the same id is deleted
 * and its name dropped from the corpo_legal_system string list. That list is saved once at the
 * end, and only if it changed.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEContentieux_Schema_1_30 : Schema
    {
        #region Private members

        private Logger m_logger = null;

        #endregion

        #region Constructor

        public Data_JEContentieux_Schema_1_30()
            : base("data_je_contentieux")
        {
            AddParent("Data_JEContentieux_Schema_1_29");
        }

        #endregion

        #region Schema override

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEContentieux_Schema_1_30(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Context c = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            foreach (var item in BTClassification.GetClassificationDef(c, ClassificationSystemIds.TitlesAndFunctions, true).Items)
            {
                // Any existing sys value is overwritten. The item is saved right away, and the
                // first failure stops the step.
                item.Value["sys"] = item.Value.Values["fr"];

                Status s = item.Save();
                if (s != Status.Success)
                {
                    return s;
                }
            }

            CorpoLegalSystemCollection systems = new CorpoLegalSystemCollection(c);
            // Sorting by Id makes the lowest Id the row that is kept. Example: rows with Ids 4, 9
            // and 12 sharing system id 16 keep 4 and delete 9 and 12.
            systems.SortDescriptor.Add(CorporateEntities.CorpoLegalSystem, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
            Status status = systems.Load();

            if (status != Status.Success)
            {
                return status;
            }

            // Holds each system id already seen in this pass; a repeat marks the row as a
            // duplicate.
            HashSet<int> save = new HashSet<int>();
            var strings = LocalizableStringManager.Instance.GetStringList("corpo_legal_system", c);

            // Only names flagged IsSystem take part, so other legal systems are never deleted
            // here.
            foreach (CorpoLegalSystem corpoSystem in systems.Where(x => x.Name.IsSystem))
            {
                if(save.Contains(corpoSystem.Name.SystemId))
                {
                    // The row is deleted first; a failed delete stops the migration.
                    Status deleteStatus = corpoSystem.Delete();
                    if (deleteStatus != Status.Success)
                    {
                        return deleteStatus;
                    }
                    // The name leaves the string list only after the row's delete has succeeded.
                    strings.Remove(corpoSystem.Name);
                }
                else
                {
                    save.Add(corpoSystem.Name.SystemId);
                }
            }

            if (strings.IsDirty)
            {
                // The status of this save is not part of the result, which stays the load status.
                strings.Save();
            }

            return status;
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Built through Logger.GetLogger on first read and cached in m_logger.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Data_JEContentieux_Schema_1_30");
                }
                return m_logger;
            }
        }

        #endregion
    }
}
