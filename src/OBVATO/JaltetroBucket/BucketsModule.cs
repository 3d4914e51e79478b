/*
 * Chooses which storage bucket holds each JaltetroDoc file and moves files between buckets.
 * Interval settings, stored as BucketsInverals through BucketsSettings1_0, map a file's age in
 * days to a bucket key. Bucket definitions come from the BucketDefinitionsManager singleton, and
 * BucketFactories turns them into IBucket objects. GetRelativeFileName gives a document's path
 * inside any bucket, and GetBucket finds which bucket actually holds the file. Transfert copies
 * the file, records the new bucket key on the document or version, then deletes the source copy.
 */
using Alphaleonis.Win32.Filesystem;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Interface;
using OBVATO.Core.SearchProvider.Filter;
using OBVATO.Core.SearchProvider.ResultHandler;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.JaltetroBucket
{
    public class BucketsModule : Module
    {
        #region Consts and fields

        public const string c_ModuleName = "Buckets";

        private const string c_SettingVersion = "1.0";
        private const string c_SettingKey = "";  // default as not encrypted
        private const string c_BucketsModuleInstanceName = "BucketsModuleInstance";

        private string m_ActiveBucketKey;

        private Logger m_logger = null;

        #endregion

        #region Lifetime

        public BucketsModule(Module module)
            : base(module, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
        }

        public BucketsModule(Context context)
            : base(context, c_ModuleName, new Version(c_SettingVersion), c_SettingKey)
        {
            
        }
        #endregion

        #region Singleton model
        /// <summary>
        /// A null context falls back to the current one. The module is cached in the context and
        /// built on first request, or null is returned if Initialize fails.
        /// </summary>
        public static BucketsModule GetModule(Context coreContext)
        {
            if (coreContext == null)
                coreContext = Singleton<Contexts>.Instance.CurrentContext;

            if (coreContext != null)
            {
                BucketsModule module = coreContext[c_BucketsModuleInstanceName] as BucketsModule;
                if (module == null)
                {
                    module = CreateModule(coreContext);
                }
                return module;
            }
            return null;
        }

        public static void SetModule(Context coreContext, BucketsModule module)
        {
            coreContext[c_BucketsModuleInstanceName] = module;
        }

        private static BucketsModule CreateModule(Context coreContext)
        {
            BucketsModule module = new BucketsModule(coreContext);
            if (module.Initialize())
                coreContext[c_BucketsModuleInstanceName] = module;
            else
                module = null;
            return module;
        }

        #endregion

        #region public methodes

        public bool IsBucketDefined()
        {
            if (!Singleton<BucketDefinitionsManager>.Instance.IsDefined())
                return false;


            BucketsInverals intervals = GetIntervals();
            // Requires more than one bucket definition and an interval set that does not hold
            // exactly one entry. The single interval from CreateDefault therefore gives false on
            // its own.
            if (intervals == null || intervals.Intervals == null || intervals.Intervals.Count == 1) return false;

            return true;
        }

        /// <summary>
        /// En fonction de l'interval temporel retourne le Bucket
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public IBucket GetBucketFromDate(DateTime date)
        {
            BucketsInverals intervals = GetIntervals();
            if (intervals == null) return null;

            // Age in whole days between date and today, both taken at midnight. A date 45 days
            // back gives 45; a future date gives a negative count.
            Double numOfDays = Convert.ToInt32((DateTime.Today - date.Date).TotalDays);

            string key = null;
            // Intervals are tried in dictionary enumeration order and the first match wins. With
            // low 0–31, med 31–61 and high 61–0, an age of 45 stops at med. If nothing matches,
            // key keeps the last entry enumerated.
            foreach (KeyValuePair<string, Interval> pair in intervals.Intervals)
            {
                key = pair.Key;
                if (pair.Value.Matches((int)numOfDays))
                    break;
            }
            // The key is resolved to a definition and then to an IBucket. An unknown key makes the
            // indexer log an error and return null, and Create returns null for a null definition.
            return Singleton<BucketFactories>.Instance.Create(Singleton<BucketDefinitionsManager>.Instance.Get()[key]);
        }

        public string GetActiveBucketKey()
        {
            // Le dernier jaltetro doc enregistré l'est forcément dans le bucket active.
            // All new jaltetro docs and new jaltetro doc versions are stored in active bucket
            // as defined by GetIntervals().

            if (m_ActiveBucketKey == null)
            {
                // The key is computed once per module instance and then reused; SetIntervals does
                // not reset it. Missing intervals return null without caching, so a later call
                // tries again.
                BucketsInverals intervals = GetIntervals();
                if (intervals == null)
                {
                    m_ActiveBucketKey = null;
                    return null;
                }

                string key = null;
                foreach (KeyValuePair<string, Interval> pair in intervals.Intervals)
                {
                    key = pair.Key;
                    // The active bucket is the one whose interval contains age 0, which is where
                    // new files are stored. If no interval does, the last enumerated key is used.
                    if (pair.Value.Matches(0))
                        break;
                }

                m_ActiveBucketKey = key;
            }

            return m_ActiveBucketKey;
        }

        public BucketsInverals GetIntervals()
        {
            // Converts the stored setting to BucketsInverals; the default registered in
            // BucketsSettings1_0 can itself be null.
            return Settings.GetSettingValue(BucketsSettings1_0.c_BucketsIntervals).CastTo<BucketsInverals>();
        }

        public void SetIntervals(BucketsInverals bucketsInverals)
        {
            Settings.SetSettingValue(BucketsSettings1_0.c_BucketsIntervals, bucketsInverals);
        }

        public bool Transfert(JaltetroDoc jaltetroDoc, JaltetroDocVersion jaltetroDocVersion = null)
        {
            // A missing LastAccess becomes DateTime.MinValue, which gives a very large age. That
            // age lands in an open-ended interval (End 0), or in the last entry if no interval is
            // open-ended.
            IBucket destBucket = GetBucketFromDate(jaltetroDoc.LastAccess.GetValueOrDefault());
            return Transfert(jaltetroDoc, destBucket, jaltetroDocVersion);
        }

        public bool TransfertToActive(JaltetroDoc jaltetroDoc, JaltetroDocVersion jaltetroDocVersion = null)
        {
            // The destination is the bucket for the active key; if Create returns null there, the
            // overload below returns false.
            return Transfert(jaltetroDoc, Singleton<BucketFactories>.Instance.Create(Singleton<BucketDefinitionsManager>.Instance.Get()[GetActiveBucketKey()]), jaltetroDocVersion);
        }

        public bool Transfert(JaltetroDoc jaltetroDoc, IBucket destinationBucket, JaltetroDocVersion jaltetroDocVersion = null)
        {
            if (destinationBucket == null) return false;
            IBucket sourceBucket = GetBucket(jaltetroDoc, jaltetroDocVersion);
            if (sourceBucket == null) return false;

            // If the file is already in the destination bucket, nothing is copied and the call
            // counts as success.
            if (destinationBucket.Key.Equals(sourceBucket.Key))
                return true;

            string relativeFileName = GetRelativeFileName(jaltetroDoc, jaltetroDocVersion);
            // Copying comes first, so the file exists in both buckets until the record has been
            // saved with the destination key.
            if (!sourceBucket.CopyToBucket(relativeFileName, destinationBucket))
            {
                Log.Error("Unable to transfer {0} from bucket {1} to {2}", relativeFileName, sourceBucket.Key, destinationBucket.Key);
                return false;
            }

            if (jaltetroDocVersion != null)
            {
                jaltetroDocVersion.BucketKey = destinationBucket.Key;
                // If saving the new key fails, the destination copy is deleted. The stored record
                // still names the source bucket, which still holds the file.
                if (jaltetroDocVersion.Save() != Status.Success)
                {
                    Log.Error("Unable to save JaltetroDocVersion {0} after transfer from bucket {1} to {2}.", relativeFileName, sourceBucket.Key, destinationBucket.Key);
                    destinationBucket.Delete(relativeFileName);
                    return false;
                }
            }
            else
            {
                // Without a version, the document record itself carries the bucket key.
                jaltetroDoc.BucketKey = destinationBucket.Key;
                if (jaltetroDoc.Save() != Status.Success)
                {
                    Log.Error("Unable to save JaltetroDoc {0} after transfer from bucket {1} to {2}.", relativeFileName, sourceBucket.Key, destinationBucket.Key);
                    destinationBucket.Delete(relativeFileName);
                    return false;
                }
            }

            // The source file is deleted only after the save succeeded. The result of this Delete
            // is not checked, so the method returns true either way.
            sourceBucket.Delete(relativeFileName);
            return true;
        }

        public bool DeleteFromCurrentBucket(JaltetroDoc jaltetroDoc)
        {
            IBucket bucket = GetBucket(jaltetroDoc, null);
            if (bucket == null) return false;

            // Deletes the document-level file from whichever bucket GetBucket found it in, which
            // may differ from the bucket its key names.
            string relativeFileName = GetRelativeFileName(jaltetroDoc);
            return bucket.Delete(relativeFileName);
        }

        public string GetRelativeFileName(JaltetroDoc jaltetroDoc, JaltetroDocVersion version = null)
        {
            /* relative file organization per bucket, JaltetroDoc as a whole in its own folder */

            string relativeRoot = GetRelativeRoot();

            // dossier = classe parent
            int? objectClassId = ClassIds.GetParentId(jaltetroDoc.ObjectClassId);

            // Uses the parent class id when ClassIds.GetParentId returns one, otherwise the
            // document's own class id. For example, root Store, parent class 12, object id 345 and
            // physical key abc are joined by Path.Combine into Store, 12, 345, abc.
            int childObjectClassId = (objectClassId.HasValue) ? Convert.ToInt32(objectClassId) : jaltetroDoc.ObjectClassId;

            // nom du fichier = id
            string physicalKey = (version != null) ? version.PhysicalKey : jaltetroDoc.PhysicalKey;

            return Path.Combine(
                relativeRoot,
                childObjectClassId.ToString(),
                jaltetroDoc.ObjectId.ToString(),
                physicalKey
                );
        }

        public string GetRelativeRoot()
        {
            string jcDocumentPath = JCPathHelper.GetJcDocumentPathFromContext(Context);
            // Only the last segment of the context's document path is kept, so a path ending in
            // Store gives Store.
            return Path.GetFileName(jcDocumentPath);
        }

        public IBucket GetBucket(JaltetroDoc jaltetroDoc, JaltetroDocVersion version = null)
        {
            /* Get bucket attached to the gdedoc, if it does not exists or doesn't contains the document, search in all the buckets */
            string currentBucketKey = StringExtensions.Coalesce(version?.BucketKey, jaltetroDoc.BucketKey, GetActiveBucketKey());
            // Reached when the version key, the document key and the active key are all null,
            // empty or whitespace.
            if (string.IsNullOrWhiteSpace(currentBucketKey))
            {
                Log.Error("Undefined bucket key {0}. Please check configuration/settings.", currentBucketKey);
                return null;
            }

            IBucket bucket = Singleton<BucketFactories>.Instance.Create(Singleton<BucketDefinitionsManager>.Instance.Get()[currentBucketKey]);
            string relativeFileName = GetRelativeFileName(jaltetroDoc, version);

            // If the expected bucket cannot be created or lacks the file, every other definition
            // is probed in list order and the first bucket holding the file is used. If none holds
            // it, the original bucket, possibly null, is returned.
            if (bucket == null || !bucket.Exists(relativeFileName))
            {
                foreach (var bucketDefinition in Singleton<BucketDefinitionsManager>.Instance.Get().Definitions.Where(x => !x.Key.Equals(currentBucketKey)))
                {
                    IBucket destinationBucket = Singleton<BucketFactories>.Instance.Create(bucketDefinition);
                    if (destinationBucket.Exists(relativeFileName))
                    {
                        bucket = destinationBucket;
                        break;
                    }
                }
            }

            return bucket;
        }

        public bool CopyToLocal(JaltetroDoc jaltetroDoc, string localFile)
        {
            IBucket bucket = GetBucket(jaltetroDoc);
            if (bucket == null) return false;

            // Copies the document-level file to localFile, even when a version file exists.
            string relativeFileName = GetRelativeFileName(jaltetroDoc);
            return bucket.CopyToLocal(relativeFileName, localFile);
        }
        #endregion

        #region private properties

        private Logger Log
        {
            get
            {
                // The logger is fetched once by name and kept for later calls.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.JaltetroBucket.BucketsModule");

                return m_logger;
            }
        }
        #endregion
    }



    #region ModuleSettings
    public class BucketsSettings : Settings
    {
        public BucketsSettings(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
        }

        /// <summary>
        /// Supplies no encryptor for the bucket settings.
        /// </summary>
        protected override Encryptor CreateEncryptor(string keyPassword)
        {
            return null;
        }

    }

    public class BucketsSettings1_0 : BucketsSettings, ISettingsHandler
    {
        #region Settings

        public const string c_version = "1.0";
        public const string c_BucketsIntervals = "BucketsIntervals";

        #endregion

        #region Lifetime
        public BucketsSettings1_0(Module module, Version version, string keyPassword, Context context = null)
            : base(module, version, keyPassword, context)
        {
            // The default intervals come from CreateDefault, which reads BucketDefinitionsManager.
            // The manager must be initialized before this runs, or the default is null. Otherwise
            // the default is one interval 0–0, which matches every age, for the first definition's
            // key.
            AddSettingDefinition(new SettingDefinition(c_BucketsIntervals, typeof(BucketsInverals), false, SettingScope.Application, BucketsInverals.CreateDefault(context)));
        }
        #endregion

        #region ISettingsHandler
        public static bool CanHandle(Module module, Version settingsVersion)
        {
            bool handled = false;
            // Accepts the module name Buckets together with a version whose string form is exactly
            // 1.0, so 1.0.0 is rejected.
            if (   module.Name.Equals(BucketsModule.c_ModuleName)
                && settingsVersion.ToString().Equals(c_version) )
            {
                handled = true;
            }
            return handled;
        }
        #endregion
    }
    #endregion 
}
