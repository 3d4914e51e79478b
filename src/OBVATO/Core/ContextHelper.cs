/*
 * Builds a logged-in, initialized Context over a PostgresDbStorage. It can start from an instance
 * name, an ApplicationConfig file, explicit credentials and host, an existing DbStorage or an
 * existing Context. The file-based overloads load ApplicationConfig, take the database name,
 * credentials, host and port from it, and pass on to the credentials overload, which adds the
 * requested schemas to the descriptor, creates the storage, logs in and initializes. Afterwards
 * they copy the configuration, the password-validation flag and any entity key onto the context.
 * The overloads that build a storage return null unless both login and initialization succeed.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System.IO;
using System.Security;

namespace OBVATO.Core
{
    public static class ContextHelper
    {
        /// <summary>
        /// Turns a database name into the descriptor used for the storage; the caller decides which
        /// descriptor is built.
        /// </summary>
        public delegate DatabaseDescriptor CreateDbDescriptorFunc(string name);

        /// <summary>
        /// Passed as the encryption password when ApplicationConfig.TryConvert reads a legacy file;
        /// it is a mutable static, so whatever value is in place at that moment is the one used.
        /// </summary>
        public static string c_Key = "YOUR_LEGACY_CONFIG_KEY";

        public static Context CreateContextFromInstance(string instance, CreateDbDescriptorFunc createFunc, IJCProgress progress = null, bool allowUpdate = false, params string[] schemas)
        {
            return CreateContextFromInstance(instance, string.Empty, createFunc, progress, allowUpdate, schemas);
        }

        /// <summary>
        /// Looks up the config path with FenmeRoRegistry and returns null if it is empty or the
        /// file is missing. When the new context has no entity key, the instance name becomes the
        /// key and is also saved into the config file, so later calls read it from there.
        /// </summary>
        public static Context CreateContextFromInstance(string instance, string dbName, CreateDbDescriptorFunc createFunc, IJCProgress progress = null, bool allowUpdate = false, params string[] schemas)
        {
            var configPath = FenmeRoRegistry.GetConfigPath(instance, null);
            System.Console.WriteLine(configPath);

            if (!string.IsNullOrEmpty(configPath) && File.Exists(configPath))
            {
                var context = CreateContext(configPath, dbName, createFunc, progress, allowUpdate, schemas);
                if (context != null && string.IsNullOrWhiteSpace(context.GetEntityKey()))
                {
                    context.SetEntityKey(instance);
                    // The file is loaded again into a separate object for saving;
                    // context.Configuration is not the instance changed here.
                    var config = ApplicationConfig.CreateInstance(configPath);
                    config.EntityKey = instance;
                    config.Save();
                }
                return context;
            }
            return null;
        }

        public static Context CreateContext(string configFile, CreateDbDescriptorFunc createFunc, IJCProgress progress = null, bool allowUpdate = false, params string[] schemas)
        {
            return CreateContext(configFile, string.Empty, createFunc, progress, allowUpdate, schemas);
        }

        /// <summary>
        /// An empty dbName falls back to the file's DatabaseName, so passing "" uses the configured
        /// database while "other" overrides it.
        /// </summary>
        public static Context CreateContext(string configFile, string dbName, CreateDbDescriptorFunc createFunc, IJCProgress progress = null, bool allowUpdate = false, params string[] schemas)
        {
            var config = ApplicationConfig.CreateInstance(configFile);
            string name = dbName;
            if (string.IsNullOrEmpty(name))
                name = config.DatabaseName;

            var dbDescriptor = createFunc.Invoke(name);
            // The internal getters supply the decrypted user name and password, and asUser is
            // passed as null.
            var context = CreateContext(config.DbUserName, config.DbPassword.ToSecureString(), null, config.Host, config.Port, dbDescriptor, progress, allowUpdate, schemas);
            if (context != null)
            {
                context.Configuration = config;
                context.ImposePasswordValidation = config.ImposePasswordValidation;
                // Only a non-blank key from the file is applied.
                if (!string.IsNullOrWhiteSpace(config.EntityKey))
                {
                    context.SetEntityKey(config.EntityKey);
                }
            }

            return context;
        }

        /// <summary>
        /// Same as the overload above, except that the caller supplies the descriptor, so the
        /// file's DatabaseName is not used.
        /// </summary>
        public static Context CreateContext(string configFile, DatabaseDescriptor dbdesc, IJCProgress progress = null, bool allowUpdate = false, params string[] schemas)
        {
            var config = ApplicationConfig.CreateInstance(configFile);
            var context = CreateContext(config.DbUserName, config.DbPassword.ToSecureString(), null, config.Host, config.Port, dbdesc, progress, allowUpdate, schemas);
            if (context != null)
            {
                context.Configuration = config;
                context.ImposePasswordValidation = config.ImposePasswordValidation;
                if (!string.IsNullOrWhiteSpace(config.EntityKey))
                {
                    context.SetEntityKey(config.EntityKey);
                }
            }

            return context;
        }

        public static Context CreateContext(string user, SecureString pwd, string asUser, string host, int port, DatabaseDescriptor dbdesc, IJCProgress progress = null, bool allowUpdate = false, params string[] schemas)
        {
            return CreateContext(user, pwd, asUser, host, port, null, dbdesc, progress, allowUpdate, schemas);
        }

        /// <summary>
        /// Schemas are added to the caller's descriptor, skipping null entries. Initialize runs
        /// only when Login succeeds, and the context is returned only when both return true.
        /// </summary>
        public static Context CreateContext(string user, SecureString pwd, string asUser, string host, int port, string applicationName, DatabaseDescriptor dbdesc, IJCProgress progress = null, bool allowUpdate = false, params string[] schemas)
        {
            var context = new Context();
            var initialUser = new User(string.Empty, user, pwd, context);
            initialUser.IsInternal = true;

            if (schemas != null)
            {
                foreach (var schema in schemas)
                {
                    if (schema != null)
                    {
                        dbdesc.AddSchema(schema);
                    }
                }
            }

            var storage = new PostgresDbStorage(dbdesc, host, port);
            storage.ApplicationName = applicationName;
            context.Storage = storage;
            if (storage.Login(initialUser, asUser) && storage.Initialize(progress, allowUpdate))
            {
                return context;
            }
            return null;
        }

        /// <summary>
        /// Logs in with the storage's own user and ignores the login result; only Initialize
        /// decides between the context and null.
        /// </summary>
        public static Context CreateContext(DbStorage storage, IJCProgress progress = null, bool allowUpdate = false)
        {
            var context = new Context();
            context.Storage = storage;
            context.Storage.Login(storage.User, null);
            if (storage.Initialize(progress, allowUpdate))
            {
                return context;
            }
            return null;
        }

        /// <summary>
        /// Reuses the source context's user, connection descriptor and AsUser. It builds a fresh
        /// descriptor for the same database name through dbDescFunc, with the given schemas added.
        /// </summary>
        public static Context CreateContext(Context context, CreateDbDescriptorFunc dbDescFunc, IJCProgress progress = null, bool allowUpdate = false, params string[] schemas)
        {
            var newContext = new Context();
            var initialUser = context.Storage.User;
            var dbDesc = dbDescFunc(context.Storage.DbDescriptor.Name);
            // Sets the flag on the user object taken from the source storage.
            initialUser.IsInternal = true;

            if (schemas != null)
            {
                foreach (var schema in schemas)
                {
                    if (schema != null)
                    {
                        dbDesc.AddSchema(schema);
                    }
                }
            }

            var storage = new PostgresDbStorage(dbDesc, context.Storage.ConnectionDescriptor);

            newContext.Storage = storage;
            if (storage.Login(initialUser, context.Storage.AsUser) && storage.Initialize(progress, allowUpdate))
            {
                return newContext;
            }
            return null;
        }
    }
}
