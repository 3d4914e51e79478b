/*
 * Maps business objects to folders laid out as root/classId/id under the instance's document root,
 * and maps such a path back to its object. Path lookups go through ForceDirectories, which creates
 * missing folders unless DisableForceDirectories is set; in that case it reports success without
 * touching the disk. GetBusinessObject picks one of three creators by class id. The context given
 * to the constructor is passed both to the root lookup and to those creators.
 */
using System;
using System.IO;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.Constants;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Services;

namespace OBVATO.Core.Utils
{
    public class JCJaltetroPathBuilder
    {
        Logger m_logger = null;
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.Utils.JaltetroPathBuilder");
                }
                return m_logger;
            }
        }

        public JCJaltetroPathBuilder(Context context = null)
        {
            this.Context = context;
        }

        /// <summary>
        /// When true, ForceDirectories creates nothing and returns true, so callers can get back
        /// paths that do not exist.
        /// </summary>
        public bool DisableForceDirectories { get; set; }

        /// <summary>
        /// Creates boPath and then boPath/folderPath through ForceDirectories, and reports whether
        /// the last of them exists. An empty boPath gives false without touching the disk.
        /// </summary>
        public bool PathExists(string boPath, string folderPath)
        {
            LoggerHelper.EnterMethod(Log, "PathExists");
            bool result = false;
            string checkedPath = boPath;
            if (!string.IsNullOrEmpty(checkedPath))
            {
                if (!Directory.Exists(checkedPath))
                {
                    ForceDirectories(checkedPath);
                }
                if (!string.IsNullOrEmpty(folderPath))
                {
                    checkedPath = Path.Combine(checkedPath, folderPath);
                    ForceDirectories(checkedPath);
                }
                result = Directory.Exists(checkedPath);
            }
            LoggerHelper.LeaveMethod(Log, "PathExists");
            return result;
        }

        public string GetBusinessObjectPath(BusinessObject bo, string subPath = null)
        {
            LoggerHelper.EnterMethod(Log, "GetBusinessObjectPath");
            string path = "";
            if (bo != null)
            {
                path = GetBusinessObjectPath(bo.Id, bo.ClassId, subPath);
            }
            LoggerHelper.LeaveMethod(Log, "GetBusinessObjectPath");
            return path;
        }

        /// <summary>
        /// Class id 0, or a document root that is empty or absent, gives an empty string. Example:
        /// class 12 with id 345 gives root/12/345. If that folder is absent and class 12 has parent
        /// class 10, root/10/345 is used instead without checking that it exists.
        /// </summary>
        public string GetBusinessObjectPath(int id, int classid, string subPath = null)
        {
            LoggerHelper.EnterMethod(Log, "GetBusinessObjectPath");
            string path = "";
            if (classid != 0)
            {
                string basePath = JCPathHelper.GetJcDocumentPathFromContext(Context);
                if (String.IsNullOrEmpty(basePath) || !Directory.Exists(basePath))
                {
                    path = String.Empty;
                }
                else
                {
                    path = Path.Combine(basePath, classid.ToString(), id.ToString());
                    // fix for Action
                    if (!Directory.Exists(path))
                    {
                        int? parentId = ClassIds.GetParentId(classid);
                        if (parentId != null)
                        {
                            path = Path.Combine(basePath, parentId.Value.ToString(), id.ToString());
                        }
                    }
                    // The sub-path is appended before folder creation, so the whole chain is
                    // created in one call.
                    if (!String.IsNullOrWhiteSpace(subPath))
                    {
                        path = Path.Combine(path, subPath);
                    }
                    // A folder that cannot be created turns the result into an empty string rather
                    // than an exception.
                    if (ForceDirectories(path) == false)
                    {
                        path = String.Empty;
                    }
                }
            }
            LoggerHelper.LeaveMethod(Log, "GetBusinessObjectPath");
            return path;
        }

        /// <summary>
        /// Cleans two names and joins them as folder/name. The first pass turns ':', '.' and
        /// carriage return into spaces. The second turns separators, wildcard and shell characters
        /// and any other invalid file-name character into '-'. Each part is then cut to 50
        /// characters and trimmed, so it can end up shorter. Example: "Rep. 3: A/B" becomes "Rep  3
        /// A-B".
        /// </summary>
        public string PathCombineSpecial(string part0, string part1)
        {
            int index = -1;
            char[] invalidChars = new char[]
            {
                ':',
                '.',
                '\r'
            };
            while ((index = part0.IndexOfAny(invalidChars)) >= 0)
            {
                part0 = part0.Replace(part0[index], ' ');
            }
            while ((index = part1.IndexOfAny(invalidChars)) >= 0)
            {
                part1 = part1.Replace(part1[index], ' ');
            }
            invalidChars = "\\/*?\"<>|&".ToArray().Union(Path.GetInvalidFileNameChars()).ToArray();
            while ((index = part0.IndexOfAny(invalidChars)) >= 0)
            {
                part0 = part0.Replace(part0[index], '-');
            }
            while ((index = part1.IndexOfAny(invalidChars)) >= 0)
            {
                part1 = part1.Replace(part1[index], '-');
            }
            if (part0.Length > 50)
            {
                part0 = part0.Substring(0, 50);
            }
            part0 = part0.Trim();
            if (part1.Length > 50)
            {
                part1 = part1.Substring(0, 50);
            }
            part1 = part1.Trim();
            return Path.Combine(part0, part1);
        }

        /// <summary>
        /// Exceptions from creation are logged and give false; a folder that already exists counts
        /// as success.
        /// </summary>
        protected bool ForceDirectories(string path)
        {
            LoggerHelper.EnterMethod(Log, "ForceDirectories");
            bool result = this.DisableForceDirectories;
            if (!result)
            {
                try
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    result = true;
                }
                catch (Exception ex)
                {
                    LoggerHelper.Exception(Log, ex, Logger.Level.ERROR);
                }
            }
            LoggerHelper.LeaveMethod(Log, "ForceDirectories");
            return result;
        }

        public string GetJaltetroDocPath(JaltetroDoc jaltetroDoc)
        {
            // When the object loads, its own Id and ClassId decide the folder; otherwise the ids
            // stored on the document are used.
            BusinessObject objectToGetDir = GetBusinessObject(jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId);
            string jaltetroDocPath = null;
            if (objectToGetDir != null)
            {
                jaltetroDocPath = GetBusinessObjectPath(objectToGetDir);
            }
            else
            {
                jaltetroDocPath = GetBusinessObjectPath(jaltetroDoc.ObjectId, jaltetroDoc.ObjectClassId);
            }
            return jaltetroDocPath;
        }

        /// <summary>
        /// Strips the document root, ignoring case, and reads the next two segments as class id and
        /// id; root/12/345/a.docx gives class 12 and id 345. Paths outside the root or with
        /// non-numeric segments give null.
        /// </summary>
        public BusinessObject GetBusinessObjectFromPath(string path)
        {
            string basePath = JCPathHelper.GetJcDocumentPathFromContext(Context);
            if (path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(basePath.Length);

                string[] parts = path.TrimStart(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
                if (parts.Length >= 2)
                {
                    if (int.TryParse(parts[0], out int boClassId) && int.TryParse(parts[1], out int boId))
                    {
                        return GetBusinessObject(boClassId, boId);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The Actor classes, the six Matter classes and Activity each go to their own creator; any
        /// other class id yields null.
        /// </summary>
        public BusinessObject GetBusinessObject(int classId, int id)
        {
            if (classId == ClassIds.Get(typeof(Actor)) || classId == ClassIds.Get(typeof(MoralActor)) || classId == ClassIds.Get(typeof(PhysicalActor)))
                return Singleton<ActorCreator>.Instance.Create(id, this.Context);
            if (classId == ClassIds.Get(typeof(Matter)) || classId == ClassIds.Get(typeof(CorporateBookMatter)) || classId == ClassIds.Get(typeof(FormMatter)) || classId == ClassIds.Get(typeof(DevMatter)) || classId == ClassIds.Get(typeof(EmployeeMatter)) || classId == ClassIds.Get(typeof(ClientMatter)))
                return Singleton<MatterCreator>.Instance.Create(id, this.Context);
            if (classId == ClassIds.Get(typeof(Activity)))
                return Singleton<ActivityCreator>.Instance.Create(id, this.Context);
            return null;
        }

        private Context Context { get; set; }
    }
}
