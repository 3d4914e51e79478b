/*
 * Ledger schema version following LedgerSchema_1_6. Its migration sets default aging intervals for
 * accounts and for TEC when the ledger module has none. It loads the module through a
 * migration-mode context over the given storage, as the update user, and leaves any intervals
 * already set untouched.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    public sealed class LedgerSchema_1_7 : Schema
    {
        private Logger m_logger;

        public LedgerSchema_1_7()
            : base("ledger")
        {
            // References
            AddParent("LedgerSchema_1_6");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DALedgerSchema_1_7(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            var result = Status.Success;

            using (LoggerHelper.CreateMethodLogger(Log, nameof(Migrate)))
            {
                var context = new Context();
                context.Storage = storage;
                context.CurrentUserCode = C.Code_jcupdate;
                context.Mode = ContextMode.Migration;

                // When no module is found, nothing is set and the migration still reports Success.
                var ledgerModule = LedgerModule.GetLedgerModule(context);

                // if not defined, set default ledger agings
                if (ledgerModule != null)
                {
                    // Seven intervals in steps of 30, from (0, 30) through (150, 180), followed by
                    // a final pair (180, 0).
                    var listDefaultAging = new List<Tuple<int, int>>()
                    {
                        new Tuple<int,int>(0, 30),
                        new Tuple<int,int>(30, 60),
                        new Tuple<int,int>(60, 90),
                        new Tuple<int,int>(90, 120),
                        new Tuple<int,int>(120, 150),
                        new Tuple<int,int>(150, 180),
                        new Tuple<int,int>(180, 0)
                    };

                    // Only a null result counts as unset, so an existing empty list is kept as it
                    // is.
                    if (ledgerModule.GetAccountAgingIntervals() == null)
                    {
                        // The same list instance is passed to both setters.
                        ledgerModule.SetAccountAgingIntervals(listDefaultAging);
                    }

                    if(ledgerModule.GetTECAgingIntervals() == null)
                    {
                        ledgerModule.SetTECAgingIntervals(listDefaultAging);
                    }
                }
            }

            // result is never changed from Success, so this returns Success whatever the module
            // lookup found.
            return result;
        }

        #region Properties
        private Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.LedgerSchema_1_7")); }
        }
        #endregion
    }
}
