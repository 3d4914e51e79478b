/*
 * Locates and reads email template files either in a registered bucket or in a local folder. A
 * path with the bucket prefix, or a bucket key plus template name, selects a bucket from the
 * registered definitions and resolves names under <entity>\EmailTemplates\<template>. Any other
 * path becomes the root of a local file bucket, and names are used unchanged. m_IsPathInitialized
 * records the mode, and every lookup passes through GetRelativeName, so callers give bare file
 * names either way.
 */
using OBVATO.Core.Interface;
using OBVATO.JaltetroBucket;
using OBVATO.Utilities;
using System;
using System.IO;

namespace OBVATO.Core.MultiEntities
{
    public class BucketEmailTemplateReader
    {
        /// <summary>
        /// A blank path leaves m_Bucket null, so TemplateExists and FileExists return false and
        /// ReadFile returns null.
        /// </summary>
        public BucketEmailTemplateReader(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return;

            m_Path = path;
            if (m_Path.StartsWith(c_BucketPrefixPath))
            {
                Parse(m_Path);
                InitializeBucket();
                // Bucket mode: file names get the folder parsed from the path as a prefix.
                m_IsPathInitialized = false;
            }
            else
            {
                m_Bucket = new FileBucket(new FileBucketDefinition()
                {
                    Key = c_LocalFileBucketKey,
                    RootPath = m_Path
                });
                m_IsPathInitialized = true;
            }
        }

        public BucketEmailTemplateReader(string bucketKey, string templateName, string entityKey = null)
        {
            if (!Singleton<BucketDefinitionsManager>.Instance.IsDefined())
                return;

            m_BucketKey = bucketKey;
            m_TemplateName = templateName;
            m_EntityKey = entityKey ?? c_Generic;
            // With bucketKey "tpl", templateName "welcome" and no entity key, on Windows this
            // gives "bucket:\tpl\generic\EmailTemplates\welcome", which Parse in the other
            // constructor would split back into the same key, entity and name.
            m_Path = c_BucketPrefixPath + m_BucketKey + "\\" + GetRelativeFolderName();
            InitializeBucket();
        }

        public bool TemplateExists()
        {
            if (m_Bucket == null)
                return false;
            return FileExists("body_fr.html") || FileExists("mail_fr.html");
        }

        public bool FileExists(string fileName)
        {
            if (m_Bucket == null)
                return false;

            var relativeName = GetRelativeName(fileName);
            return m_Bucket.Exists(relativeName);
        }

        public string ReadFile(string name)
        {
            var relativeName = GetRelativeName(name);
            return Read(relativeName);
        }

        public string TemplatePath { get => m_Path; }

        #region Private methods

        private string GetRelativeName(string fileName)
        {
            if (m_IsPathInitialized)
                return fileName;

            return Path.Combine(GetRelativeFolderName(), fileName);
        }

        private string GetRelativeFolderName()
        {
            if (m_IsPathInitialized)
                return string.Empty;
            // Handles an entity key given as empty or blank, which the ?? in the constructor lets
            // through.
            if (string.IsNullOrWhiteSpace(m_EntityKey))
                return Path.Combine(c_Generic, c_EmailTemplatesFolder, m_TemplateName);

            return Path.Combine(m_EntityKey, c_EmailTemplatesFolder, m_TemplateName);
        }

        private string Read(string relativeFileName)
        {
            string content = null;
            try
            {
                // A missing file, a missing bucket or any failure while opening or reading yields
                // null rather than an exception.
                if (!m_Bucket.Exists(relativeFileName))
                {
                    return null;
                }

                using (var st = m_Bucket.OpenRead(relativeFileName))
                {
                    using (var sr = new StreamReader(st))
                    {
                        content = sr.ReadToEnd();
                    }
                }
            }
            catch
            {
            }
            return content;
        }

        void Parse(string path)
        {
            // Example: "bucket:\tpl\acme\EmailTemplates\welcome" splits into five parts; index 1
            // is the bucket key, index 2 the entity key and the last part the template name. Paths
            // with fewer parts leave these fields unset.
            var parts = path.Split(new char[] { '\\' });
            if (parts.Length < 5)
                return;

            m_BucketKey = parts[1];
            m_EntityKey = parts[2];
            m_TemplateName = parts[parts.Length - 1];
        }

        private void InitializeBucket()
        {
            var bds = Singleton<BucketDefinitionsManager>.Instance.Get();
            var bd = bds[m_BucketKey];
            if (bd == null)
                return;

            m_Bucket = Singleton<BucketFactories>.Instance.Create(bd);
        }

        #endregion

        #region private fields

        private IBucket m_Bucket;
        private string m_TemplateName;
        private string m_BucketKey;
        private string m_EntityKey;
        private bool m_IsPathInitialized;
        private string m_Path;

        #endregion

        private const string c_BucketPrefixPath = @"bucket:\";
        private const string c_LocalFileBucketKey = "_local_email_template_";
        private const string c_EmailTemplatesFolder = "EmailTemplates";
        private const string c_Generic = "generic";
    }
}
