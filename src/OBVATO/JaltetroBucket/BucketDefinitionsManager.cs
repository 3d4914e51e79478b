/*
 * Loads bucket definitions from one JSON file and keeps them in a process-wide singleton; each
 * definition describes a storage location and has a key. BucketDefinitionsManager.Initialize binds
 * the singleton to a file through a BucketDefinitionsFile, whose DoRefresh reads that file with
 * BucketDefinitions.Load. Get and IsDefined answer null or false until such a refresh has
 * succeeded. BucketDefinitions deserializes through MetaDataConverter and looks definitions up by
 * key. FileBucketDefinition and S3BucketDefinition are the concrete kinds, each paired with a
 * MetaDataFactoryRegister subclass that builds an empty instance.
 */
using Alphaleonis.Win32.Filesystem;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.JaltetroBucket
{
    public class BucketDefinitionsManager : Singleton<BucketDefinitionsManager>
    {
        #region Members
        /// <summary>
        /// Taken from the result of the last refresh done by Initialize, so it stays false after a
        /// failed load and Get keeps returning null.
        /// </summary>
        private bool m_IsInitialized = false; // lazzy
        private string m_LastFileName;
        private BucketDefinitionsFile m_BucketDefinitionsFile;
        #endregion

        #region Lifetime
        private BucketDefinitionsManager()
        {
        }
        #endregion

        #region public methods
        public void Initialize(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                return;

            // A new file object is built when nothing has loaded yet or the name changed. A repeat
            // call with the same name does nothing after a successful load but retries after a
            // failed one.
            if (!m_IsInitialized || !fileName.Equals(m_LastFileName))
            {
                m_BucketDefinitionsFile = new BucketDefinitionsFile(fileName);
                m_LastFileName = fileName;

                m_IsInitialized = m_BucketDefinitionsFile.Refresh();
            }
        }

        public BucketDefinitions Get()
        {
            if (!m_IsInitialized)
                return null;

            // Each call goes through BucketDefinitionsFile.Get, which refreshes first and returns
            // null when that refresh fails.
            return m_BucketDefinitionsFile.Get();
        }

        public bool IsDefined()
        {
            if (!m_IsInitialized)
                return false;

            BucketDefinitions definitions = Get();
            // True only when more than one definition is listed: a file with a single bucket
            // counts as not defined, as does an empty list.
            return (definitions != null  // should never be the case
                    && definitions.Definitions != null
                    && definitions.Definitions.Count > 1);
        }
        #endregion
    }

    internal class BucketDefinitionsFile : RefreshableObject
    {
        #region Members
        BucketDefinitions m_BucketDefinitions;
        #endregion

        #region Logger
        private Logger m_logger;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("BucketDefinitionsFile");
                return m_logger;
            }
        }
        #endregion

        #region Lifetime
        /// <summary>
        /// Usage with explicit assignment of FileName
        /// </summary>
        public BucketDefinitionsFile() : base()
        {
        }

        /// <summary>
        /// Cache management behaviour
        /// </summary>
        /// <param name="fileName"></param>
        public BucketDefinitionsFile(string fileName) : base(fileName)
        {
            // c_DefaultBucketCheckTimeout is a field initializer, so it already holds 60000 when
            // this body runs.
            CheckTimeout = c_DefaultBucketCheckTimeout;
        }
        #endregion

        #region public methods
        public BucketDefinitions Get()
        {
            if (!Refresh())
                return null;

            return m_BucketDefinitions;
        }
        #endregion

        #region RefreshableObject
        protected override bool DoRefresh()
        {
            bool success = false;
            try
            {
                // A missing file is logged and reported as failure, but any definitions loaded
                // earlier stay in m_BucketDefinitions.
                if (!File.Exists(FileName))
                {
                    Log.Error("{0} does not exists!", FileName);
                    return false;
                }

                BucketDefinitions bucketDefinitions = BucketDefinitions.Load(FileName);
                // A null load keeps the previous definitions, so the result depends on earlier
                // refreshes. If the first load fails the result is false; if a later load fails
                // after a good one, the result is true and the old data is kept.
                if (bucketDefinitions != null)
                {
                    m_BucketDefinitions = bucketDefinitions;
                }
                success = (m_BucketDefinitions != null);
            }
            catch (Exception ex)
            {
                success = false;
                Log.Error(ex);
            }

            return success;
        }

        /// <summary>
        /// 60 * 1000 = 60000, the value given to CheckTimeout by the file-name constructor.
        /// </summary>
        private double c_DefaultBucketCheckTimeout = 60 * 1000;
        #endregion
    }

    public class FileBucketDefinition : BucketDefinition
    {
        #region properties
        public string RootPath { get; set; }
        #endregion
    }

    public class FileBucketDefinitionFactory : MetaDataFactoryRegister<FileBucketDefinition>
    {
        public FileBucketDefinitionFactory() :
            base(
             () => { return new FileBucketDefinition(); }
            )
        { }
    }

    public class BucketDefinitions : BaseMetaData
    {
        #region Logger
        private static Logger m_logger;
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("BucketDefinitions");
                return m_logger;
            }
        }
        #endregion

        #region Lifetime
        public BucketDefinitions()
        {
            // Starts with an empty list so a new instance has a non-null Definitions, though a
            // JSON null can still replace it during deserialization.
            Definitions = new List<BucketDefinition>();
        }


        internal static BucketDefinitions Load(string fileName)
        {
            BucketDefinitions defs = null;

            try
            {
                // Returns null both for a missing file and for any read or parse error, which is
                // logged; callers treat null as a failed load.
                if (!File.Exists(fileName))
                {
                    // Let file = null and return it as is
                    return null;
                }

                string json = File.ReadAllText(fileName);

                defs = JsonConvert.DeserializeObject<BucketDefinitions>(json, new MetaDataConverter());

            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex, Logger.Level.Error);
            }

            return defs;
        }

        public bool Save(string fileName)
        {
            // Returns true only when the write completes; any exception is logged and gives false.
            bool success = false;
            try
            {
                string json = JsonConvert.SerializeObject(this);
                File.WriteAllText(fileName, json);
                success = true;
            }
            catch (Exception ex)
            {
                LoggerHelper.Exception(Log, ex, Logger.Level.Error);
            }
            return success;
        }
        #endregion

        #region properties

        /// <summary>
        /// Kept out of JSON. Returns the first definition whose Key equals key by ordinal string
        /// comparison, or logs an error and returns null when none does.
        /// </summary>
        [JsonIgnore]
        public BucketDefinition this[string key]
        {
            get
            {
                var definition = Definitions.FirstOrDefault(x => x.Key == key);
                if (definition == null)
                    Log.Error("Unkown bucket key {0}. Please check configuration/settings.", key);
                return definition;
            }
        }

        public List<BucketDefinition> Definitions { get; set; }
        #endregion
    }

    public class BucketDefinitionsFactory : MetaDataFactoryRegister<BucketDefinitions>
    {
        public BucketDefinitionsFactory() :
            base(
             () => { return new BucketDefinitions(); }
            )
        { }
    }

    /// <summary>
    /// Definition de bucket 
    ///     Types         : Disk, S3/Cellar, ...
    ///     Emplacement   : On attribut un bucket à un JaltetroDoc en fonction de son lasttime access time
    ///     Plage horaire : Elles nous permettent de déterminer le bucket adéquat.
    /// </summary>
    public abstract class BucketDefinition : BaseMetaData
    {
        protected BucketDefinition()
        {
        }

        public string Key { get; set; }
    }

    public class S3BucketDefinition : BucketDefinition
    {
        #region properties
        public string RootPath { get; set; }

        public string ServiceURL { get; set; }

        [JsonIgnore]
        public string AccessKeyId { get => Unsecure(SecuredAccessKeyId); set => SecuredAccessKeyId = Secure(value); }

        private string Secure(string value)
        {
            return Singleton<CorePasswordEncryptor>.Instance.EncryptPassword(value);
        }

        private string Unsecure(string value)
        {
            return Singleton<CorePasswordEncryptor>.Instance.DecryptPassword(value);
        }

        /// <summary>
        /// Encrypted access key id; this property, not AccessKeyId, is what gets serialized.
        /// </summary>
        public string SecuredAccessKeyId { get; set; }

        [JsonIgnore]
        public string AccessKeySecret { get => Unsecure(SecuredAccessKeySecret); set => SecuredAccessKeySecret = Secure(value); }

        public string SecuredAccessKeySecret { get; set; }

        public string BucketName { get; set; }
        #endregion
    }

    public class S3BucketDefinitionFactory : MetaDataFactoryRegister<S3BucketDefinition> 
    {
        public S3BucketDefinitionFactory() :
            base(
             () => { return new S3BucketDefinition(); }
            )
        { }
    }
}
