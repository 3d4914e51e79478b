/*
 * Declares version 1.10 of the "data_je_avocat" schema, parented to 1.9, whose migration runs the
 * base migration and then links system ids to ledger accounts. For each pair in the map, here 503
 * to account number "503" and 201 to "201", it creates a system account and saves it. The
 * AccountRef of that system account is whatever BTGL.GetAccount returns for the number.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using System.Collections.Generic;

namespace OBVATO.Core.DataObjects
{
    public sealed class Data_JEAvocat_Schema_1_10 : Schema
    {
        public Data_JEAvocat_Schema_1_10() : base("data_je_avocat")
        {
            AddParent(nameof(Data_JEAvocat_Schema_1_9));
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAData_JEAvocat_Schema_1_10(storage);
        }

        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            // The base migration status is returned unless an account link below fails to save;
            // the first failed save stops the migration and returns its status.
            var status = base.Migrate(storage, progress);

            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jctest";
            context.Mode = ContextMode.Migration;

            // Keys become the SystemId of each new system account, and values are the account
            // numbers looked up through BTGL.GetAccount.
            Dictionary<int, string> accountNumbers = new Dictionary<int, string>();
            accountNumbers.Add(503, "503");
            accountNumbers.Add(201, "201");
            foreach (KeyValuePair<int, string> item in accountNumbers)
            {
                // Each pair gets a new SystemAccount object in the migration context, and it is
                // saved before the next pair is handled.
                var saccount = new SystemAccount(context)
                {
                    SystemId = item.Key,
                    AccountRef = BTGL.GetAccount(item.Value, context)
                };
                var saved = saccount.Save();
                if (saved != Status.Success)
                {
                    return saved;
                }
            }

            return status;
        }
    }
}
