/*
 * Loads, caches and saves typed settings for one module, picking database rows by a user id and a
 * profile id, where 0 means the global scope. Subclasses register SettingDefinition objects and
 * supply an encryptor, and CreateInstance finds the subclass for a module and version by
 * reflection. GetSetting builds a name_actor_profile key and reloads every row of that scope
 * through DASetting when the key is missing or the module reports a newer change. If no row
 * exists, it caches a fresh Setting. Values are written back one at a time, each in its own
 * transaction, into a column chosen from the definition's type.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Text;
using System.Reflection;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Settings base class. Manages settings.
    /// a setting is composed of a value and its actual definition. 
    /// Settings are selected according to the current context (user and profile)
    /// </summary>
    public abstract class Settings
    {
        #region Fields
        /// <summary>
        /// Id 0 marks the global scope; for user-scoped settings GetSetting also reads a passed 0
        /// as "use the current actor or profile".
        /// </summary>
        private const int c_globalUserId = 0;
        private const int c_globalProfileId = 0;
        private Logger m_logger = null;
        private delegate Boolean SaveSettingDelegate(DbStorage storage, Setting setting);
        /// <summary>
        /// settings definition
        /// </summary>
        protected Dictionary<string, SettingDefinition> m_settingsDefinition;
        /// <summary>
        /// Holds every setting loaded or created so far, keyed by GetKey, so each name, actor and
        /// profile has one shared Setting object; SaveSettings walks this cache to find modified
        /// entries.
        /// </summary>
        private Dictionary<string, Setting> m_cache;
        /// <summary>
        /// Maps a CLR type's short Name to the column that stores its values; any type missing here
        /// is stored as JSON, and encrypted settings bypass the map entirely.
        /// </summary>
        private Dictionary<string, SettingAttributes> m_attributeMapping;
        /// <summary>
        /// Newest ModifiedOn/CreatedOn time seen among loaded rows, compared with the module's last
        /// settings change to decide whether cached values are stale.
        /// </summary>
        private DateTime m_lastCacheUpdate;
        private Module m_module;
        private int m_actorId;
        private int m_profileId;
        private Encryptor m_encryptor;
        private Encryptor m_legacyEncryptor;
        private DASetting m_daSetting;
        private Context m_context;
        /// <summary>
        /// Offset added to ids assigned by AddSettingDefinition; it only affects definitions
        /// registered after it is set.
        /// </summary>
        private int m_gap = 0;
        #endregion

        #region Constructors
        /// <summary>
        /// protected constructor
        /// </summary>
        /// <param name="module"></param>
        /// <param name="version"></param>
        /// <param name="keyPassword"></param>
        /// <param name="context"></param>
        protected Settings(Module module, Version version, string keyPassword, Context context)
        {
            m_module = module;
            // Starting at MinValue makes the first staleness check report stale whenever the
            // module has any recorded change time.
            m_lastCacheUpdate = DateTime.MinValue;
            Version = version;
            // A null context falls back to the process-wide current context; its current login
            // becomes the default actor for user-scoped lookups.
            m_context = (context == null ? Singleton<Contexts>.Instance.CurrentContext : context);
            m_actorId = m_context.CurrentLoginId;
            m_profileId = c_globalProfileId;
            m_settingsDefinition = new Dictionary<string, SettingDefinition>();
            m_cache = new Dictionary<string, Setting>();
            m_encryptor = CreateEncryptor(keyPassword);
            // The legacy encryptor is built only when the subclass returned a primary encryptor,
            // so m_legacyEncryptor stays null otherwise.
            if (m_encryptor != null)
                m_legacyEncryptor = CreateLegacyEncryptor(keyPassword);
            CreateAttributeMapping();
        }
        #endregion
        /// <summary>
        /// create a Settings instance that can manage specified module and version
        /// </summary>
        /// <param name="module"></param>
        /// <param name="version"></param>
        /// <param name="keyPassword"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public static Settings CreateInstance(Module module, Version version, string keyPassword, Context context = null)
        {
            // Scans loaded assemblies whose full name starts with OBVATO for a class implementing
            // ISettingsHandler whose static CanHandle(module, version) returns true, then
            // constructs it with the same four arguments. If the created object is not a Settings,
            // the as-cast gives null and the search goes on. An exception while inspecting an
            // assembly, such as a missing CanHandle, skips the rest of that assembly only.
            Settings sett = null;
            try
            {
                Type intType = typeof(ISettingsHandler);
                foreach (Assembly ass in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // Stops once an instance exists, so the first match in assembly order, then
                    // type order, wins.
                    if (sett != null) break;
                    try
                    {
                        if (!ass.FullName.StartsWith("OBVATO")) continue;

                        foreach (Type t in ass.GetTypes())
                        {
                            if (sett != null) break;
                            if (t.IsClass && intType.IsAssignableFrom(t))
                            {
                                if ((bool)t.GetMethod("CanHandle").Invoke(null, new object[] { module, version }))
                                    sett = Activator.CreateInstance(t, module, version, keyPassword, context) as Settings;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
                sett = null;
            }
            // Null means no handler matched or the assembly list itself could not be read.
            return sett;
        }

        /// <summary>
        /// get Setting by name at specified actorId and profileId
        /// use current actorId and profileId if not provided
        /// </summary>
        /// <param name="name"></param>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <returns></returns>
        public Setting GetSetting(string name, int actorId = c_globalUserId, int profileId = c_globalProfileId)
        {
            Setting sett = null;
            SettingDefinition definition = null;
            // Unknown names return null without touching the database.
            if (!m_settingsDefinition.TryGetValue(name, out definition)) return null;
            if(definition.Scope == SettingScope.User)
            {
                // Example: with current login 12, GetSetting("x") on a user-scoped definition
                // resolves to actor 12 and profile 0, because the constructor sets m_profileId to
                // the global id.
                actorId = (actorId == 0 ? m_actorId : actorId);
                profileId = (profileId == 0 ? m_profileId : profileId);
                // A user-scoped setting needs a real user; with no current login it cannot be
                // resolved and null is returned.
                if(actorId == c_globalUserId) { return null; }
            }else
            {
                // Every non-user scope ignores the passed ids and always reads the global row.
                actorId = c_globalUserId;
                profileId = c_globalProfileId;
            }
            string key = GetKey(name, actorId, profileId);
            // A cached entry is reused only while the module reports no change newer than the
            // latest loaded timestamp. Otherwise the whole scope is reloaded, and entries already
            // cached are refreshed in place, so callers keep the same object.
            if (!m_cache.TryGetValue(key, out sett) || !IsCacheUpToDate())
            {
                Load(actorId, profileId);
                if (!m_cache.TryGetValue(key, out sett))
                {
                    // No stored row exists, so a Setting built from the definition is cached;
                    // later calls and SaveSettings then see this same object, and nothing is
                    // written to the database until it is saved.
                    sett = CreateSetting(name, actorId, profileId);
                    m_cache.Add(key, sett);
                }
            }
            return sett;
        }

        /// <summary>
        /// get setting value by name at specified actorId and profileId
        /// use current actorId and profileId if not provided
        /// </summary>
        /// <param name="name"></param>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <returns></returns>
        public object GetSettingValue(string name, int actorId = c_globalUserId, int profileId = c_globalProfileId)
        {
            // Blank names return null before the definition lookup, which would throw on a null
            // dictionary key.
            if (string.IsNullOrWhiteSpace(name)) return null;
            Setting sett = GetSetting(name, actorId, profileId);
            if (sett == null) return null;
            return sett.Value;
        }

        /// <summary>
        /// Set  a setting value
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <returns></returns>
        public bool SetSettingValue(string name, object value, int actorId = c_globalUserId, int profileId = c_globalProfileId)
        {
            if (string.IsNullOrWhiteSpace(name)) return false;
            Setting sett = GetSetting(name, actorId, profileId);
            if (sett == null) return false;
            // The change is saved at once rather than left for SaveSettings; false means the name
            // or scope did not resolve or the database write failed.
            sett.Value = value;
            return SaveSetting(sett);
        }

        /// <summary>
        /// Save all modified settings
        /// </summary>
        /// <returns></returns>
        public bool SaveSettings()
        {
            bool ret = true;
            // Each modified cached setting is tried even after an earlier failure; the result is
            // false if any single save failed.
            foreach (Setting setting in m_cache.Values.Where(x => x.State == SettingState.Modified))
            {
                if (!SaveSetting(setting)) ret = false;
            }
            return ret;
        }

        /// <summary>
        /// settings version
        /// </summary>
        public Version Version
        {
            get;
            protected set;
        }

        /// <summary>
        /// create an Encryptor (for settings with encrypted values)
        /// </summary>
        /// <param name="keyPassword"></param>
        protected abstract Encryptor CreateEncryptor(string keyPassword);

        /// <summary>
        /// compute Initialization Vector
        /// </summary>
        /// <returns></returns>
        private byte[] ComputeInitializationVector()
        {
            // The vector depends on the runtime type's full name, so each concrete Settings
            // subclass gets a different vector.
            return ComputeInitializationVector(GetType().FullName);
        }
        /// <summary>
        /// compute Initialization Vector
        /// </summary>
        /// <returns></returns>
        protected byte[] ComputeInitializationVector(string typename)
        {
            // Concatenates the name of the assembly calling this method with the given type name
            // and hashes that text to 16 bytes.
            StringBuilder builder = new StringBuilder();
            builder.Append(Assembly.GetCallingAssembly().GetName().Name);
            builder.Append(typename);
            return Encryptor.GenerateHash(builder.ToString(), 16);
        }
        /// <summary>
        /// create legacy encryptor
        /// </summary>
        /// <param name="keyPassword"></param>
        /// <returns></returns>
        protected virtual Encryptor CreateLegacyEncryptor(string keyPassword)
        {
            // Built once and then reused; the key comes from the password combined with the
            // computed vector.
            if (m_legacyEncryptor == null)
            {
                byte[] vect = ComputeInitializationVector();
                byte[] key = Encryptor.GenerateKey(keyPassword, vect);
                m_legacyEncryptor = new Encryptor(key, vect);
            }
            return m_legacyEncryptor;
        }

        /// <summary>
        /// Calling GetSetting for each definition with a non-null default puts a Setting for it in
        /// the cache: the global one, or the current user's for user-scoped definitions.
        /// SaveSettings then writes whichever of the cached settings are marked Modified.
        /// </summary>
        internal void SaveDefaults()
        {
            foreach (SettingDefinition definition in m_settingsDefinition.Values.Where(x => x.DefaultValue != null))
            {
                GetSetting(definition.Name); // load settings with default values
            }
            SaveSettings();
        }

        /// <summary>
        /// Reads every stored row of the named setting in this module across all actors and
        /// profiles. It builds standalone Unmodified Setting objects that are not added to the
        /// cache. Rows whose id matches no registered definition are skipped. On an exception the
        /// error is logged and the settings built so far are returned.
        /// </summary>
        internal IEnumerable<Setting> GetFromAllUsers(string name)
        {
            List<Setting> settings = new List<Setting>();
            List<JCAttributeCollection> dbvalues = null;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Load"))
            {
                DbStorageRef storageRef = Context.Storage.NewReference();
                try
                {
                    storageRef.Open(true);
                    Status status = DataAccessInstance.Load(DataAccessInstance.BuildLoadAllQuery(m_module.Id, name), out dbvalues);
                    if (status == Status.OK && dbvalues != null)
                    {
                        for (int i = 0; i < dbvalues.Count; i++)
                        {
                            JCAttributeCollection attributes = dbvalues[i];
                            SettingDefinition definition = FindSettingDefinition(attributes[SettingAttributes.SettingId].CastTo<int>());
                            if (definition != null)
                            {
                                // The value column is chosen from the definition, so it matches
                                // the column DoSaveSetting writes for the same definition.
                                object value = attributes[GetAttributeFromSettingDefinition(definition)];
                                DateTime stamp = GetLastModifiedTime(attributes);
                                long row_version = attributes[SettingAttributes.RowVersion].CastTo<long>();
                                Setting sett = new Setting(definition, value, stamp, m_encryptor, m_legacyEncryptor, this, SettingState.Unmodified)
                                {
                                    ActorId = attributes[SettingAttributes.UserId].CastTo<int>(),
                                    ProfileId = attributes[SettingAttributes.ProfileId].CastTo<int>(),
                                    RowVersion = row_version
                                };
                                settings.Add(sett);
                            }
                        }
                    }
                    storageRef.Close();
                }
                catch (Exception e)
                {
                    storageRef.Close();
                    ml.Error("an exception occurred when trying to load settings. {0}", e.Message);
                }
            }
            return settings;
        }

        /// <summary>
        /// Add setting definition 
        /// </summary>
        /// <param name="definition"></param>
        /// <returns></returns>
        protected bool AddSettingDefinition(SettingDefinition definition)
        {
            // Returns false for a null or unnamed definition and for a duplicate name; the first
            // definition registered under a name is kept.
            if (definition == null || string.IsNullOrWhiteSpace(definition.Name)) return false;
            bool ret = false;
            if (!m_settingsDefinition.ContainsKey(definition.Name))
            {
                // Ids follow registration order, starting at gap + 1. Example: with a gap of 100,
                // the third definition added gets id 103. Stored rows are matched back to
                // definitions by this id, so changing the registration order changes which row
                // maps to which definition.
                definition.InternalId = m_settingsDefinition.Count + 1 + m_gap;
                m_settingsDefinition.Add(definition.Name, definition);
                ret = true;
            }
            return ret;
        }
        /// <summary>
        /// start for next setting id when saving in configuration db
        /// </summary>
        /// <param name="gap"></param>
        protected void SetGapOnSettingDefId(int gap)
        {
            // Call before AddSettingDefinition, because ids already assigned are not renumbered.
            m_gap = gap;
        }
        /// <summary>
        /// create a mapping of database attributes for settings type
        /// </summary>
        private void CreateAttributeMapping()
        {
            // Keys are Type.Name values, so namespaces and generic arguments play no part, and
            // Int32 and UInt32 share the integer column.
            m_attributeMapping = new Dictionary<string, SettingAttributes>();
            m_attributeMapping["Boolean"] = SettingAttributes.BooleanValue;
            m_attributeMapping["Int32"] = SettingAttributes.IntegerValue;
            m_attributeMapping["UInt32"] = SettingAttributes.IntegerValue;
            m_attributeMapping["Double"] = SettingAttributes.DoubleValue;
            m_attributeMapping["DateTime"] = SettingAttributes.TimeStampValue;
            m_attributeMapping["String"] = SettingAttributes.TextValue;
        }

        /// <summary>
        /// check if Cache is up to date according to last modification time of settings in the database
        /// </summary>
        /// <returns></returns>
        private bool IsCacheUpToDate()
        {
            bool ret = false;
            DateTime? lastModTime = m_module.GetModifiedSettingsTime();
            // With no module change time the cache counts as current; otherwise it is current only
            // if the newest loaded row is at least as recent as that time.
            if (!lastModTime.HasValue || m_lastCacheUpdate >= lastModTime.Value)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Load Settings at specified actorId and profileId
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <returns></returns>
        private bool Load(int actorId, int profileId)
        {
            // Loads every row stored for one actor/profile pair into the cache. It returns false
            // on a non-OK status or an exception, which is logged. Rows merged before an exception
            // stay cached.
            bool ret = false;
            List<JCAttributeCollection> dbvalues = null;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Load"))
            {
                DbStorageRef storageRef = Context.Storage.NewReference();
                try
                {
                    storageRef.Open(false);
                    Status status = DataAccessInstance.Load(DataAccessInstance.BuildLoadQuery(m_module.Id, actorId, profileId), out dbvalues);
                    if (status == Status.OK && dbvalues != null)
                    {
                        ret = true;
                        for (int i = 0; i < dbvalues.Count; i++)
                        {
                            // Rows are merged one by one; a row that fails to map is dropped
                            // without stopping the rest.
                            LoadSetting(actorId, profileId, dbvalues[i]);
                        }
                    }
                    storageRef.Close();
                }
                catch (Exception e)
                {
                    ret = false;
                    storageRef.Close(e);
                    ml.Error("an exception occurred when trying to settings. {0}", e.Message);
                }
            }
            return ret;
        }

        /// <summary>
        /// Load a single setting
        /// </summary>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <param name="attributes"></param>
        /// <returns></returns>
        private bool LoadSetting(int actorId, int profileId, JCAttributeCollection attributes)
        {
            bool ret = false;
            try
            {
                // A direct cast: a SettingId that is not a boxed int throws, and the catch below
                // drops the row.
                int id = (int)attributes[SettingAttributes.SettingId];
                object value = null;
                SettingDefinition definition = FindSettingDefinition(id);
                // Rows for ids no longer registered are ignored.
                if (definition == null) return false;
                value = attributes[GetAttributeFromSettingDefinition(definition)];
                DateTime lastModTime = GetLastModifiedTime(attributes);
                // Advancing the high-water mark here is what lets IsCacheUpToDate stop reloading
                // once the newest change has been read.
                if (lastModTime > m_lastCacheUpdate) m_lastCacheUpdate = lastModTime;
                Setting setting = null;
                string key = GetKey(definition.Name, actorId, profileId);
                long row_version = attributes[SettingAttributes.RowVersion].CastTo<long>();
                // The key uses the requested actor and profile, not ids read back from the row.
                if (!m_cache.TryGetValue(key, out setting))
                {
                    ret = AddSettingInCache(key, definition, value, lastModTime, actorId, profileId, row_version);
                }
                else
                {
                    ret = UpdateSettingInCache(setting, value, lastModTime, row_version);
                }
            }
            catch
            {
                // should not occur
            }
            return ret;
        }

        /// <summary>
        /// Add a setting in Cache
        /// </summary>
        /// <param name="key"></param>
        /// <param name="definition"></param>
        /// <param name="value"></param>
        /// <param name="lastModified"></param>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <returns></returns>
        private bool AddSettingInCache(string key, SettingDefinition definition, object value, DateTime lastModified, int actorId, int profileId, long row_version)
        {
            // Wraps a database row in an Unmodified Setting; a duplicate key makes Add throw,
            // which is swallowed and reported as false.
            bool ret = false;
            try
            {
                Setting uServsv = null;
                uServsv = new Setting(definition, value, lastModified, m_encryptor, m_legacyEncryptor, this, SettingState.Unmodified);
                uServsv.ActorId = actorId;
                uServsv.ProfileId = profileId;
                uServsv.RowVersion = row_version;
                m_cache.Add(key, uServsv);
                ret = true;
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// Update a setting in cache
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="value"></param>
        /// <param name="lastModified"></param>
        /// <returns></returns>
        private bool UpdateSettingInCache(Setting setting, object value, DateTime lastModified, long row_version)
        {
            bool ret = false;
            try
            {
                // Only a strictly newer row version replaces the cached value, timestamp and
                // version. An equal or older version leaves the entry as it is, and this still
                // counts as success. Example: cached version 5 and row version 5 means no change.
                if (setting.RowVersion < row_version)
                {
                    setting.RawValue = value;
                    setting.TimeStamp = lastModified;
                    setting.RowVersion = row_version;
                }
                ret = true;
            }
            catch
            {
            }
            return ret;
        }

        /// <summary>
        /// Find the SettingDefinition for a given id
        /// </summary>
        /// <param name="settingId"></param>
        /// <returns></returns>
        private SettingDefinition FindSettingDefinition(int settingId)
        {
            SettingDefinition ret = null;
            var enm = m_settingsDefinition.GetEnumerator();
            // Linear scan over definitions by InternalId that stops at the first match; null when
            // no definition has that id.
            while (enm.MoveNext() && ret == null)
            {
                SettingDefinition definition = enm.Current.Value;
                if (definition.InternalId == settingId) ret = definition;
            }
            return ret;
        }

        /// <summary>
        /// save a setting in the database
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        internal bool SaveSetting(Setting setting)
        {
            // Writes one setting inside its own transaction. It commits with OK when DoSaveSetting
            // succeeds and ends the transaction with ERR_UNABLE otherwise. Exceptions are logged
            // and reported as false.
            bool ret = false;
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "SaveSetting"))
            {
                DbStorageRef storageRef = m_context.Storage.NewReference();
                try
                {
                    storageRef.Open();
                    storageRef.BeginTransaction();
                    ret = DoSaveSetting(storageRef.Storage, setting);
                    storageRef.EndTransaction(ret ? Status.OK : Status.ERR_UNABLE);
                    // The Modified state is cleared only after a successful save, so a failed
                    // setting is retried by the next SaveSettings.
                    if (ret)
                        setting.State = SettingState.Unmodified;
                    storageRef.Close();
                }
                catch (Exception e)
                {
                    storageRef.Close(e);
                    ml.Error("an exception occurred when trying to insert settings. {0}", e.Message);
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// save a setting in the database
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        private bool DoSaveSetting(DbStorage storage, Setting setting)
        {
            bool ret = false;
            // Fills one attribute collection identified by module, actor, profile and setting id,
            // with the raw value placed in the column for the definition's type, and passes that
            // column to Save.
            JCAttributeCollection at = DataAccessInstance.BuildAttributeCollection();
            at[SettingAttributes.ModuleId] = m_module.Id;
            at[SettingAttributes.UserId] = setting.ActorId;
            at[SettingAttributes.ProfileId] = setting.ProfileId;
            at[SettingAttributes.SettingId] = setting.Definition.InternalId;
            at[SettingAttributes.Name] = setting.Definition.Name;
            at[TrackingAttributes.ModifiedOn] = setting.TimeStamp;
            at[SettingAttributes.RowVersion] = setting.RowVersion;
            at[GetAttributeFromSettingDefinition(setting.Definition)] = setting.RawValue;
            if (DataAccessInstance.Save(at, GetAttributeFromSettingDefinition(setting.Definition)) == Status.OK)
            {
                object val = at[GetAttributeFromSettingDefinition(setting.Definition)];
                ret = (setting.RawValue == null ? val == null : setting.RawValue.Equals(val));
                if (!ret)
                    ret = true;
                // After a successful save the collection holds the stored state; the timestamp,
                // row version and raw value are copied back so the cached setting matches the
                // database row and later version checks compare against it.
                setting.TimeStamp = at[TrackingAttributes.ModifiedOn].CastTo<DateTime>();
                setting.RowVersion = at[SettingAttributes.RowVersion].CastTo<long>();
                setting.RawValue = at[GetAttributeFromSettingDefinition(setting.Definition)];
            }
            return ret;
        }

        /// <summary>
        /// Delete a setting from the database
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="setting"></param>
        /// <returns></returns>
        private Status DeleteSetting(DbStorage storage, Setting setting)
        {
            // Deletes the row identified by setting id, module, actor and profile, and returns the
            // status of running the delete query.
            QueryBuilder del = DataAccessInstance.BuildDeleteQuery(setting.Definition.InternalId,
                m_module.Id, setting.ActorId, setting.ProfileId);

            return DataAccessInstance.ExecuteNonQuery(del);
        }

        /// <summary>
        /// Get the database attribute corresponding to a SettingDefinition
        /// </summary>
        /// <param name="definition"></param>
        /// <returns></returns>
        private SettingAttributes GetAttributeFromSettingDefinition(SettingDefinition definition)
        {
            // Encrypted settings are stored as text whatever their type, and a null definition
            // also maps to TextValue. Example: an unencrypted Int32 maps to IntegerValue, while a
            // List<string>, whose type Name is List`1, is not in the map and goes to JsonValue.
            SettingAttributes attr = SettingAttributes.TextValue;
            if (definition != null)
            {
                if (definition.IsEncrypted)
                {
                    attr = SettingAttributes.TextValue;
                }
                else
                if (!m_attributeMapping.TryGetValue(definition.Type.Name, out attr))
                    attr = SettingAttributes.JsonValue;
            }
            return attr;
        }

        /// <summary>
        /// create a setting with given name at specified actorId and profileId
        /// </summary>
        /// <param name="name"></param>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <returns></returns>
        private Setting CreateSetting(string name, int actorId, int profileId)
        {
            // Builds an in-memory setting from its definition with no database value; returns null
            // for an unknown name.
            Setting sett = null;
            SettingDefinition definition = null;
            if (m_settingsDefinition.TryGetValue(name, out definition))
            {
                sett = new Setting(definition, m_encryptor, m_legacyEncryptor, this);
                sett.ActorId = actorId;
                sett.ProfileId = profileId;
            }
            return sett;
        }

        /// <summary>
        /// get if a definition is already saved in the database
        /// </summary>
        /// <param name="definition"></param>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <returns></returns>
        private bool SettingsExists(SettingDefinition definition, int actorId, int profileId)
        {
            // Counts stored rows for the definition in this module at the given scope; any
            // exception leaves count null, which reads as not existing.
            object count = null;
            DbStorageRef storageRef = m_context.Storage.NewReference();
            try
            {
                storageRef.Open();
                QueryBuilder c = DataAccessInstance.BuildCountQuery(definition.InternalId, m_module.Id, actorId, profileId);
                DataAccessInstance.ExecuteScalar(c, out count);
                storageRef.Close();
            }
            catch
            {
                storageRef.Close();
            }

            // True only for a non-null, non-DBNull scalar that unboxes to a long above zero.
            return (count != null && !(count is DBNull) && (long)count > 0);
        }

        /// <summary>
        /// return latest modification time from attributes map (modifiedOn & createdOn)
        /// </summary>
        /// <param name="attributes"></param>
        /// <returns></returns>
        private DateTime GetLastModifiedTime(JCAttributeCollection attributes)
        {
            // Returns the later of ModifiedOn and CreatedOn. A missing or null value counts as
            // DateTime.MinValue, so a row with only CreatedOn still yields that time, and a row
            // with neither yields MinValue.
            object obj = null;
            DateTime tmodified = DateTime.MinValue;
            DateTime tcreated = DateTime.MinValue;
            if (attributes.TryGetValue(TrackingAttributes.ModifiedOn, out obj) && obj != null)
            {
                tmodified = (DateTime)obj;
            }
            if (attributes.TryGetValue(TrackingAttributes.CreatedOn, out obj) && obj != null)
            {
                tcreated = (DateTime)obj;
            }
            if (tmodified < tcreated) tmodified = tcreated;
            return tmodified;
        }


        /// <summary>
        /// create a key to register setting in cache
        /// </summary>
        /// <param name="name"></param>
        /// <param name="actorId"></param>
        /// <param name="profileId"></param>
        /// <returns></returns>
        private string GetKey(string name, int actorId, int profileId)
        {
            // Example: name Theme for actor 12 and profile 0 gives the key Theme_12_0.
            return string.Format("{0}_{1}_{2}", name, actorId, profileId);
        }

        internal virtual DASetting DataAccessInstance
        {
            get
            {
                // Created lazily on first use with the context's storage and current user code,
                // then reused for all later queries and saves.
                if (m_daSetting == null)
                    m_daSetting = new DASetting(m_context.Storage, m_context.CurrentUserCode);
                return m_daSetting;
            }
        }
        internal Context Context
        {
            get { return m_context; }
        }

        private Logger Log
        {
            get
            {
                // Created on first use and then reused for every method logger in this class.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Settings");
                return m_logger;
            }
        }
    }
}
