/*
 * Declares version 2.1.0 of the schema named "corporate2", which depends on CorporateSchema_1_24,
 * and supplies its data-access object and a data migration. The migration loads every legal system
 * record and keeps those whose legal form has the sys-language name "CORPORATION". It then makes
 * sure each one's metadata report-system list contains 514, saving only the records it changed.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public sealed class CorporateSchema2_1_0 : Schema
    {
        public const string c_name = "corporate2";
        public CorporateSchema2_1_0() : base(c_name)
        {
            AddDependency(nameof(CorporateSchema_1_24));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DADataCorporateSchema2_1_0(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            //Upgrade version
            var status = Status.Success;
            var context = new Context() { Storage = storage, CurrentUserCode = "jcupdate", Mode = ContextMode.Migration };

            var lfCollection = new CorpoLegalSystemCollection(context);
            status = lfCollection.Load();
            if (status != Status.Success)
                return status;

            // The null checks on LegalFormRef and its Name come before the sys lookup, so records
            // without a legal form or a name are filtered out instead of being dereferenced.
            foreach (var lf in lfCollection.Where(x => x.LegalFormRef != null && x.LegalFormRef.Name != null && x.LegalFormRef.Name["sys"] == "CORPORATION"))
            {
                if (lf is null || lf.Metadata is null)
                    continue;

                var change = false;
                // A null or empty list is replaced by a new list holding only 514, and an existing
                // list gets 514 appended only when it is absent, so a second run adds no
                // duplicate. For example, [3, 7] becomes [3, 7, 514], while [514] is left as it is
                // and not saved.
                if (lf.Metadata.ReportSystemIds is null || lf.Metadata.ReportSystemIds.Count() == 0)
                {
                    lf.Metadata.ReportSystemIds = new List<int>() { 514 };
                    change = true;
                }
                else if (!lf.Metadata.ReportSystemIds.Any(x => x == 514))
                {
                    lf.Metadata.ReportSystemIds.Add(514);
                    change = true;
                }

                // Only changed records are saved. The returned status is that of the first failed
                // save, if any.
                if(change)
                {
                    // The list was changed in place, so before Save the record is flagged dirty
                    // and its tracker is forced to report a change.
                    lf.IsDirty = true;
                    lf.Tracker.ForceHasChanged();
                    var saveStatus = lf.Save();
                    if (status == Status.Success)
                        status = saveStatus;
                }
            }

            return status;
        }

        /// <summary>
        /// The logger is created on the first read of Log and reused afterwards.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.CorporateSchema2_1_0");
                }
                return m_logger;
            }
        }
    }
}
