/*
 * Manages documents attached to business objects such as matters, actors and activities: search
 * and report queries, creating and copying docs whose files are stored under GUID names, versions,
 * permanent or recoverable deletion, recovery, zip export, checkout locks and index rebuilds.
 * Query methods combine search words, filters and extra criteria into one Criteria and pass it to
 * a collection or report. Writing methods first save the row as WEBUPLOADING, then write the
 * physical file, then save again with the final virtual type, removing the file or the row when a
 * later step fails. A shared static lock serialises each name-conflict check with the save that
 * follows it.
 */
using Ionic.Zip;
using OBVATO.Classes;
using OBVATO.Core.Audit;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.JaltetroBucket;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// Every member is static, so the class keeps no per-instance state. Its only shared state is
    /// the creation lock, the lazily created logger and the cached list of deleted virtual types.
    /// </summary>
    public class BTJaltetro
    {    
        /// <summary>
        /// These are the values stored in a doc's VirtualType. During upload a doc goes from
        /// WEBUPLOADING to its final type, usually WEB. GetOrCreateFromPhysical looks for PHYSICAL
        /// rows, and name-conflict checks only consider WEB and WEBUPLOADING rows.
        /// </summary>
        public const string c_VirtualPhysical = "PHYSICAL";
        public const string c_VirtualWall = "WALL";
        public const string c_VirtualWeb = "WEBSHARED";
        public const string c_VirtualToBeUploaded = "TOBEUPLOADED";
        public const string c_VirtualWaitingUpload = "WAITINGUPLOAD";
        public const string c_VirtualUploading = "UPLOADING";
        public const string c_VirtualUploaded = "UPLOADED";        
        /// <summary>
        /// WEB is the default virtual type for created and updated docs. It is also one of the
        /// recoverable types, so deleting a WEB doc with the licence flag set keeps it as
        /// DELETED_WEB.
        /// </summary>
        public const string c_Web = "WEB";
        public const string c_WebUploading = "WEBUPLOADING";
        public const string c_WebMinuteBook = "WEB-MINUTEBOOK";
        public const string c_WebBriefCase = "WEB-BRIEFCASE";
        /// <summary>
        /// This prefix is added to VirtualType when a doc is deleted for recovery. Recover removes
        /// it by length, so the restored type is whatever follows the first eight characters.
        /// </summary>
        public const string c_DeletedPrefix = "DELETED_";        
        public const string c_VirtualTypeGuide = "GUIDE";
        /// <summary>
        /// A doc of this type groups other docs through their VDRId. Folders for its members are
        /// owned by the VDR doc rather than by the business object, and zip export turns it into a
        /// nested archive of its members.
        /// </summary>
        public const string c_VDR = "VDR";

        /// <summary>
        /// Only docs whose VirtualType is in this list can be deleted for recovery.
        /// GetDeletedVirtualTypes builds the DELETED_ variants from it, so adding a type here makes
        /// it both recoverable and recognisable as deleted.
        /// </summary>
        private static string[] s_RecoverableVirtualTypes = new string[] { c_Web, c_VirtualWeb, c_WebMinuteBook, c_WebBriefCase };
        /// <summary>
        /// The number of years taken off LastAccess on delete-for-recovery and added back by
        /// Recover. The same constant is also passed to FileHelper.DeleteOrRetrySync when a local
        /// file is deleted.
        /// </summary>
        private const int c_DeletedLastAccessOffset = 10;
        /// <summary>
        /// Upper bound on the attempts, each with a fresh GUID name, in SavePhysicalFile and
        /// CopyPhysicalFile. Only an IOException leads to another attempt.
        /// </summary>
        private const int c_JaltetroDocCreationMaxTries = 7;

        static object m_ClassificationFolderLock = new object();
        /// <summary>
        /// Held around each check for an existing name and the save that follows it in
        /// CreateJALTETRODoc, CopyJALTETRODoc and Recover, and around the lookup in
        /// JaltetroDocFileExists. It is a monitor on a static object, so it only orders callers
        /// within this process.
        /// </summary>
        static object m_JaltetroDocCreationLock = new object();
        private static Logger m_logger = null;
        /// <summary>
        /// The logger is fetched by name on first access and then reused for the life of the
        /// process.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("BTJaltetro");
                }
                return m_logger;
            }
        }
        

        #region user

        /// <summary>
        /// Returns the values of idAttribute for the indexed docs that match the combined criteria,
        /// in the order given by sortDescriptor. The search words go both to the collection
        /// constructor and into the criteria built by BuildCriteria.
        /// </summary>
        public static List<int> SearchJaltetroDocIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum idAttribute = null)
        {
            IndexedJaltetroDocCollection col = new IndexedJaltetroDocCollection(context, searchWords);
            var crit = BuildCriteria(IndexedJaltetroEntity.Doc, searchWords, filters, additionalCriteria);
            col.SortDescriptor = sortDescriptor;
            return col.GetIds(idAttribute, crit, false);
        }

        /// <summary>
        /// Uses the same criteria as SearchJaltetroDocs, so for the same inputs a total computed
        /// here agrees with what the search pages through.
        /// </summary>
        public static long CountJaltetroDocs(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            IndexedJaltetroDocCollection col = new IndexedJaltetroDocCollection(context, searchWords);
            var crit = BuildCriteria(IndexedJaltetroEntity.Doc, searchWords, filters, additionalCriteria);
            return col.QueryCount(crit);
        }

        /// <param name="limit">bound limit: limit = 0 means limit undefined</param>
        public static IndexedJaltetroDocCollection SearchJaltetroDocs(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, uint limit = 0, uint offset = 0)
        {
            // With attributes, only those columns are queried; without them, full objects are
            // loaded. Any status other than Success turns the result into null, so callers must
            // check for null and cannot rely on getting an empty collection.
            IndexedJaltetroDocCollection col = new IndexedJaltetroDocCollection(context, searchWords);
            var crit = BuildCriteria(IndexedJaltetroEntity.Doc, searchWords, filters, additionalCriteria);            
            col.SortDescriptor = sortDescriptor;            

            Status st = Status.Success;
            if (attributes != null)
            {
                st = col.Query(attributes, crit, offset: offset, limit: limit);
            }
            else
            {
                st = col.Load(crit, offset: offset, limit: limit);
            }
            if (st != Status.Success)
            {
                col = null;
            }
            return col;
        }

        /// <summary>
        /// Every non-blank word must match, either on the search string or on the matter number.
        /// The result is null when no part applies, so callers should not expect an empty Criteria.
        /// </summary>
        public static Criteria BuildCriteria(IndexedJaltetroEntity entity, string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            // Worked case: the words {"smith", " ", "A12"} give two groups, (search string similar
            // to smith OR matter number like smith) AND (the same for A12). The blank word is
            // filtered out before any group is built.
            Criteria searchCriteria = new Criteria();
            if (searchWords != null)
            {
                foreach (string searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria c = new Criteria();
                    c.Add(new Criterion(entity, StandardIndexedAttributes.SearchString, searchWord, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    c.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    searchCriteria.Add(c, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                searchCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                searchCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            if (!searchCriteria.IsEmpty)
                return searchCriteria;
            else
                return null;
        }

        /// <summary>
        /// The filter set is initialised before it is returned, so callers receive a collection
        /// that is ready to sync or display.
        /// </summary>
        public static IndexedJaltetroDocFilters CreateFilters(Context context)
        {
            IndexedJaltetroDocFilters filters = new IndexedJaltetroDocFilters(context);
            filters.Initialize(true);

            return filters;
        }

        /// <summary>
        /// Refreshes the available filter values against the docs that match the current search.
        /// When syncWithSearchWordsOnly is true, the filters are left out of the criteria, so the
        /// choices of each filter reflect only the search words and the additional criteria, not
        /// the other selected filters. Nothing happens when the user could not have access to
        /// indexed docs at all.
        /// </summary>
        public static void SyncFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(IndexedJaltetroDoc), (int)FeaturePermission.ACCESSIBLE, context))
            {
                DataAccessBase dai = new DAIndexedJaltetroDoc(context.Storage);
                var crit = BTFilter.BuildCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria, IndexedJaltetroEntity.Doc);

                BTFilter.SyncFilters(typeof(IndexedJaltetroDoc), dai, crit, filters, context);
            }
        }

        public static ICriteria GetFolderRoleIdCriteria(Context context)
        {
            // The role restriction is built from the role object links on the JaltetroFolder
            // class, keyed by the JaltetroFolder entity.
            return BTRoleObjectLink.GetRoleObjectLinkPermissionCriteria(
                      context
                    , ClassIds.Get(typeof(JaltetroFolder))
                    , JaltetroEntity.JaltetroFolder);
            
        }

        public static long CountJaltetroDocReport(Context context, JaltetroDocViewType viewType, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            // Uses the same report class and criteria as LoadJaltetroDocReport for the view, so
            // counts and loaded pages agree.
            JaltetroDocBaseReport col = GetReportFromView(viewType, context);

            Criteria searchCriteria = BuildJaltetroDocReportCriteria(context, searchWords, viewType, filters, additionalCriteria);

            return col.QueryCount(searchCriteria);
        }

        public static JaltetroDocBaseReport LoadJaltetroDocReport(Context context, JaltetroDocViewType viewType, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            // This is the report version of SearchJaltetroDocs. The view type chooses the report
            // class, and a Query or Load that fails yields null.
            JaltetroDocBaseReport col = GetReportFromView(viewType, context);

            Criteria searchCriteria = BuildJaltetroDocReportCriteria(context, searchWords, viewType, filters, additionalCriteria);
            col.SortDescriptor = sortDescriptor;

            Status st = Status.Success;
            if (attributes != null)
            {
                st = col.Query(attributes, searchCriteria, offset: offset, limit: limit);
            }
            else
            {
                st = col.Load(searchCriteria, offset: offset, limit: limit);
            }
            if (st != Status.Success)
            {
                col = null;
            }
            return col;
        }

        public static List<int> GetJaltetroDocReportIndexes(Context context, JaltetroDocViewType viewType, ICriteria selectionCriteria, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            // The report's GetIndexes receives the selection and the search criteria after the
            // sort has been applied, so the result depends on sortDescriptor as well as on the
            // filters.
            JaltetroDocBaseReport col = GetReportFromView(viewType, context);

            Criteria searchCriteria = BuildJaltetroDocReportCriteria(context, searchWords, viewType, filters, additionalCriteria);
            col.SortDescriptor = sortDescriptor;

            return col.GetIndexes(selectionCriteria, searchCriteria);
        }

        /// <summary>
        /// Returns null for an empty or null selection. Report queries use a null entity so the Id
        /// resolves against the report.
        /// </summary>
        public static ICriteria GetJaltetroDocSelectionCriteria(int[] selectedIds, bool exclude, bool useReportAttributes = false)
        {
            // With exclude set, the criterion becomes NotIn. For example, ids {3, 5} with exclude
            // match every doc except 3 and 5, and without exclude they match only those two.
            if (selectedIds != null && selectedIds.Length > 0)
            {
                if(useReportAttributes)//attributes for report
                {
                    return new Criterion(null, StandardAttributes.Id, selectedIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In);
                }
                return new Criterion(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, selectedIds, exclude ? Criterion.Operators.NotIn : Criterion.Operators.In);
            }
            return null;
        }

        public static void SyncJaltetroDocReportFilters(Context context, JaltetroDocViewType viewType, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(JaltetroDoc), (int)FeaturePermission.ACCESSIBLE, context))
            {
                // Works like SyncFilters, but against the data access object of the report chosen
                // by viewType and with the view-dependent search criteria.
                JaltetroDocBaseReport reportInstance = BTJaltetro.GetReportFromView(viewType, context);
                Criteria searchCriteria = BuildJaltetroDocReportCriteria(context, searchWords, viewType, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

                BTFilter.SyncFilters(reportInstance.DataAccessInstance, searchCriteria, filters, context);
            }
        }

        public static Criteria BuildJaltetroDocReportCriteria(Context context, string[] searchWords, JaltetroDocViewType viewType, FilterCollection filters, ICriteria additionalCritria)
        {
            // Each non-blank word forms one OR group whose members depend on the view and the
            // user's rights, and the groups are joined with AND. For example, in the Msg view with
            // chat and both activity rights, one word is tried against the search string, matter
            // number, activity description, chat title, subject, sender, To and Cc.
            Criteria searchCriteria = new Criteria();
            if (searchWords != null)
            {
                foreach (string searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria c = new Criteria();
                    c.Add(new Criterion(IndexedJaltetroEntity.Doc, StandardIndexedAttributes.SearchString, searchWord, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    c.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    // Activity descriptions are searched only with both activity permissions, and
                    // only in views that show activities.
                    if ((Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.ActivitiesCRUDFeature, (int)FeaturePermission.ACCESSIBLE, context)) && (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.DocumentInActivityFeature, (int)FeaturePermission.ACCESSIBLE, context)))
                    {
                        if (viewType == JaltetroDocViewType.Activity || viewType == JaltetroDocViewType.All || viewType == JaltetroDocViewType.Msg)
                            c.Add(new Criterion(IndexedDataEntity.Activity, IndexedActivityAttributes.Description, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    }
                    // Chat titles are searched only with the chat right and only in the Chat, All
                    // and Msg views.
                    if (Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.ChatCRUDFeature, (int)FeaturePermission.ACCESSIBLE, context))
                    {
                        if (viewType == JaltetroDocViewType.Chat || viewType == JaltetroDocViewType.All || viewType == JaltetroDocViewType.Msg)
                            c.Add(new Criterion(IndexedDataEntity.Chat, IndexedChatAttributes.TitleObject, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    }
                    // The Msg view also matches on subject, sender and recipients.
                    if (viewType == JaltetroDocViewType.Msg)
                    {
                        c.Add(new Criterion(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.Subject, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                        c.Add(new Criterion(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.Sender, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                        c.Add(new Criterion(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.ToRecipients, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                        c.Add(new Criterion(IndexedJaltetroEntity.JaltetroDocMsg, IndexedJaltetroDocMsgAttributes.CcRecipients, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    }
                    // The Person view also matches the word against actor names.
                    if (viewType == JaltetroDocViewType.Person)
                    {
                        c.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Name, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    }
                    searchCriteria.Add(c, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                searchCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if(additionalCritria != null)
            {
                searchCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            if (!searchCriteria.IsEmpty)
                return searchCriteria;
            else
                return null;
        }

        /// <summary>
        /// Unknown view types fall back to the generic JaltetroDocReport. Chat visibility is limited to
        /// the actors the user can see.
        /// </summary>
        public static JaltetroDocBaseReport GetReportFromView(JaltetroDocViewType viewType, Context context)
        {
            // The Matter and Activity reports are built without ChatRestrictedActorIds. Every
            // other view, including the fallback, receives the list from BTChat.GetVisibleActorIds
            // for all employee views.
            if(viewType == JaltetroDocViewType.Matter)
            {
                return new JaltetroDocMatterReport(context);
            }
            else if (viewType == JaltetroDocViewType.Activity)
            {
                return new JaltetroDocActivityReport(context);
            }
            else if (viewType == JaltetroDocViewType.Chat)
            {
                return new JaltetroDocChatReport(context) { ChatRestrictedActorIds = BTChat.GetVisibleActorIds(context, EmployeeViewType.All) };
            }
            else if (viewType == JaltetroDocViewType.Msg)
            {
                return new JaltetroDocMsgReport(context) { ChatRestrictedActorIds = BTChat.GetVisibleActorIds(context, EmployeeViewType.All) };
            }
            else if (viewType == JaltetroDocViewType.Person)
            {
                return new JaltetroDocPersonReport(context) { ChatRestrictedActorIds = BTChat.GetVisibleActorIds(context, EmployeeViewType.All) };
            }
            else
            {
                return new JaltetroDocReport(context) { ChatRestrictedActorIds = BTChat.GetVisibleActorIds(context, EmployeeViewType.All) };
            }
        }
        #endregion

        #region deleted

        public static long CountJaltetroDocDeletedReport(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            // Counts rows of the deleted-doc report. The search words are matched against the
            // search string of the deleted index and the matter number.
            JaltetroDocDeletedReport col = new JaltetroDocDeletedReport(context);

            Criteria searchCriteria = BuildJaltetroDocDeletedReportCriteria(searchWords, filters, additionalCriteria);

            return col.QueryCount(searchCriteria);
        }

        public static JaltetroDocDeletedReport LoadJaltetroDocDeletedReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            // Uses the same Query/Load split and the same null-on-failure rule as the other report
            // loaders in this class.
            JaltetroDocDeletedReport col = new JaltetroDocDeletedReport(context);

            Criteria searchCriteria = BuildJaltetroDocDeletedReportCriteria(searchWords, filters, additionalCriteria);
            col.SortDescriptor = sortDescriptor;

            Status st = Status.Success;
            if (attributes != null)
            {
                st = col.Query(attributes, searchCriteria, offset: offset, limit: limit);
            }
            else
            {
                st = col.Load(searchCriteria, offset: offset, limit: limit);
            }
            if (st != Status.Success)
            {
                col = null;
            }
            return col;
        }

        public static void SyncJaltetroDocDeletedReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(JaltetroDoc), (int)FeaturePermission.ACCESSIBLE, context))
            {
                // The data access object comes from a new report instance. The as-cast yields null
                // if GetDAInstance returns some other type.
                DataAccessCollector reportInstance = (new JaltetroDocDeletedReport(context).GetDAInstance()) as DAJaltetroDocDeletedReport;
                Criteria searchCriteria = BuildJaltetroDocDeletedReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

                BTFilter.SyncFilters(reportInstance, searchCriteria, filters, context);
            }
        }

        public static Criteria BuildJaltetroDocDeletedReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            // Mirrors BuildCriteria but searches the DocDeleted index entity, so the words are
            // matched against the search strings of deleted docs.
            Criteria searchCriteria = new Criteria();
            if (searchWords != null)
            {
                foreach (string searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria c = new Criteria();
                    c.Add(new Criterion(IndexedJaltetroEntity.DocDeleted, StandardIndexedAttributes.SearchString, searchWord, Criterion.Operators.Similar), Criteria.LogicalOperartors.And);
                    c.Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    searchCriteria.Add(c, Criteria.LogicalOperartors.And);
                }
            }

            if (filters != null)
            {
                searchCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                searchCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            if (!searchCriteria.IsEmpty)
                return searchCriteria;
            else
                return null;
        }
        #endregion

        #region single

        public static bool BOHasDoc(BusinessObject bo, string virtualType = "")
        {
            // Counts docs attached to the object by class id and id. With a virtualType, only
            // virtual docs of that type count, compared without case. A null or empty virtualType
            // counts every doc on the object.
            Criteria crit = new Criteria();
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, bo.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, bo.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);            
            if (!string.IsNullOrEmpty(virtualType))
            {
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.IsVirtual, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);                
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, virtualType, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
            }
            JaltetroDocCollection jaltetroDocs = new JaltetroDocCollection(bo.Context);
            return (jaltetroDocs.QueryCount(crit) > 0);
        }

        /// <summary>
        /// Actors use _Persons/&lt;id&gt;, and other objects use _&lt;classId&gt;. The folder is
        /// created when it is missing, and basePath must already exist.
        /// </summary>
        public static string GetBOWebSharedPath(BusinessObject bo, string basePath)
        {
            // Worked case: an actor with id 42 under a base folder gives base\_Persons\42, and any
            // object of class 7 gives base\_7. Every non-actor object of one class therefore
            // shares one folder.
            if (!Directory.Exists(basePath))
            {
                throw new Exception("Invalid base path : " + basePath);
            }

            if (bo is Actor)
            {
                basePath = Path.Combine(basePath, "_Persons", bo.Id.ToString());
            }
            else
            {
                basePath = Path.Combine(basePath, "_" + bo.ClassId.ToString());
            }

            if (!Directory.Exists(basePath))
            {
                Directory.CreateDirectory(basePath);
            }

            return basePath;
        }

        /// <summary>
        /// Returns the path of the first WEBSHARED doc when its file exists on disk, otherwise an
        /// empty string.
        /// </summary>
        public static string GetBOWebSharedDoc(BusinessObject bo, string basePath)
        {
            // Only the first loaded doc is checked. If its file is missing, the result is empty
            // even when other WEBSHARED docs exist. Once a doc is found, GetBOWebSharedPath runs,
            // so it may create the folder and throws if basePath does not exist.
            Criteria crit = new Criteria();
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, bo.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, bo.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.IsVirtual, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, BTJaltetro.c_VirtualWeb, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);

            JaltetroDocCollection jaltetroDocs = new JaltetroDocCollection(bo.Context);
            jaltetroDocs.Load(crit);

            if (jaltetroDocs.Any())
            {
                var jaltetroDoc = jaltetroDocs.First();

                basePath = BTJaltetro.GetBOWebSharedPath(bo, basePath);
                string fileName = Path.Combine(basePath, jaltetroDoc.PhysicalKey);
                if (File.Exists(fileName))
                {
                    return fileName;
                }
            }           

            return string.Empty;
        }

        /// <summary>
        /// Only WEB, WEBSHARED and VDR docs on this object that are linked to the item are
        /// returned. The result is empty when there are no links.
        /// </summary>
        public static JaltetroDocCollection GetDocsFromClassificationItem(BusinessObject bo, int itemId, ICriteria additionalCriteria = null)
        {
            //first found all link with classification item
            ClassificationItemLinkCollection itemLinkCol = new ClassificationItemLinkCollection(bo.Context);
            // The links are filtered only by the JaltetroDoc class id and the item, so they may
            // point at docs of any object. The second query keeps only the docs attached to bo.
            Criteria crit = new Criteria();
            crit.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(JaltetroDoc)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, itemId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            itemLinkCol.Load(crit);            

            JaltetroDocCollection col = new JaltetroDocCollection(bo.Context);
            if (itemLinkCol.Any())
            {
                //now found all docs from these links
                crit = new Criteria();
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, itemLinkCol.Select(x => x.ObjectId).ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, bo.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, bo.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                // VDR docs are included here, but WEBUPLOADING and PHYSICAL docs are not, so docs
                // whose upload has not finished are left out.
                string[] types = new string[] { c_Web, c_VirtualWeb, c_VDR };
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, types, Criterion.Operators.In), Criteria.LogicalOperartors.And);

                if (additionalCriteria != null)
                {
                    crit.Add(additionalCriteria, Criteria.LogicalOperartors.And);
                }

                col.Load(crit);
            }
            return col;
        }

        /// <summary>
        /// Returns the JaltetroDoc.
        /// We force to return the newer one to avoid interaction with other process or client if we can.
        /// We avoid to fetch the file to check modification as it will be done on any call and we could loose some interest into caching if there is this constaint.       
        /// </summary>
        public static JaltetroDoc RefreshExistingDoc(JaltetroDoc data)
        {
            // A new doc has no id yet, so it is matched by PhysicalKey without case, its virtual
            // flag and type, and its owner. A saved doc is simply reloaded by id. When no row
            // loads, the instance that was passed in is returned unchanged.
            if (data.IsNew)
            {
                JaltetroDoc newData = new JaltetroDoc(data.Context);
                Criteria crit = new Criteria();
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.PhysicalKey, data.PhysicalKey, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.IsVirtual, data.IsVirtual, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, data.VirtualType, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, data.ObjectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, data.ObjectClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

                Status st = newData.Load(crit);
                if (st == Status.Success)
                {
                    return newData;
                }
            }
            else
            {
                JaltetroDoc testData = new JaltetroDoc(data.Id, data.Context);
                Status st = testData.Load();
                if (st == Status.Success)
                {
                    return testData;
                }
            }
            return data;
        }

        public static bool IsValidPhysicalFile(FileInfo info)
        {
            // Hidden and system files are rejected before the name is looked at.
            if (info.Attributes.HasFlag(FileAttributes.Hidden) || info.Attributes.HasFlag(FileAttributes.System))
            {
                return false;
            }

            return IsValidPhysicalFileName(info.FullName);
        }

        /// <summary>
        /// Office lock files ("~$...") and Word temp files ("~....tmp") are rejected. Every other
        /// name is accepted.
        /// </summary>
        public static bool IsValidPhysicalFileName(string fullname)
        {
            // The extension is lower-cased before comparison, so "~$Report.DOCX" is rejected.
            // "~$notes.txt" passes, because the "~$" rule applies only to the listed document and
            // spreadsheet extensions.
            string fileName = Path.GetFileName(fullname);
            string extension = Path.GetExtension(fileName).ToLower();

            if (extension == ".doc" || extension == ".docx" || extension == ".dot" || extension == ".dotx")
            {
                if (fileName.StartsWith("~$"))
                {
                    //Ignore this file, it's Word 2013 temporary file for already open file                    
                    return false;
                }
            }
            if (extension == ".xls" || extension == ".xlsx" || extension == ".xlt" || extension == ".xltx")
            {
                if (fileName.StartsWith("~$"))
                {
                    //Ignore this file, it's Excel temporary file for already open file                    
                    return false;
                }
            }
            if (extension == ".tmp")
            {
                if (fileName.StartsWith("~"))
                {
                    //Ignore this file, it's Word 2013 temporary file for already open file                    
                    return false;
                }
            }

            return true;
        }        

        /// <summary>
        /// Check if an existing file has same name, physical name or jurissauvegarde file filter
        /// </summary>
        public static bool JaltetroDocFileExists(Context context, int jaltetroDocId, int id, int classid, string fileName, JaltetroFolder folder, JaltetroDocSavingMethod savingMethod, int? vdrId, out IEnumerable<IndexedJaltetroDoc> existingDocsInSameFolder)
        {
            // existingDocsInSameFolder stays null when the load fails. Otherwise it wraps the
            // loaded collection, so it is empty rather than null when nothing matches.
            // jaltetroDocId is always passed as an id to exclude, so a doc never conflicts with
            // itself.
            existingDocsInSameFolder = null;
            IndexedJaltetroDocCollection jaltetroDocCol = new IndexedJaltetroDocCollection(context, null);
            string extension = Path.GetExtension(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);

            var crit = GetExistingDocCriteria(jaltetroDocId, id, classid, name, extension, folder, savingMethod, vdrId);

            // The load happens under the creation lock so that it sees docs saved by uploads
            // running at the same time.
            lock (m_JaltetroDocCreationLock)
            {
                if (jaltetroDocCol.Load(crit) == Status.Success)
                {
                    existingDocsInSameFolder = jaltetroDocCol.Cast<IndexedJaltetroDoc>();
                    return (jaltetroDocCol.Count > 0);
                }
            }
            return false;
        }

        public static Status CreateJALTETRODoc(out JaltetroDoc createdDoc, Context context, int id, int classid, string fileName, Stream stream, string folder = "", JaltetroDocSavingMethod savingMethod = JaltetroDocSavingMethod.Rename, string virtualType = c_Web,
            DateTime? fileModificationDate = null, string fakeFileName = null, int vdrId = 0, string comments = null, bool doNotCheckObjectId = false)
        {
            // Passes null as the existing file name, so the private overload copies the stream to
            // a new GUID file.
            return CreateJALTETRODoc(out createdDoc, context, id, classid, fileName, stream, folder, savingMethod, virtualType,
                                            fileModificationDate, fakeFileName, null, vdrId, comments, doNotCheckObjectId);
        }

        public static Status CreateJALTETRODoc(out JaltetroDoc createdDoc, Context context, int id, int classid, string fileName, string physicalFile, string folder = "", JaltetroDocSavingMethod savingMethod = JaltetroDocSavingMethod.Rename, string virtualType = c_Web,
            DateTime? fileModificationDate = null, string fakeFileName = null, int vdrId = 0, string comments = null, bool doNotCheckObjectId = false)
        {
            // Passes a null stream, so the private overload adopts physicalFile in place instead
            // of copying it.
            return CreateJALTETRODoc(out createdDoc, context, id, classid, fileName, null, folder, savingMethod, virtualType,
                                            fileModificationDate, fakeFileName, physicalFile, vdrId, comments, doNotCheckObjectId);
        }

        //required paramaters : Context, FileName, Stream, Object.Id, Object.ClassId
        private static Status CreateJALTETRODoc(out JaltetroDoc createdDoc, Context context, int id, int classid, string fileName, Stream stream, string folder = "", JaltetroDocSavingMethod savingMethod = JaltetroDocSavingMethod.Rename, string virtualType = c_Web,
            DateTime? fileModificationDate = null, string fakeFileName = null, string existingFileName = null, int vdrId = 0, string comments = null, bool doNotCheckObjectId = false)
        {
            // createdDoc is assigned only after the transaction returns, from localCreatedDoc, so
            // it stays null on every failure path inside the transaction.
            createdDoc = null;
            // Either a stream or an existing file path is required. A zero object id is accepted
            // only when doNotCheckObjectId is set.
            Preconditions p = Preconditions.Create()
                    .Requires(stream != null || !string.IsNullOrWhiteSpace(existingFileName), "stream or existingFileName argument must be defined.")
                    .Requires(classid != 0, "classid cannot be equal to 0")
                    .Requires(doNotCheckObjectId || id != 0, "id cannot be equals to 0");
            // Invalid arguments are logged with the entity key and the failed rules, and are
            // reported as InvalidArguments without an exception.
            if (!p.CheckNoThrowException())
            {
                Log.Error("CreateJALTETRODoc: invalid arguments when creating " + fileName + " on entity key " + context.GetEntityKey().Coalesce("undefined") + Environment.NewLine + p.GetMessage());
                return Status.InvalidArguments;
            }

            // The class id of a matter is resolved to its concrete subclass, so documents and
            // folders are keyed by the real class. UnauthorizedAccessException from loading the
            // matter is reported as InvalidRight.
            if(classid == ClassIds.Get(typeof(Matter)) && id != 0)
            {
                try
                {
                    var matter = Singleton<MatterCreator>.Instance.Create(id, context);
                    if(matter != null)
                    {
                        classid = matter.ClassId;
                    }
                }
                catch(UnauthorizedAccessException)
                {
                    Log.Error("CreateJALTETRODoc: invalid rights when creating " + fileName + " on entity key " + context.GetEntityKey().Coalesce("undefined"));
                    return Status.InvalidRight;
                }
                catch (Exception ex)
                {
                    // Any other failure while loading the matter is logged and stops the creation
                    // before a transaction is opened.
                    Log.Error(ex);
                    return Status.UnknownError;
                }
            }

            JaltetroDoc localCreatedDoc = null;

            // All work from the folder lookup to the mail metadata sync runs in one storage
            // transaction. Files on disk are outside it, so the failure branches delete written
            // files themselves.
            Status status = context.Storage.Transaction(new DbStorage.MethodInTransaction(() =>
            {
                //folder
                JaltetroFolder jaltetroFolder = null;
                // With no folder name the doc goes to the root. jaltetroFolder stays null, so the
                // conflict check below only considers docs at the root.
                if (!String.IsNullOrEmpty(folder))
                {
                    // Folders that belong to a VDR are owned by the VDR doc, using the JaltetroDoc
                    // class id and vdrId, and not by the business object.
                    if(vdrId != 0)
                    {
                        jaltetroFolder = BTJaltetroFolder.GetOrCreateFolder(context, folder, ClassIds.Get(typeof(JaltetroDoc)), vdrId, true);
                    }
                    else
                    {
                        jaltetroFolder = BTJaltetroFolder.GetOrCreateFolder(context, folder, classid, id, true);
                    }

                    if (jaltetroFolder != null)
                    {
                        // The user must hold a role on the target folder. Otherwise nothing is
                        // written and InvalidRight is returned.
                        if (!BTRoleObjectLink.ValidateCurrentRoles(jaltetroFolder.RoleObjectLinks, context, false))
                        {                            
                            return Status.InvalidRight;
                        }
                    }
                }
                
                // A PHYSICAL row for the same path is reused if one exists, and its id is kept, so
                // the saves below update that row. Otherwise a new unsaved doc is returned.
                JaltetroDoc jaltetroDoc = GetOrCreateFromPhysical(id, classid, fileName, folder, context);
               
                // Sets the name, owner, folder and VDR, and marks the doc WEBUPLOADING. The final
                // virtual type is applied only after the file is on disk.
                InitializeDocForUpload(jaltetroDoc, id, classid, fileName, jaltetroFolder, vdrId);

                Status st = Status.Success;

                //check again
                IndexedJaltetroDocCollection jaltetroDocCol = new IndexedJaltetroDocCollection(context, null);
                string extension = Path.GetExtension(fileName);
                string name = Path.GetFileNameWithoutExtension(fileName);
                // No id is excluded, because a new doc has none yet. A reused PHYSICAL row cannot
                // match, because only WEB and WEBUPLOADING rows are considered.
                ICriteria crit = GetExistingDocCriteria(null, id, classid, name, extension, jaltetroFolder, savingMethod, vdrId);

                bool bIsNewVersion = false;
                
                string oldComment = string.Empty;
                long oldSize = 0;
                JaltetroDoc replacedDoc = null;

                // The lookup for a duplicate name and the first save happen under the same lock.
                // This stops two uploads in this process from both seeing no conflict and ending
                // up with the same name.
                lock (m_JaltetroDocCreationLock)
                {
                    if (jaltetroDocCol.Load(crit) == Status.Success && jaltetroDocCol.Count > 0)
                    {
                        switch (savingMethod)
                        {
                            // Undefined leaves the doc unsaved and the call returns AlreadyExists
                            // after the transaction.
                            case JaltetroDocSavingMethod.Undefined:
                                st = Status.AlreadyExists;
                                break;
                            case JaltetroDocSavingMethod.Rename:
                                // Rename appends the number of matches. If "a.pdf" and "a (1).pdf"
                                // already exist, the new file becomes "a (2).pdf". The matching is
                                // done by GetExistingDocCriteria using LIKE "name (%)ext".
                                jaltetroDoc.Name = name + " (" + jaltetroDocCol.Count.ToString() + ")" + extension;
                                break;
                            case JaltetroDocSavingMethod.Replace:
                                // Replace reuses the existing row. Its old file is deleted once the
                                // new file is saved, and if that deletion fails the result is ObjectInUse.
                                jaltetroDoc = Singleton<JaltetroDocCreator>.Instance.Create(jaltetroDocCol.First().Id, context);
                                // The existing row must not be checked out by another user;
                                // otherwise the call ends with InvalidRight and nothing is saved.
                                if(!CanModifyLock(jaltetroDoc))
                                {
                                    st = Status.InvalidRight;
                                }
                                else
                                {
                                    // replacedDoc is a separate copy that keeps the old
                                    // PhysicalKey. InitializeDocForUpload and the second save
                                    // overwrite the key on jaltetroDoc, and DeletePhysicalFile
                                    // later uses this copy to find the old file.
                                    replacedDoc = new JaltetroDoc(jaltetroDoc.Id, context);
                                    st = replacedDoc.Load();
                                    if (st == Status.Success)
                                    {
                                        // A null folder is passed here, so the reused row keeps
                                        // the folder it already had. That folder matches the
                                        // target, because the conflict criteria included it.
                                        InitializeDocForUpload(jaltetroDoc, id, classid, fileName, null, vdrId);
                                    }
                                }
                                break;
                            case JaltetroDocSavingMethod.NewVersion:
                                // NewVersion also reuses the conflicting row and requires the lock
                                // check. AddVersion must run before the reset so that it records
                                // the current PhysicalKey, size and bucket.
                                jaltetroDoc = Singleton<JaltetroDocCreator>.Instance.Create(jaltetroDocCol.First().Id, context);
                                if (!CanModifyLock(jaltetroDoc))
                                {
                                    st = Status.InvalidRight;
                                }
                                else 
                                {
                                    // The current file is stored as a version row before the doc
                                    // is reset to take the new upload.
                                    st = AddVersion(jaltetroDoc, comments);
                                    if (st == Status.Success)
                                    {
                                        InitializeDocForUpload(jaltetroDoc, id, classid, fileName, null, vdrId);
                                    }
                                }                                    
                                break;
                        }
                        // This flag is set for every conflict, including Rename and Undefined. The
                        // logging below checks savingMethod as well.
                        bIsNewVersion = true;
                    }

                    if (st == Status.Success)
                    {
                        //save the eventual new version comment before
                        jaltetroDoc.Classifications.DisableObligatoryRule = true;
                        // The previous comment and size are kept so that the audit log can record
                        // old and new values after the new file is saved.
                        oldComment = jaltetroDoc.Comments;
                        oldSize = jaltetroDoc.Size;
                        jaltetroDoc.Comments = comments;
                        // This first save gives the doc an id and the WEBUPLOADING state before
                        // any file is written. It happens inside the lock, so a concurrent Rename
                        // in this process counts this row.
                        st = jaltetroDoc.Save();
                    }
                }

                if (st == Status.Success)
                {
                    // There are two sources. A stream is copied to a new GUID file or to the fake
                    // path, and an existing file is adopted as it is. If the stream is null and
                    // the file no longer exists, neither branch runs and the row is deleted below.
                    string realFile = null;
                    string realFileName = null;
                    bool bIsError = false;

                    if (stream != null)
                    {
                        bIsError = SavePhysicalFile(jaltetroDoc, stream, fakeFileName, out realFile, out realFileName);
                    }
                    else if(!string.IsNullOrWhiteSpace(existingFileName) && File.Exists(existingFileName))
                    {                        
                        realFile = existingFileName;
                        realFileName = System.IO.Path.GetFileName(existingFileName);
                        // An existing file is used in place without copying, so its own name
                        // becomes the PhysicalKey.
                        bIsError = true;
                    }                        
                        
                    // The name bIsError is misleading: a true value means a physical file is
                    // available. A stream copied successfully, or an existing file on disk, both
                    // lead to this branch.
                    if (bIsError)
                    {
                        // Applies the final virtual type and takes size, creation time,
                        // modification time and PhysicalKey from the file. An explicit
                        // fileModificationDate overrides the file's write time.
                        IntializeDocUploaded(jaltetroDoc, realFile, realFileName, virtualType, fileModificationDate);
                        jaltetroDoc.Classifications.DisableObligatoryRule = true;
                        // Before the second save, the bucket key is set in multi-database setups
                        // and LastAccess is set from the file's modification time.
                        SetActiveBucket(jaltetroDoc);
                        st = jaltetroDoc.Save();
                        // For Replace, the old file is removed only after the row points to the
                        // new file. If that removal fails, the status becomes ObjectInUse and the
                        // else branch below deletes the new file.
                        if (st == Status.Success && replacedDoc != null && !DeletePhysicalFile(replacedDoc))
                        {
                            st = Status.ObjectInUse;
                        }
                        if (st == Status.Success)
                        {
                            localCreatedDoc = jaltetroDoc;
                            //ok we save the version with new name, git it's a replacement operation... so add a line to log
                            if (bIsNewVersion)
                            {
                                // Rename and Undefined conflicts also set bIsNewVersion, so this
                                // test limits audit entries to NewVersion and Replace.
                                if ((savingMethod == JaltetroDocSavingMethod.NewVersion) || (savingMethod == JaltetroDocSavingMethod.Replace))
                                {
                                    var logDetails = new List<BOLoggingDetailData>();
                                    //Log Comment modification 
                                    if(jaltetroDoc.Comments != oldComment)
                                    {
                                        BOLoggingDetailData detailComment = new BOLoggingDetailData();
                                        detailComment.ObjectClassId = ClassIds.Get(typeof(JaltetroDoc));
                                        detailComment.Object = jaltetroDoc;
                                        detailComment.OldValue = string.IsNullOrWhiteSpace(oldComment) ? null : oldComment;
                                        detailComment.NewValue = string.IsNullOrWhiteSpace(jaltetroDoc.Comments) ? null : jaltetroDoc.Comments;
                                        detailComment.PropertyId = (int)JaltetroDocAttributes.Comments;
                                        detailComment.PropertyName = "Comment";
                                        detailComment.Action = LoggingActions.GenericUpdate;
                                        logDetails.Add(detailComment);
                                    }
                                    // A size change is logged as text, for example an old value of
                                    // 1024 and a new value of 2048.
                                    if(jaltetroDoc.Size != oldSize)
                                    {
                                        BOLoggingDetailData detailSize = new BOLoggingDetailData();
                                        detailSize.ObjectClassId = ClassIds.Get(typeof(JaltetroDoc));
                                        detailSize.Object = jaltetroDoc;
                                        detailSize.OldValue = oldSize.ToString();
                                        detailSize.NewValue = jaltetroDoc.Size.ToString();
                                        detailSize.PropertyId = (int)JaltetroDocAttributes.Size;
                                        detailSize.PropertyName = "Size";
                                        detailSize.Action = LoggingActions.GenericUpdate;
                                        logDetails.Add(detailSize);
                                    }
                                    var logAction = LoggingActions.GenericUpdate; //Generic update
                                    if(savingMethod == JaltetroDocSavingMethod.NewVersion)
                                    {
                                        logAction = LoggingActions.JaltetroDocUploadNewVersion;
                                    }
                                    else if (savingMethod == JaltetroDocSavingMethod.Replace)
                                    {
                                        logAction = LoggingActions.JaltetroDocReplaced;
                                    }
                                    // The detail list can be empty when neither the comment nor
                                    // the size changed. The action is still logged against the
                                    // owner object of the doc.
                                    BTBusinessObjectLogging.LogAction(logAction, jaltetroDoc, logDetails, jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId);
                                }
                            }

                            //code for msg - as this code is longer than vs can omptimize normal thumbnail
                            string docExtension = Path.GetExtension(jaltetroDoc.Name);
                            // For .msg and .eml files, mail metadata is synced from the stored
                            // file. SentOn fills UserDefinedDate only when the user has not set
                            // one.
                            if (docExtension.Equals(".msg", StringComparison.OrdinalIgnoreCase) && File.Exists(realFile) && File.Exists(realFile))
                            {
                                // The .msg data is parsed from the stored file, because the copy
                                // has already read the upload stream. An existing mail metadata
                                // row for this doc id is reused; otherwise a new one is created
                                // that carries the doc id.
                                IndexedJaltetroDocMsg jaltetroMsg = Singleton<IndexedJaltetroDocMsgCreator>.Instance.Create(jaltetroDoc.Id, context) ?? new IndexedJaltetroDocMsg(0, context) { Id = jaltetroDoc.Id };
                                using (FileStream fs = File.OpenRead(realFile))
                                {
                                    if (jaltetroMsg.SyncMsg(fs))
                                    {                                        
                                        jaltetroMsg.Save();
                                        // Worked case: a mail with a SentOn time and no user date
                                        // gets UserDefinedDate set to SentOn, followed by another
                                        // save. A user date that is already present is never
                                        // overwritten.
                                        if (!jaltetroDoc.UserDefinedDate.HasValue && jaltetroMsg.SentOn.HasValue && !(jaltetroMsg.SentOn == jaltetroDoc.UserDefinedDate))
                                        {
                                            jaltetroDoc.UserDefinedDate = jaltetroMsg.SentOn;
                                            jaltetroDoc.Save();
                                        }
                                    }
                                    else
                                    {
                                        // When parsing fails, any mail metadata left over for this
                                        // doc id is removed.
                                        if (!jaltetroMsg.IsNew)
                                        {
                                            jaltetroMsg.Delete();
                                        }
                                    }
                                }
                            }
                            else if (docExtension.Equals(".eml", StringComparison.OrdinalIgnoreCase) && File.Exists(realFile))
                            {
                                // .eml files are parsed from their path. The rest mirrors the .msg
                                // branch, including deleting stale metadata when parsing fails.
                                IndexedJaltetroDocMsg jaltetroMail = Singleton<IndexedJaltetroDocMsgCreator>.Instance.Create(jaltetroDoc.Id, context) ?? new IndexedJaltetroDocMsg(0, context) { Id = jaltetroDoc.Id };
                                if (jaltetroMail.SyncEML(realFile))
                                {
                                    jaltetroMail.Save();
                                    if (!jaltetroDoc.UserDefinedDate.HasValue && jaltetroMail.SentOn.HasValue && !(jaltetroMail.SentOn == jaltetroDoc.UserDefinedDate))
                                    {
                                        jaltetroDoc.UserDefinedDate = jaltetroMail.SentOn;
                                        jaltetroDoc.Save();
                                    }
                                }
                                else
                                {
                                    if (!jaltetroMail.IsNew)
                                    {
                                        jaltetroMail.Delete();
                                    }
                                }
                            }
                            //end of Msg process
                        }
                        else
                        {
                            // The second save or the removal of the replaced file failed, so the
                            // file just written is removed to avoid leaving orphans on disk.
                            DeletePhysicalFile(jaltetroDoc);
                        }
                    }
                    else
                    {
                        // No physical file could be written, so the row saved earlier is removed
                        // and the call reports UnknownError.
                        jaltetroDoc.Delete();
                        st = Status.UnknownError;
                    }
                }
                return st;
            }), true);

            // The result is copied out after the call because an out parameter cannot be captured
            // inside the lambda.
            createdDoc = localCreatedDoc;

            return status;
        }

        private static JaltetroDoc GetOrCreateFromPhysical(int objectId, int classid, string fileName, string folder, Context context)
        {
            // A PHYSICAL doc whose key matches folder\fileName, compared without case, is reused
            // so that it gets promoted instead of duplicated. Otherwise a new doc is created.
            var physicalKey = string.IsNullOrWhiteSpace(folder) ? fileName : string.Format("{0}\\{1}", folder, fileName);

            // Worked case: folder "Letters" and file "a.pdf" give the key Letters\a.pdf, and an
            // empty folder gives just a.pdf.
            Criteria crit = new Criteria();

            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, classid, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, objectId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, c_VirtualPhysical, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.PhysicalKey, physicalKey, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);

            JaltetroDoc testData = new JaltetroDoc(context);
            if (testData.Load(crit) == Status.Success)
            {
                return testData;
            }

            return new JaltetroDoc(context);
        }

        public static Status CopyJALTETRODoc(out JaltetroDoc createdDoc, JaltetroDoc existingDoc, int toObjectId, int toObjectClassId, bool deleteSource, JaltetroDocSavingMethod savingMethod = JaltetroDocSavingMethod.Rename)
        {
            createdDoc = null;
            // Copies under the source's own name and folder path. The folder path is only used
            // when the target is a different object.
            return CopyJALTETRODoc(out createdDoc, existingDoc, existingDoc.Name, existingDoc.Folder != null ? existingDoc.Folder.PathValue : null, toObjectId, toObjectClassId, deleteSource, savingMethod);
        }

        public static Status CopyJALTETRODoc(out JaltetroDoc createdDoc, JaltetroDoc existingDoc, string fileName, string folder, int toObjectId, int toObjectClassId, bool deleteSource, JaltetroDocSavingMethod savingMethod = JaltetroDocSavingMethod.Rename)
        {
            createdDoc = null;
            // A null source is rejected before its context is read.
            if (existingDoc == null)
            {
                return Status.InvalidArguments;
            }

            Context context = existingDoc.Context;            

            //if not the same one we create ensure there is a subfolder, if it exist
            JaltetroFolder toFolder = null;
            // A target folder is created only when the copy goes to a different object. For a copy
            // on the same object, toFolder is null, so the copy lands at the root.
            if((existingDoc.ObjectClassId != toObjectClassId || existingDoc.ObjectId != toObjectId) && !string.IsNullOrEmpty(folder))
            {
                toFolder = BTJaltetroFolder.GetOrCreateFolder(context, folder, toObjectClassId, toObjectId, true);
            }

            // The copy starts as a new WEBUPLOADING doc on the target. Its user date,
            // classifications and notes are cloned from the source into new objects added to its
            // collections.
            JaltetroDoc jaltetroDoc = new JaltetroDoc(context);
            InitializeDocForUpload(jaltetroDoc, toObjectId, toObjectClassId, fileName, toFolder, null);
            jaltetroDoc.UserDefinedDate = existingDoc.UserDefinedDate;

            foreach (ClassificationItemLink link in existingDoc.Classifications)
            {
                ClassificationItemLink newLink = new ClassificationItemLink(context);
                newLink.CopyFrom(link, false, ClassificationItemLinkAttributes.ObjectId);
                jaltetroDoc.Classifications.Add(newLink);
            }

            foreach (Note note in existingDoc.Notes)
            {
                Note newNote = new Note(context);
                newNote.CopyFrom(note, false, NoteAttributes.ObjectId);
                jaltetroDoc.Notes.Add(newNote);
            }

            Status status = Status.Success;

            //check again
            IndexedJaltetroDocCollection jaltetroDocCol = new IndexedJaltetroDocCollection(context, null);
            string extension = Path.GetExtension(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            // No VDR id is passed, so a copy is only checked against docs that are not in any VDR.
            ICriteria crit = GetExistingDocCriteria(null, toObjectId, toObjectClassId, name, extension, toFolder, savingMethod, null);

            lock (m_JaltetroDocCreationLock)
            {
                if (jaltetroDocCol.Load(crit) == Status.Success && jaltetroDocCol.Count > 0)
                {
                    switch (savingMethod)
                    {
                        case JaltetroDocSavingMethod.Undefined:
                            // Returning here ends the method inside the lock. The new doc has not
                            // been saved yet.
                            return Status.AlreadyExists;
                        case JaltetroDocSavingMethod.Rename:
                            jaltetroDoc.Name = name + " (" + jaltetroDocCol.Count.ToString() + ")" + extension;
                            break;
                        case JaltetroDocSavingMethod.Replace:
                            // Replace reuses the conflicting row in the target location, without
                            // the checkout check that creation performs.
                            jaltetroDoc = Singleton<JaltetroDocCreator>.Instance.Create(jaltetroDocCol.First().Id, context);
                            // Replacing a doc with itself would delete its own file, so that case
                            // returns success without doing anything.
                            if(jaltetroDoc.Name == existingDoc.Name && jaltetroDoc.FolderId == existingDoc.FolderId && jaltetroDoc.ObjectClassId == existingDoc.ObjectClassId && jaltetroDoc.ObjectId == existingDoc.ObjectId)
                            {                                
                                //if same file on same place - no save
                                return Status.Success;
                            }
                            
                            InitializeDocForUpload(jaltetroDoc, toObjectId, toObjectClassId, fileName, null, null);                                
                            break;
                    }
                }

                // status is still Success at this point, because the conflict branches either
                // return or only rename or reuse the doc. The save happens inside the lock, as in
                // creation.
                if (status == Status.Success)
                {
                    status = jaltetroDoc.Save();
                }
            }

            if (status == Status.Success)
            {
                string realFile = null;
                string realFileName = null;
                // The file is copied rather than moved (removeSource is false), so the source file
                // stays in place until deleteSource removes it after the copy has succeeded.
                bool bIsError = CopyPhysicalFile(jaltetroDoc, existingDoc, false, out realFile, out realFileName);
                if (bIsError)
                {
                    // The copy takes the source's virtual type. No modification date is passed, so
                    // the modification time comes from the copied file.
                    IntializeDocUploaded(jaltetroDoc, realFile, realFileName, existingDoc.VirtualType);
                    SetActiveBucket(jaltetroDoc);
                    status = jaltetroDoc.Save();
                    if (status == Status.Success)
                    {                        
                        if (deleteSource)
                        {
                            // The source is deleted only after the copy has been saved
                            // successfully.
                            if (existingDoc.Delete() == Status.Success)
                            {
                                // The source file is removed only after its row has been deleted.
                                DeletePhysicalFile(existingDoc);
                            }
                        }
                        createdDoc = jaltetroDoc;                        
                    }
                    else
                    {
                        DeletePhysicalFile(jaltetroDoc);
                    }
                }
                else
                {
                    // The file could not be copied, so the row saved above is removed and
                    // UnknownError is returned.
                    jaltetroDoc.Delete();
                    status = Status.UnknownError;
                }
            }

            return status;
        }

        public static Status UpdateJALTETRODocFile(JaltetroDoc jaltetroDoc, Stream stream, Context context, string folder = "", string virtualType = c_Web, JaltetroDocSavingMethod savingMethod = JaltetroDocSavingMethod.Undefined, string comments = null)
        {
            // This replaces the file behind an existing doc. For NewVersion, the current file is
            // first recorded as a version row, and that row is saved before the new file is
            // written.
            Status status = Status.Success;

            //get DocVersion
            if (savingMethod == JaltetroDocSavingMethod.NewVersion)
            {
                status = AddVersion(jaltetroDoc, comments);
                if (status != Status.Success)
                    return status;
            }

            // A fresh GUID name is drawn until it does not collide with an existing file. The new
            // file is written before the old one is removed.
            JCJaltetroPathBuilder pathBuild = new JCJaltetroPathBuilder(context);
            // Unlike SavePhysicalFile, the GUID loop here checks File.Exists and the copy is
            // attempted once. An exception from CopyToFile is not caught in this method.
            var path = pathBuild.GetBusinessObjectPath(jaltetroDoc.ObjectId, jaltetroDoc.ObjectClassId);
            string physicalKeyOld = jaltetroDoc.PhysicalKey;

            string guid, realFile;
            guid = Guid.NewGuid().ToString();
            realFile = Path.Combine(path, guid);
            while (File.Exists(realFile))
            {
                guid = Guid.NewGuid().ToString();
                realFile = Path.Combine(path, guid);
            }

            stream.CopyToFile(realFile);

            // The metadata is read from the newly written file. comments replaces the old comment
            // even when it is null.
            FileInfo info = new FileInfo(realFile);
            jaltetroDoc.FileCreation = info.CreationTime;
            jaltetroDoc.FileModification = info.LastWriteTime;
            jaltetroDoc.PhysicalKey = guid;
            jaltetroDoc.Size = info.Length;
            jaltetroDoc.Comments = comments;

            if (!String.IsNullOrEmpty(folder))
            {
                JaltetroFolder jaltetroFolder = null;
                // A doc inside a VDR resolves its folder under the VDR doc, matching
                // CreateJALTETRODoc.
                if(jaltetroDoc.VDRId != null && jaltetroDoc.VDRId != 0)
                {
                     jaltetroFolder = BTJaltetroFolder.GetOrCreateFolder(context, folder, ClassIds.Get(typeof(JaltetroDoc)), jaltetroDoc.VDRId.Value, true);
                }
                else
                {
                    jaltetroFolder = BTJaltetroFolder.GetOrCreateFolder(context, folder, jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId, true);
                }
                
                if (jaltetroFolder != null)
                {
                    if (!BTRoleObjectLink.ValidateCurrentRoles(jaltetroFolder.RoleObjectLinks, context, false))
                    {
                        return Status.InvalidRight;
                    }
                    jaltetroDoc.Folder = jaltetroFolder;
                }
            }

            // The virtual type is set directly, without the WEBUPLOADING step used during
            // creation.
            jaltetroDoc.VirtualType = virtualType;

            SetActiveBucket(jaltetroDoc);            

            status = jaltetroDoc.Save();
            // If the database save fails, the file just written is removed so it does not stay
            // orphaned. Errors during that cleanup are ignored.
            if (status != Status.Success)
            {
                try
                {
                    //le fichier n'a pas été sauvegardé correcment dans la bd. Donc on delete le fichier
                    if (File.Exists(realFile))
                    {
                        File.Delete(realFile);
                    }
                }
                catch
                { }
                return status;
            }
            //Logging
            if(savingMethod == JaltetroDocSavingMethod.NewVersion)
            {
                BTBusinessObjectLogging.LogAction(LoggingActions.JaltetroDocUploadNewVersion, jaltetroDoc, null, jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId);
            }
            else
            {
                BTBusinessObjectLogging.LogAction(LoggingActions.JaltetroDocReplaced, jaltetroDoc, null, jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId);                
                // PhysicalKey is pointed at the old file for a moment so that DeletePhysicalFile
                // removes it. The new key is restored afterwards. A new version keeps its old
                // file, because the version row refers to it.
                string back = jaltetroDoc.PhysicalKey;
                jaltetroDoc.PhysicalKey = physicalKeyOld;
                DeletePhysicalFile(jaltetroDoc);
                jaltetroDoc.PhysicalKey = back;
            }
            //Cas spécial: les doc msg doivent avoir la classe bo correspondante avec d'updater
            //Msg - Eml
            string extension = System.IO.Path.GetExtension(jaltetroDoc.Name);
            if (extension.Equals(".msg", StringComparison.OrdinalIgnoreCase) || extension.Equals(".eml", StringComparison.OrdinalIgnoreCase))
            {
                IndexedJaltetroDocMsg jaltetroMsg = Singleton<IndexedJaltetroDocMsgCreator>.Instance.Create(jaltetroDoc.Id, context) ?? new IndexedJaltetroDocMsg(0, context) { Id = jaltetroDoc.Id };
                // The stream has already been read to its end by the copy, so it is rewound before
                // parsing. This requires a seekable stream.
                stream.Position = 0;
                // .eml parses the written file by path, and .msg parses the rewound upload stream.
                if (extension.Equals(".eml", StringComparison.OrdinalIgnoreCase) ? jaltetroMsg.SyncEML(realFile) : jaltetroMsg.SyncMsg(stream))
                {
                    jaltetroMsg.Save();
                    if(!jaltetroDoc.UserDefinedDate.HasValue && jaltetroMsg.SentOn.HasValue && !(jaltetroMsg.SentOn == jaltetroDoc.UserDefinedDate))
                    {
                        jaltetroDoc.UserDefinedDate = jaltetroMsg.SentOn;
                        jaltetroDoc.Save();
                    }                    
                }
                else
                {
                    if(!jaltetroMsg.IsNew)
                    {
                        jaltetroMsg.Delete();
                    }
                }
            }
            
            return status;
        }

        /// <summary>
        /// Records the doc's current file as a version row: its key, bucket and size are copied,
        /// and the timestamp falls back from file modification to file creation to the row creation
        /// date. It must run before PhysicalKey is replaced, because it reads the current values.
        /// </summary>
        public static Status AddVersion(JaltetroDoc jaltetroDoc, string comments)
        {
            JaltetroDocVersion jaltetroDocVersion = new JaltetroDocVersion(jaltetroDoc.Context) { 
                JaltetroDocRef = jaltetroDoc,                 
                FileTimestamp = jaltetroDoc.FileModification ?? jaltetroDoc.FileCreation ?? jaltetroDoc.CreatedOn.Value, 
                Comments = comments,
                PhysicalKey = jaltetroDoc.PhysicalKey,
                BucketKey = jaltetroDoc.BucketKey,
                Size = jaltetroDoc.Size
            };
            
            return jaltetroDocVersion.Save();
        }

        /// <summary>
        /// This records oldVersion's file and metadata under jaltetroDoc. An empty comment keeps the
        /// comment of the old version.
        /// </summary>
        public static Status AddVersion(JaltetroDoc jaltetroDoc, JaltetroDoc oldVersion, string comments = "")
        {
            JaltetroDocVersion jaltetroDocVersion = new JaltetroDocVersion(jaltetroDoc.Context)
            {
                JaltetroDocRef = jaltetroDoc,
                FileTimestamp = oldVersion.FileModification ?? oldVersion.FileCreation ?? oldVersion.CreatedOn.Value,
                Comments = string.IsNullOrEmpty(comments) ? oldVersion.Comments : comments,
                PhysicalKey = oldVersion.PhysicalKey,
                BucketKey = oldVersion.BucketKey,
                Size = oldVersion.Size
            };

            return jaltetroDocVersion.Save();
        }

        private static void SetActiveBucket(JaltetroDoc jaltetroDoc)
        {
            // Outside a multi-database context, or when no bucket is defined, BucketKey keeps its
            // previous value.
            if (jaltetroDoc.Context.IsMultiDBEnvironment())
            {
                var bucketModule = BucketsModule.GetModule(jaltetroDoc.Context);
                if (bucketModule != null && bucketModule.IsBucketDefined())
                {
                    jaltetroDoc.BucketKey = bucketModule.GetActiveBucketKey();
                }
            }

            // The first save copies FileModification into LastAccess. After that, every call sets
            // LastAccess to now.
            jaltetroDoc.LastAccess = (jaltetroDoc.LastAccess == null) ? jaltetroDoc.FileModification : DateTime.Now;
        }

        //optional paramaters : Fakefilename, vdrId
        public static Status CreateJALTETRODoc(out JaltetroDoc createdDoc, BusinessObject businessObject, string fileName, Stream stream, string folder = "", JaltetroDocSavingMethod savingMethod = JaltetroDocSavingMethod.Rename, string virtualType = c_Web, 
            DateTime? fileModificationDate = null, string fakeFileName = null, int vdrId = 0)
        {
            // The id, class id and context come from the object. Comments are null, and the object
            // id check stays on.
            return CreateJALTETRODoc(out createdDoc, businessObject.Context, businessObject.Id, businessObject.ClassId, fileName, stream, folder, savingMethod, virtualType, fileModificationDate, fakeFileName, vdrId, null, false);
        }

        /// <summary>
        /// Delete the JaltetroDoc. If possible, the JaltetroDoc will be deleted for recovery.
        /// </summary>
        public static Status Delete(JaltetroDoc jaltetroDoc, bool hasJurisSauvegardeLicence)
        {
            // Recovery is only possible for web virtual types. Other types are always deleted for
            // good, whatever the licence.
            bool jurisSauvegarde = hasJurisSauvegardeLicence;
            if (!s_RecoverableVirtualTypes.Contains(jaltetroDoc.VirtualType))
            {
                jurisSauvegarde = false;
            }

            // A doc locked by another user cannot be deleted in either mode.
            if (!CanModifyLock(jaltetroDoc))
            {
                return Status.InsufficiantPrivilege;
            }

            Status status = Status.Success;
            if (!jurisSauvegarde)
            {
                status = DeleteJALTETRODoc(jaltetroDoc);
            }
            else
            {
                status = DeleteForRecovery(jaltetroDoc);
            }

            return status;
        }

        /// <summary>
        /// Deletes permanently in one transaction: the versions (rows and files), then the doc row,
        /// then its file. The checkout check is made by Delete, not here; the Replace path of
        /// Recover calls this method directly.
        /// </summary>
        public static Status DeleteJALTETRODoc(JaltetroDoc jaltetroDoc)
        {
            return jaltetroDoc.Context.Storage.Transaction(new DbStorage.MethodInTransaction(() =>
            {
                Status st = DeleteJaltetroDocVersions(jaltetroDoc);
                if(st != Status.Success)
                {
                    return st;
                }

                // The row is deleted before the file, and only if deleting the row succeeds. A
                // failure to delete the file does not change the status.
                st = jaltetroDoc.Delete();
                if (st == Status.Success)
                {
                    DeletePhysicalFile(jaltetroDoc);
                }                
                return st;
            }), true);
        }

        /// <summary>
        /// Versions are deleted first, and a failure stops the whole delete, which runs in the
        /// transaction opened by DeleteJALTETRODoc.
        /// </summary>
        private static Status DeleteJaltetroDocVersions(JaltetroDoc jaltetroDoc)
        {
            Status status = Status.Success;

            // A doc with no versions skips the paging entirely.
            var count = GetVersionsCount(jaltetroDoc.Id, jaltetroDoc.Context);
            if(count == 0)
            {
                return Status.Success;
            }

            // The number of pages is count / 1000 + 1; for example, 2500 versions give 3 pages.
            // Every pass reads offset 0 because the versions deleted in the previous pass are no
            // longer returned.
            int max = (int)(count / 1000L) + 1;
            for (int i = 0; i < max; i++)
            {
                // GetVersions sorts by descending id by default, so each pass removes the 1000
                // newest remaining versions.
                foreach (var version in GetVersions(jaltetroDoc.Id, 0, 1000, jaltetroDoc.Context))
                {
                    status = Delete(version, jaltetroDoc);
                    if (status != Status.Success)
                    {
                        return status;
                    }
                }
            }
            return status;
        }

        public static Status Delete(JaltetroDocVersion jaltetroDocVersion, JaltetroDoc jaltetroDoc)
        {
            // Both arguments are required. The doc supplies the folder in which the version file
            // is stored.
            if (!Preconditions.Create()
                .Requires(jaltetroDocVersion != null, "jaltetroDocVersion is not defined.")
                .Requires(jaltetroDoc != null, "jaltetroDocVersion is not defined.")
                .CheckNoThrowException())
            {
                return Status.InvalidArguments;
            }

            // Errors while deleting the version file are only logged. The deleted version row
            // still counts as success.
            Status st = jaltetroDocVersion.Delete();
            if (st == Status.Success)
            {
                //delete the file
                try
                {
                    JCJaltetroPathBuilder pathBuilder = new JCJaltetroPathBuilder(jaltetroDocVersion.Context);
                    // A version file sits in the same folder as the doc's own file, under the
                    // version's PhysicalKey.
                    string fullpath = Path.Combine(pathBuilder.GetJaltetroDocPath(jaltetroDoc), jaltetroDocVersion.PhysicalKey);
                    if (File.Exists(fullpath))
                    {
                        File.Delete(fullpath);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex);
                    Log.Error($"Unable to delete JaltetroDocVersion id {jaltetroDocVersion.Id}");
                }
            }
            return st;
        }

        public static string GetBusinessObjectStorageName(BusinessObject businessObject)
        {
            // Gives a readable name per object type: the matter number, the actor display name, or
            // "id - description" for an activity, for example "15 - Meeting". Any other type gives
            // null.
            if (businessObject is Matter)
            {
                return (businessObject as Matter).Number;
            }
            if (businessObject is Actor)
            {
                return (businessObject as Actor).DisplayName;
            }
            if (businessObject is Activity)
            {
                return businessObject.Id.ToString() + " - " + (businessObject as Activity).Description;
            }
            return null;
        }

        /// <summary>
        /// Walks the numeric directories &lt;classId&gt;/&lt;objectId&gt; under the document root
        /// and loads matters, actors and activities. Other class ids and non-numeric names are
        /// skipped.
        /// </summary>
        public static IEnumerable<BusinessObject> GetAllBusinessObjectsFromJaltetroDoc(Context context)
        {
            List<BusinessObject> bos = new List<BusinessObject>();

            string basePath = JCPathHelper.GetJcDocumentPathFromContext(context);
            if (!String.IsNullOrEmpty(basePath) && Directory.Exists(basePath))
            {
                // Worked case: directories 7\12 and 7\30, where 7 is a matter class, give one
                // matter query for ids 12 and 30. A directory named "temp" at either level is
                // ignored.
                foreach (string classPath in Directory.EnumerateDirectories(basePath))
                {
                    int id = 0;
                    if (Int32.TryParse(new DirectoryInfo(classPath).Name, out id))
                    {
                        List<int> ids = new List<int>();
                        foreach (string boPath in Directory.EnumerateDirectories(classPath))
                        {
                            int id2 = 0;
                            if (Int32.TryParse(new DirectoryInfo(boPath).Name, out id2))
                            {
                                ids.Add(id2);
                            }
                        }

                        if (ids.Count > 0)
                        {
                            // All listed matter subclasses load through MatterCollection, and the
                            // three actor classes load through ActorCollection, each with one In
                            // query per class directory.
                            if ((id == ClassIds.Get(typeof(Matter))) ||
                                (id == ClassIds.Get(typeof(CorporateBookMatter))) ||
                                (id == ClassIds.Get(typeof(FormMatter))) ||
                                (id == ClassIds.Get(typeof(EmployeeMatter))) ||
                                (id == ClassIds.Get(typeof(DevMatter))) ||
                                (id == ClassIds.Get(typeof(ClientMatter))))
                            {
                                MatterCollection bosFound = new MatterCollection(context);
                                bosFound.Load(new Criterion(MatterEntity.Matter, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In), 0, 0);

                                bos.AddRange(bosFound);
                            }
                            else if ((id == ClassIds.Get(typeof(Actor))) || (id == ClassIds.Get(typeof(MoralActor))) || (id == ClassIds.Get(typeof(PhysicalActor))))
                            {
                                ActorCollection bosFound = new ActorCollection(context);
                                bosFound.Load(new Criterion(BusinessEntity.Actor, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In), 0, 0);
                                bos.AddRange(bosFound);
                            }
                            else if (id == ClassIds.Get(typeof(Activity)))
                            {
                                ActivityCollection bosFound = new ActivityCollection(context);
                                bosFound.Load(new Criterion(EventEntity.Activity, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In), 0, 0);
                                bos.AddRange(bosFound);
                            }
                        }
                    }
                }
            }

            return bos;
        }

        public static void PreparePhysicalDocument(JaltetroDoc jaltetroDoc, JaltetroDocVersion jaltetroDocVersion = null)
        {            
            // Call this before reading a doc's file. In a multi-database setup with buckets, the
            // file, or the file of the given version, is transferred to the active bucket;
            // otherwise nothing happens.
            if (jaltetroDoc.Context.IsMultiDBEnvironment())
            {
                var bucketModule = BucketsModule.GetModule(jaltetroDoc.Context);
                if (bucketModule != null && bucketModule.IsBucketDefined())
                {
                    bucketModule.TransfertToActive(jaltetroDoc, jaltetroDocVersion);                    
                }
            }
        }

        public static string GetJaltetroPhysicalPath(Context context, JaltetroDoc jaltetroDoc, bool disableDirectoryCreation = false, JaltetroDocVersion jaltetroDocVersion = null)
        {
            // The full path joins the doc's folder with the PhysicalKey of the version when one is
            // given, otherwise of the doc. With disableDirectoryCreation set, the path builder is
            // told not to force the directories into existence.
            JCJaltetroPathBuilder pathBuilder = new JCJaltetroPathBuilder(context);
            pathBuilder.DisableForceDirectories = disableDirectoryCreation;
            string path = pathBuilder.GetJaltetroDocPath(jaltetroDoc);
            var phsyicalKey = jaltetroDocVersion != null ? jaltetroDocVersion.PhysicalKey : jaltetroDoc.PhysicalKey;
            return Path.Combine(path, phsyicalKey);
        }

        //Default folders based on MatterType
        public static JaltetroFolderCollection GetDefaultFolders(Context context, Matter matter)
        {
            // The candidates are global folders: no owner and not deleted. Which of the two
            // strategies below is used depends on whether folders are classified under any system
            // other than matter types.
            Criteria crit = new Criteria();
            crit.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroFolder, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            JaltetroFolderCollection col = new JaltetroFolderCollection(context);
            ClassificationDefLinkCollection classif = ClassificationDefLinkCollection.Get(ClassIds.Get(typeof(JaltetroFolder)), context);

            //need folder browsing
            if (classif.Any(x => x.Definition != null && x.Definition.SystemId != ClassificationSystemIds.MatterTypes))
            {
                // The matter's type and every classification item on the matter form the set of
                // items that a folder must agree with.
                HashSet<int> itemIds = new HashSet<int>() { matter.MatterTypeId };
                itemIds.AddRange(matter.Classifications.Select(x => x.ClassificationItemId));

                List<int> allFolderIds = new List<int>();

                // Maps each classification definition linked to folders to the flattened ids of
                // all its items.
                var defToLink = classif.ToDictionary(x => x.DefinitionId, y => y.Definition.Items.GetFlatDictionaryItems().Keys);

                JaltetroFolderCollection jaltetroFolders = new JaltetroFolderCollection(context) { LoadFlat = true };
                jaltetroFolders.Load(crit);
                foreach (var folder in jaltetroFolders)
                {
                    // A folder is kept unless, for some definition, it carries items of that
                    // definition and none of them is in the matter's set. Worked case: a folder
                    // tagged with items 4 and 9 of one definition matches a matter carrying item
                    // 9, but with only item 4 it is dropped. Unclassified folders always pass.
                    var folderItemIds = folder.Classifications.Select(x => x.ClassificationItemId).ToList();
                    bool test = true;
                    if (folderItemIds.Any())
                    {
                        foreach (var otherDef in defToLink)
                        {
                            var otherIds = folderItemIds.Intersect(otherDef.Value);
                            if (otherIds.Any())
                            {
                                if (!itemIds.Intersect(otherIds).Any())
                                {
                                    test = false;
                                    break;
                                }
                            }
                        }
                    }

                    if (test)
                    {
                        allFolderIds.Add(folder.Id);
                    }
                }                
                
                // When no folder passes, col stays empty and is returned without a query.
                if (allFolderIds.Any())
                {
                    crit.Add(new Criterion(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, allFolderIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                    col.Load(crit);
                }
            }
            else
            {
                // This branch keeps folders linked to the matter type, or folders with no
                // classification link at all, with the two conditions joined by OR.
                ClassificationItemLinkCollection itemLinkCol = new ClassificationItemLinkCollection(context);
                Criteria crit2 = new Criteria();
                crit2.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(JaltetroFolder)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                crit2.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, matter.MatterTypeId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                List<int> linkIds = itemLinkCol.GetIds(ClassificationItemLinkAttributes.ObjectId, crit2);

                Criteria crit3 = new Criteria();
                if (linkIds.Count > 0)
                {
                    crit3.Add(new Criterion(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, linkIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.Or);
                }

                crit2 = new Criteria();
                crit2.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(JaltetroFolder)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                linkIds = itemLinkCol.GetIds(ClassificationItemLinkAttributes.ObjectId, crit2);
                if (linkIds.Count > 0)
                {
                    crit3.Add(new Criterion(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, linkIds.ToArray(), Criterion.Operators.NotIn), Criteria.LogicalOperartors.Or);
                }

                crit.Add(crit3, Criteria.LogicalOperartors.And);

                col.Load(crit);
            }
            return col;
        }

        /// <summary>
        /// These are global folders, with no owner and not deleted, that are linked to matterTypeId
        /// or not classified at all.
        /// </summary>
        public static JaltetroFolderCollection GetDefaultFolders(Context context, int matterTypeId)
        {
            JaltetroFolderCollection col = new JaltetroFolderCollection(context);

            ClassificationItemLinkCollection itemLinkCol = new ClassificationItemLinkCollection(context);
            Criteria crit = new Criteria();
            crit.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(JaltetroFolder)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, matterTypeId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            List<int> linkIds = itemLinkCol.GetIds(ClassificationItemLinkAttributes.ObjectId, crit);

            // The first id list holds folders linked to this matter type. The second holds every
            // folder with any classification link and is used with NotIn, so unclassified folders
            // are admitted too.
            Criteria crit2 = new Criteria();
            crit2.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectClassId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            crit2.Add(new Criterion(JaltetroEntity.JaltetroFolder, JaltetroFolderAttributes.ObjectId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            crit2.Add(new Criterion(JaltetroEntity.JaltetroFolder, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            Criteria crit3 = new Criteria();
            if (linkIds.Count > 0)
            {
                crit3.Add(new Criterion(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, linkIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.Or);
            }
            crit = new Criteria();
            crit.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(JaltetroFolder)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            linkIds = itemLinkCol.GetIds(ClassificationItemLinkAttributes.ObjectId, crit);
            if (linkIds.Count > 0)
            {
                crit3.Add(new Criterion(JaltetroEntity.JaltetroFolder, StandardAttributes.Id, linkIds.ToArray(), Criterion.Operators.NotIn), Criteria.LogicalOperartors.Or);
            }

            crit2.Add(crit3, Criteria.LogicalOperartors.And);

            col.Load(crit2);

            return col;
        }

        /// <summary>
        /// True when the matter has at least one WALL doc that is checked out.
        /// </summary>
        public static bool ContainsUnlockedRestrictedDocuments(Matter matter)
        {
            JaltetroDocCollection col = new JaltetroDocCollection(matter.Context);

            Criteria crit = new Criteria();
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectId, matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.ObjectClassId, matter.ClassId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, c_VirtualWall, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.IsCheckedout, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);            

            return col.QueryCount(crit) != 0;
        }

        #endregion        

        #region indexes

        /// <summary>
        /// newStatus overwrites VirtualType on every listed doc, and all of them are saved
        /// together.
        /// </summary>
        public static Status SetJaltetroDocUploadStatus(Context context, int[] jaltetroDocIds, string newStatus)
        {
            // Ids that do not load are skipped. Only the docs that loaded are changed and saved.
            JaltetroDocCollection jaltetroDocCol = new JaltetroDocCollection(context);
            jaltetroDocCol.Load(new Criterion(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, jaltetroDocIds, Criterion.Operators.In), 0, 0);
            foreach (JaltetroDoc jaltetroDoc in jaltetroDocCol)
            {
                jaltetroDoc.VirtualType = newStatus;
            }
            return jaltetroDocCol.Save();
        }        

        public static Status CreateJaltetroDocIndexes(Context context)
        {
            // Each create and delete method uses a new data access object over the context's
            // storage.
            DAIndexedJaltetroDoc daIndexedJaltetroDoc = new DAIndexedJaltetroDoc(context.Storage);
            return daIndexedJaltetroDoc.CreateIndexes();
        }

        public static Status DeleteJaltetroDocIndexes(Context context)
        {
            DAIndexedJaltetroDoc daIndexedJaltetroDoc = new DAIndexedJaltetroDoc(context.Storage);
            return daIndexedJaltetroDoc.DeleteIndexes();
        }

        public static Status CreateJaltetroDocDeletedIndexes(Context context)
        {
            DAIndexedJaltetroDocDeleted daIndexedJaltetroDocDeleted = new DAIndexedJaltetroDocDeleted(context.Storage);
            return daIndexedJaltetroDocDeleted.CreateIndexes();
        }

        public static Status DeleteJaltetroDocDeletedIndexes(Context context)
        {
            DAIndexedJaltetroDocDeleted daIndexedJaltetroDocDeleted = new DAIndexedJaltetroDocDeleted(context.Storage);
            return daIndexedJaltetroDocDeleted.DeleteIndexes();
        }

        public static Status FixIndexedJaltetroDoc(Context context, IJCProgress progress)
        {
            Status fixStatus = Status.Success;

            // The indexes are dropped before the bulk resync and created again afterwards. The
            // deleted-doc index is only handled when schema 1.4 is present.
            fixStatus = DeleteJaltetroDocIndexes(context);
            
            // The schema check runs before the status of the drop is tested, but its result is
            // only used after the main index drop has succeeded.
            bool useDeleted = context.Storage.IsSchemaCreated(DAJaltetroIndexedSchema_1_0.c_name, "1.4");
            if(fixStatus != Status.Success)
            {
                return fixStatus;
            }
            if (useDeleted)
            {
                fixStatus = BTJaltetro.DeleteJaltetroDocDeletedIndexes(context);
                if (fixStatus != Status.Success)
                {
                    return fixStatus;
                }
            }
            

            // The page size for the resync, used both as the offset step and as the limit.
            uint max = 999;

            if (progress != null)
            {
                progress.Reset(CoreStrings.StepAppOptimization);
                progress.IncrementValue(null, "Mise à jour des documents indexés..");
            }

            JaltetroDocCollection jaltetroDocCol = new JaltetroDocCollection(context);
            long count = jaltetroDocCol.QueryCount();
            if (progress != null)
            {
                progress.Value = 0;
                progress.Maximum = count;
            }

            // The number of batches is count / 999 + 1; for example, 2000 docs give 3 batches,
            // with offsets 0, 999 and 1998. The sort by Id keeps the pages stable while the index
            // rows are rebuilt.
            int i = (int)(count / max) + 1;
            for (int j = 0; j < i; j++)
            {
                JaltetroDocCollection col = new JaltetroDocCollection(context);
                col.SortDescriptor.Add(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, SortOrder.Ascending);
                col.Load((uint)j * max, max);

                foreach (JaltetroDoc jaltetroDoc in col)
                {
                    if (useDeleted)
                    {
                        // Each doc is synced into the deleted-doc index, when that schema is
                        // present, and into the main index. An existing index row is reused;
                        // otherwise a new instance with id 0 receives the data.
                        var jaltetroDocDeleted = Singleton<IndexedJaltetroDocDeletedCreator>.Instance.Create(jaltetroDoc.Id, context) ?? new IndexedJaltetroDocDeleted(0, context);
                        jaltetroDocDeleted.SyncFrom(jaltetroDoc);
                    }

                    var jaltetroDocIndexed = Singleton<IndexedJaltetroDocCreator>.Instance.Create(jaltetroDoc.Id, context) ?? new IndexedJaltetroDoc(0, context);
                    jaltetroDocIndexed.SyncFrom(jaltetroDoc);

                    if (progress != null)
                    {
                        progress.Value++;
                    }
                }
            }

            // The indexes are recreated only after every page has been processed. The deleted-doc
            // index is recreated only when the main one succeeds.
            fixStatus = CreateJaltetroDocIndexes(context);
            if (fixStatus != Status.Success)
            {
                return fixStatus;
            }
            if (useDeleted)
            {
                fixStatus = BTJaltetro.CreateJaltetroDocDeletedIndexes(context);
                return fixStatus;
            }

            return fixStatus;
        }

        #endregion

        #region private methods

        #region save

        /// <summary>
        /// Returns true when the stream was written, so callers read the result as success even
        /// though they name it bIsError. Each try picks a fresh GUID name under the business object
        /// folder and retries only on IOException, at most c_JaltetroDocCreationMaxTries (7) times. Any
        /// other exception ends the loop and returns false. realFileName becomes the new
        /// PhysicalKey.
        /// </summary>
        public static bool SavePhysicalFile(JaltetroDoc doc, Stream stream, string fakeFileName, out string realFile, out string realFileName)
        {
            // A fake file name bypasses GUID naming and writes to a location relative to the
            // document root instead.
            if (!String.IsNullOrWhiteSpace(fakeFileName))
            {
                return SaveFakeFile(doc, stream, fakeFileName, out realFile, out realFileName);
            }
            
            JCJaltetroPathBuilder pathBuilder = new JCJaltetroPathBuilder(doc.Context);
            string path = pathBuilder.GetBusinessObjectPath(doc.ObjectId, doc.ObjectClassId);

            realFileName = "";
            realFile = "";

            // When the business object folder cannot be resolved, the method fails at once and
            // logs the entity key and owner.
            if (String.IsNullOrWhiteSpace(path))
            {
                Log.Error($"SavePhysicalFile: path not found for entity key: {doc.Context.GetEntityKey().Coalesce("undefined")} objectClassId: {doc.ObjectClassId} objectId: {doc.ObjectId}");
                return false;
            }

            bool bBool = false;
            int count = 0;
            try
            {
                while (!bBool && (count < c_JaltetroDocCreationMaxTries))
                {
                    count++;

                    realFileName = Guid.NewGuid().ToString();
                    realFile = Path.Combine(path, realFileName);
                    try
                    {
                        stream.CopyToFile(realFile);
                        bBool = true;
                    }
                    catch (IOException)
                    {                        
                    }
                }
            }
            catch
            {
            }

            return bBool;
        }

        private static bool SaveFakeFile(JaltetroDoc doc, Stream stream, string fakeFileName, out string realFile, out string realFileName)
        {
            // The returned PhysicalKey starts with ..\..\ so that, joined to an object folder two
            // levels below the document root, it points at the file written here. One attempt is
            // made, and only IOException is caught.
            string path = JCPathHelper.GetJcDocumentPathFromContext(doc.Context);

            realFileName = "..\\..\\" + fakeFileName;
            realFile = Path.Combine(path, fakeFileName);

            bool bBool = false;

            try
            {
                stream.CopyToFile(realFile);
                bBool = true;
            }
            catch (IOException)
            {
            }

            return bBool;
        }

        private static bool CopyPhysicalFile(JaltetroDoc createdDoc, JaltetroDoc existingDoc, bool removeSource, out string realFile, out string realFileName)
        {
            // The source path is built from the source doc's object folder and PhysicalKey. The
            // target gets a fresh GUID in the target object's folder. The result is true when the
            // bucket copy or the local copy or move succeeded.
            JCJaltetroPathBuilder pathBuilder = new JCJaltetroPathBuilder(existingDoc.Context);
            string file = Path.Combine(pathBuilder.GetBusinessObjectPath(existingDoc.ObjectId, existingDoc.ObjectClassId), existingDoc.PhysicalKey);
            string path = pathBuilder.GetBusinessObjectPath(createdDoc.ObjectId, createdDoc.ObjectClassId);

            realFileName = "";
            realFile = "";

            bool bBool = false;
            int count = 0;
            try
            {
                while (!bBool && (count < c_JaltetroDocCreationMaxTries))
                {
                    count++;

                    realFileName = Guid.NewGuid().ToString();
                    realFile = Path.Combine(path, realFileName);
                    try
                    {
                        bool bucket = false;
                        if (existingDoc.Context.IsMultiDBEnvironment())
                        {
                            var bucketModule = BucketsModule.GetModule(existingDoc.Context);
                            if (bucketModule != null && bucketModule.IsBucketDefined())
                            {
                                // In a multi-database setup with buckets, the file is pulled from
                                // the bucket. If that does not happen, the local file is moved or
                                // copied.
                                bucket = bucketModule.CopyToLocal(existingDoc, realFile);
                                //if need to remove remove source form the bucket
                                if(removeSource)
                                {
                                    bucketModule.DeleteFromCurrentBucket(existingDoc);
                                }
                            }
                        }

                        if (!bucket)
                        {
                            if (removeSource)
                            {
                                // Move is used when the source is being removed, so the original
                                // file is gone as soon as this succeeds.
                                File.Move(file, realFile);
                            }
                            else
                            {
                                File.Copy(file, realFile);
                            }
                        }
                        bBool = true;
                    }
                    catch (IOException)
                    {
                    }
                }
            }
            catch
            {
            }

            return bBool;
        }

        /// <summary>
        /// Returns false when the path cannot be resolved or deletion throws. A file that does not
        /// exist counts as deleted. Callers treat false as the file being in use.
        /// </summary>
        private static bool DeletePhysicalFile(JaltetroDoc doc)
        {
            JCJaltetroPathBuilder pathBuilder = new JCJaltetroPathBuilder(doc.Context);
            string path = pathBuilder.GetBusinessObjectPath(doc.ObjectId, doc.ObjectClassId);

            if (String.IsNullOrWhiteSpace(path))
            {
                Log.Error($"DeletePhysicalFile: path not found for entity key: {doc.Context.GetEntityKey().Coalesce("undefined")} objectClassId: {doc.ObjectClassId} objectId: {doc.ObjectId}");
                return false;
            }

            string fileName = Path.Combine(path, doc.PhysicalKey);
            bool bBool = true;
            try
            {
                // A successful bucket delete skips the local file. Otherwise the local file is
                // deleted if it exists, and a missing file leaves the result true.
                bool bucket = false;
                if (doc.Context.IsMultiDBEnvironment())
                {
                    var bucketModule = BucketsModule.GetModule(doc.Context);
                    if (bucketModule != null && bucketModule.IsBucketDefined())
                    {
                        bucket = bucketModule.DeleteFromCurrentBucket(doc);
                    }
                }

                if(!bucket)
                {
                    if (File.Exists(fileName))
                    {
                        // Local deletion retries through FileHelper. The 1000 and offset arguments
                        // are passed as they are.
                        bBool = FileHelper.DeleteOrRetrySync(fileName, 1000, c_DeletedLastAccessOffset);
                    }
                }
            }
            catch
            {
                bBool = false;
            }
            return bBool;
        }

        #endregion

        #region generic init

        /// <summary>
        /// The doc is first saved as WEBUPLOADING and IsVirtual. It takes its final virtual type
        /// only after the physical file exists. For a VDR member, the data permissions of the VDR
        /// doc are copied onto it.
        /// </summary>
        private static void InitializeDocForUpload(JaltetroDoc jaltetroDoc, int id, int classid, string fileName, JaltetroFolder jaltetroFolder, int? vdrId)
        {
            jaltetroDoc.Name = fileName;
            jaltetroDoc.VirtualType = BTJaltetro.c_WebUploading;
            jaltetroDoc.IsVirtual = true;
            jaltetroDoc.ObjectClassId = classid;
            jaltetroDoc.ObjectId = id;

            // A null or zero vdrId leaves VDRId untouched, so a reused doc keeps any VDR it
            // already had.
            if (vdrId != null && vdrId != 0)
            {
                jaltetroDoc.VDRId = vdrId;
                //Sync le VDR Id
                var vdrDoc = Singleton<JaltetroDocCreator>.Instance.Create((int)vdrId, jaltetroDoc.Context);
                if(vdrDoc != null)
                {
                    // Each data permission of the VDR doc is added to this doc, for the same user
                    // and access.
                    foreach (var dp in vdrDoc.Permissions)
                    {
                        Singleton<PermissionManager>.Instance.AddDataPermission(jaltetroDoc, dp.Access, dp.UserLoginId);
                    }
                }
            }

            // A null folder leaves the current folder unchanged, which keeps the existing folder
            // on the Replace and NewVersion paths.
            if (jaltetroFolder != null)
            {
                jaltetroDoc.Folder = jaltetroFolder;
            }
        }
        
        /// <summary>
        /// Size, timestamps and PhysicalKey are set only when realFile is given. An explicit
        /// fileModificationDate takes precedence over the LastWriteTime of the file.
        /// </summary>
        public static void IntializeDocUploaded(JaltetroDoc jaltetroDoc, string realFile, string realFileName, string virtualType = c_Web, DateTime? fileModificationDate = null)
        {
            // Obligatory classification rules are switched off, so they are not enforced on the
            // save that follows.
            jaltetroDoc.Classifications.DisableObligatoryRule = true;
            jaltetroDoc.VirtualType = virtualType;

            if (!String.IsNullOrEmpty(realFile))
            {
                FileInfo info = new FileInfo(realFile);

                jaltetroDoc.FileCreation = info.CreationTime;
                jaltetroDoc.FileModification = fileModificationDate == null ? info.LastWriteTime : fileModificationDate.Value;
                jaltetroDoc.PhysicalKey = realFileName;
                jaltetroDoc.Size = info.Length;
            }
        }

        #endregion

        #region criteria

        /// <summary>
        /// This finds name conflicts among WEB and WEBUPLOADING docs on the same object, folder and
        /// VDR. A null folder or VDR matches only docs that have no folder or VDR. existingDocId
        /// leaves the doc being checked out of the results. Only Rename also matches earlier
        /// numbered copies.
        /// </summary>
        private static ICriteria GetExistingDocCriteria(int? existingDocId, int id, int classid, string fileName, string extension, JaltetroFolder folder, JaltetroDocSavingMethod savingMethod, int? vdrId)
        {
            var crit = new Criteria();
            //search only one doc: 
            var crit2 = new Criteria();
            crit2.Add(new Criterion(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.Name, fileName + extension, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.Or);//test name 
            if (savingMethod == JaltetroDocSavingMethod.Rename)
            {
                // Worked case: name "a" with extension ".pdf" matches "a.pdf" exactly, ignoring
                // case, and "a (%).pdf" by LIKE. Both "a (1).pdf" and "a (copy).pdf" therefore
                // count toward the rename number.
                crit2.Add(new Criterion(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.Name, fileName + " (%)" + extension, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);//test name 
            }
            crit.Add(crit2, Criteria.LogicalOperartors.And);
            // Other virtual types, including deleted ones, never block a name.
            crit.Add(new Criterion(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.VirtualType, new string[] { c_Web, c_WebUploading }, Criterion.Operators.In), Criteria.LogicalOperartors.And);//but only web and web uploading
            crit.Add(new Criterion(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectClassId, classid, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            crit.Add(new Criterion(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.ObjectId, id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (vdrId != null && vdrId != 0)
            {
                crit.Add(new Criterion(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.VDRId, vdrId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            else
            {
                crit.Add(new Criterion(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.VDRId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            }
            
            if (existingDocId != null)
            {
                crit.Add(new Criterion(IndexedJaltetroEntity.Doc, StandardAttributes.Id, existingDocId, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            }
            if (folder != null)
            {
                crit.Add(new Criterion(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId, folder.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }
            else
            {
                crit.Add(new Criterion(IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.FolderId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
            }

            return crit;
        }

        public static ICriteria GetAuthorizedIndexedJaltetroDocCriteria(Context context)
        {
            // Returns null unless access to docs is Restricted. In that case, the permission query
            // built for the id column of the indexed table is wrapped as a literal criterion, with
            // its trailing semicolon trimmed so it can be embedded in a larger query.
            StorageAttributesMapper attributesMapper = context.Storage.GetAttributesMapping(IndexedJaltetroEntity.Doc);
            ICriteria crit = null;
            if (Singleton<PermissionManager>.Instance.GetAccess(typeof(JaltetroDoc), (int)FeaturePermission.ACCESSIBLE, context) == FeaturePermissionAccess.Restricted)
            {
                QueryBuilder queryBuilder = context.Storage.CreateQueryBuilder();
                Singleton<PermissionManager>.Instance.AppendPermissionQuery(queryBuilder, typeof(JaltetroDoc), context.Storage.TableName(IndexedJaltetroEntity.Doc) + "." + attributesMapper.Get(StandardAttributes.Id), (int)FeaturePermission.ACCESSIBLE, context);
                crit = new Criterion(null, null, new Litteral(queryBuilder.CommandText.TrimEnd(';')), Criterion.Operators.Literal);
            }
            return crit;
        }

        public static ICriteria GetAuthorizedJaltetroDocCriteria(Context context)
        {
            // Same as the indexed variant, but the permission query targets the id column of the
            // base doc table.
            StorageAttributesMapper attributesMapper = context.Storage.GetAttributesMapping(JaltetroEntity.JaltetroDoc);
            ICriteria crit = null;
            if (Singleton<PermissionManager>.Instance.GetAccess(typeof(JaltetroDoc), (int)FeaturePermission.ACCESSIBLE, context) == FeaturePermissionAccess.Restricted)
            {
                QueryBuilder queryBuilder = context.Storage.CreateQueryBuilder();
                Singleton<PermissionManager>.Instance.AppendPermissionQuery(queryBuilder, typeof(JaltetroDoc), context.Storage.TableName(JaltetroEntity.JaltetroDoc) + "." + attributesMapper.Get(StandardAttributes.Id), (int)FeaturePermission.ACCESSIBLE, context);
                crit = new Criterion(null, null, new Litteral(queryBuilder.CommandText.TrimEnd(';')), Criterion.Operators.Literal);
            }
            return crit;
        }

        public static ICriteria GetAuthorizedMatterActorCriteria(Enum entityKey, Enum attributes, Context context)
        {
            // Each part is built from qualified column names taken from the storage mapping: the
            // column chosen by entityKey and attributes, and the restriction and office columns of
            // the indexed matter table.
            StorageAttributesMapper attributesMapperEntity = context.Storage.GetAttributesMapping(entityKey);
            StorageAttributesMapper attributesMapperMatter = context.Storage.GetAttributesMapping(IndexedDataEntity.Matter);

            ICriteria matterCrit = Singleton<PermissionManager>.Instance.AppendAuthorizedMatterActor(new Criteria(), context.Storage.TableName(entityKey) + "." + attributesMapperEntity.Get(attributes),
                context.Storage.TableName(IndexedDataEntity.Matter) + "." + attributesMapperMatter.Get(IndexedMatterAttributes.IsRestricted), context);           
            ICriteria bureauCrit = Singleton<PermissionManager>.Instance.GetBureauIdsRestriction(context, context.Storage.TableName(IndexedDataEntity.Matter) + "." + attributesMapperMatter.Get(IndexedMatterAttributes.InfoBureauId));           
            ICriteria employeeCrit = BTMatter.GetEmployeeMatterRestrictionCriteria(context);
            var notAllowed = BTMatter.GetNotAllowedMatterType(context);
            ICriteria notAllowedCrit = new Criteria();
            if (notAllowed.Any())
            {
                notAllowedCrit = new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.MatterTypeRestrictionIds, notAllowed.Select(x => x.Id).ToArray(), Criterion.Operators.NotOverlaps);
            }
            // Combines matter/actor restriction, office, matter type and employee matter rules. An
            // empty notAllowedCrit adds nothing.
            return BTCriteria.JoinCriteria(new ICriteria[] { matterCrit, bureauCrit, notAllowedCrit, employeeCrit });
        }

        public static ICriteria GetAuthorizedMatterActorCriteria(Context context)
        {
            // Restricts by matter id on the indexed matter table.
            return GetAuthorizedMatterActorCriteria(IndexedDataEntity.Matter, StandardAttributes.Id, context);
        }

        public static ICriteria GetJaltetroDocDeletedAuthorizedMatterActorCriteria(Context context)
        {
            // Restricts deleted docs through their ObjectId column.
            return GetAuthorizedMatterActorCriteria(IndexedJaltetroEntity.DocDeleted, IndexedJaltetroDocDeletedAttributes.ObjectId, context);
        }

        #endregion        

        #endregion                        

        #region zip

        private static void AddJaltetroDocFileToZip(ZipFile zip, JaltetroDoc jaltetroDoc, string fullPath, CancellationToken? cancelToken = null)
        {
        }

        /// <summary>
        /// Each doc that is zipped is marked as read by the current user. A VDR doc becomes a
        /// nested zip of its member docs, written to a temp file that is removed when tempCol is
        /// disposed.
        /// </summary>
        public static void CreateJaltetroDocsZip(Context context, IEnumerable<int> jaltetroDocIds, Stream outputStream, IJCProgress progress = null, CancellationToken? cancelToken = null)
        {
            if (progress != null)
            {
                progress.Reset(CoreStrings.ZippingFilesTxt);
            }

            // The temp files for nested VDR zips are listed in tempCol and deleted when it is
            // disposed. That happens after zip.Save, which matters because entries read their
            // source files only while the zip is saved.
            using (TempFileCollection tempCol = new TempFileCollection())
            using (ZipFile zip = new ZipFile(Encoding.UTF8))
            {                
                foreach (int id in jaltetroDocIds)
                {
                    if (cancelToken != null && cancelToken.Value.IsCancellationRequested)
                    {
                        // When cancellation is requested, the method returns before zip.Save, so
                        // nothing is written to outputStream.
                        return;
                    }
                    var jaltetroDoc = Singleton<JaltetroDocCreator>.Instance.Create(id, context);
                    DateTime? readOn;

                    BTJaltetro.MarkJaltetroDocAsRead(context, id, context.CurrentLoginId, out readOn);

                    string fullPath = "";
                    if (jaltetroDoc.VirtualType == c_VDR)
                    {
                        var jaltetroDocs = new JaltetroDocCollection(context);
                        // Member docs are those whose VDRId is this doc. They are zipped
                        // recursively into the temp file, so a VDR nested inside a VDR recurses
                        // again.
                        var docIds = jaltetroDocs.GetIds(StandardAttributes.Id, new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VDRId, jaltetroDoc.Id, Criterion.Operators.Equal));
                        
                        //Create subdir
                        fullPath= Singleton<TempFileManager>.Instance.GetTempFileName();
                        tempCol.AddFile(fullPath, false);
                        using (var outDirStream = new System.IO.FileStream(fullPath, System.IO.FileMode.Create))
                        {
                            CreateJaltetroDocsZip(context, docIds, outDirStream, progress, cancelToken);
                        }
                        
                        // A nested VDR zip gets a .zip name only when its name lacks one.
                        if (!jaltetroDoc.Name.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                        {
                            jaltetroDoc.Name += ".zip";
                        }
                    }
                    else
                    {
                        // A non-VDR doc is brought to the active bucket when needed before its
                        // path is resolved. A doc whose file is missing gets no entry.
                        PreparePhysicalDocument(jaltetroDoc);
                        fullPath = GetJaltetroPhysicalPath(context, jaltetroDoc);
                    }

                    if (File.Exists(fullPath))
                    {
                        string name = FileHelper.ReplaceInvalidFileNameCharacters(jaltetroDoc.Name, "_");
                        // The folder path becomes a directory inside the archive, with invalid
                        // path characters replaced.
                        var zipfoldername = jaltetroDoc.Folder != null ? Path.Combine(FileHelper.ReplaceInvalidPathCharactersFromPath(jaltetroDoc.Folder.PathValue, "\\"), name) : name;

                        string entryName = zipfoldername;
                        string initialEntryName = entryName;
                        bool valid = false;

                        int i = 1;
                        do
                        {
                            try
                            {
                                // An ArgumentException for a duplicate entry name is retried with
                                // an increment. If "x.pdf" is taken, the next tries are
                                // "x(1).pdf", then "x(2).pdf". The file is only read when the zip
                                // is saved, so fullPath must still exist at that time.
                                zip.AddEntry(entryName, (string entryname, Stream stream) =>
                                {
                                    // Cancellation checked during save writes an empty entry
                                    // instead of the file contents.
                                    if (cancelToken == null || !cancelToken.Value.IsCancellationRequested)
                                    {
                                        using (FileStream fileStream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                        {
                                            fileStream.CopyTo(stream);
                                        }
                                    }
                                });
                                valid = true;                                
                            }
                            catch (ArgumentException)
                            {
                                valid = false;
                                string increment = string.Format("({0})", i);
                                entryName = Path.Combine(Path.GetDirectoryName(initialEntryName), Path.GetFileNameWithoutExtension(initialEntryName) + increment + Path.GetExtension(initialEntryName));
                                i++;
                            }
                        }
                        while (!valid);
                    }
                }

                if (progress != null)
                {
                    // Progress follows the library's save events, so it reflects the entries
                    // written rather than the docs gathered above.
                    zip.SaveProgress += (object sender, SaveProgressEventArgs e) =>
                    {
                        if (progress != null)
                        {
                            progress.Maximum = e.EntriesTotal;
                            progress.Value = e.EntriesSaved;
                            if (e.CurrentEntry != null)
                            {
                                progress.Details = e.CurrentEntry.FileName;
                            }
                        }
                    };
                }

                // All source files are read here, while the entries are written to outputStream.
                zip.Save(outputStream);

                if (progress != null)
                {
                    progress.Details = null;
                }
            }
        }
        #endregion

        #region recovery services

        public static IEnumerable<string> GetRecoverableVirtualTypes()
        {
            // Returns the shared array itself rather than a copy.
            return s_RecoverableVirtualTypes;
        }

        static readonly object s_lock = new object();        
        static string[] s_DeletedVirtualTypes = null;

        /// <summary>
        /// The list is built lazily with double-checked locking. It holds DELETED_ with each
        /// recoverable type prepended.
        /// </summary>
        public static IEnumerable<string> GetDeletedVirtualTypes()
        {
            if (s_DeletedVirtualTypes == null)
            {
                lock (s_lock)
                {
                    if (s_DeletedVirtualTypes == null)
                    {
                        s_DeletedVirtualTypes = s_RecoverableVirtualTypes
                            .Select(x => c_DeletedPrefix + x)
                            .ToArray();
                    }
                }
            }
            return s_DeletedVirtualTypes;
        }

        public static bool IsDeletedForRecovery(JaltetroDoc jaltetroDoc)
        {
            // True for DELETED_WEB, DELETED_WEBSHARED, DELETED_WEB-MINUTEBOOK and
            // DELETED_WEB-BRIEFCASE. The comparison is case-sensitive.
            return GetDeletedVirtualTypes().Contains(jaltetroDoc.VirtualType);
        }

        /// <summary>
        /// This only renames the virtual type, for example "WEB" to "DELETED_WEB". The row and the
        /// file stay in place for Recover.
        /// </summary>
        private static Status DeleteForRecovery(JaltetroDoc jaltetroDoc)
        {
            // Worked case: WEBSHARED becomes DELETED_WEBSHARED. Name-conflict checks consider only
            // WEB and WEBUPLOADING, so they no longer see the doc.
            jaltetroDoc.VirtualType = c_DeletedPrefix + jaltetroDoc.VirtualType;
            // Deleting for recovery pushes LastAccess back by c_DeletedLastAccessOffset years, so
            // a LastAccess in 2024 becomes 2014. Recover adds the same offset back, so both
            // changes must keep using the same constant.
            jaltetroDoc.LastAccess = (jaltetroDoc.LastAccess != null) ? jaltetroDoc.LastAccess.Value.AddYears(-c_DeletedLastAccessOffset) : (jaltetroDoc.FileModification != null) ? jaltetroDoc.FileModification : jaltetroDoc.FileCreation;
            // DeletedDate records the time of deletion; the row itself is kept, not deleted.
            jaltetroDoc.DeletedDate = DateTime.Now;

            var retStatus = jaltetroDoc.Save();

            return retStatus;
        }

        /// <summary>
        /// Recover JaltetroDoc
        /// </summary>
        /// <param name="jaltetroDoc">JaltetroDoc to recover</param>
        /// <returns>
        ///         Status.Success - Correctly recovered
        ///         Status.AlreadyExists - an object already exists with savingMethod undefined
        ///         Status.ForeignObjectIsDeleted - Parent object is deleted
        ///         Status.InvalidObject - Parent object does not accept recovered file
        ///         Status.UnknownError
        /// </returns>
        public static Status Recover(JaltetroDoc jaltetroDoc, JaltetroDocSavingMethod savingMethod, out string errorMsg)
        {
            // Only matter owners are checked. A deleted matter gives ForeignObjectIsDeleted and a
            // closed matter (End set) gives InvalidObject, each with an error message.
            errorMsg = null;
            // The doc must carry the DELETED_ prefix, because its type is restored by dropping the
            // first c_DeletedPrefix.Length characters.
            Context context = jaltetroDoc.Context;

            //check the parent, if parent exists and who you want to recover doc
            if(BTMatter.IsMatterClassId(jaltetroDoc.ObjectClassId))
            {
                var matter = Singleton<MatterCreator>.Instance.Create(jaltetroDoc.ObjectId, context);
                if(matter == null)
                {
                    errorMsg = CoreStrings.ErrorDeletedMatter;
                    return Status.ForeignObjectIsDeleted;
                }
                if(matter.End != null)
                {
                    errorMsg = CoreStrings.ErrorClosedMatter;
                    return Status.InvalidObject;
                }
            }

            //refetch folder
            jaltetroDoc.VirtualType = jaltetroDoc.VirtualType.Substring(c_DeletedPrefix.Length);
            // This reverses the shift made in DeleteForRecovery. LastAccess is read with .Value,
            // so a recoverable doc is expected to have a LastAccess value here. DeleteForRecovery
            // can leave it null when the doc had no LastAccess, FileModification or FileCreation.
            jaltetroDoc.LastAccess = jaltetroDoc.LastAccess.Value.AddYears(c_DeletedLastAccessOffset);
            // The folder is rebuilt by path when it no longer loads. Docs in a VDR get the folder
            // back under the VDR.
            if (jaltetroDoc.Folder == null)
            {
                // FolderId still holds the old id. Its path is read back and the folder is
                // recreated under the owner or under the VDR.
                if (jaltetroDoc.FolderId != null && jaltetroDoc.FolderId != 0)
                {
                    //can be vdr or not
                    var path = new DAJaltetroFolder(context.Storage).GetFolderPath(jaltetroDoc.FolderId.GetValueOrDefault());
                    if (!string.IsNullOrEmpty(path))
                    {
                        if(jaltetroDoc.VDRId != null && jaltetroDoc.VDRId != 0)
                        {
                            jaltetroDoc.Folder = BTJaltetroFolder.GetOrCreateFolder(context, path, ClassIds.Get(typeof(JaltetroDoc)), jaltetroDoc.VDRId.GetValueOrDefault(), true);
                        }
                        else
                        {
                            jaltetroDoc.Folder = BTJaltetroFolder.GetOrCreateFolder(context, path, jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId, true);
                        }                        
                    }
                }
            }
           
            JaltetroFolder jaltetroFolder = jaltetroDoc.Folder;
            if (jaltetroFolder != null)
            {
                //check folder permission
                if (!BTRoleObjectLink.ValidateCurrentRoles(jaltetroFolder.RoleObjectLinks, context, false))
                {
                    errorMsg = CoreStrings.NoReadAccessMsg;
                    return Status.InvalidRight;
                }
            }

            //name
            Status status = Status.Success;

            //check again
            IndexedJaltetroDocCollection jaltetroDocCol = new IndexedJaltetroDocCollection(context, null);
            string fullName = jaltetroDoc.Name;
            string extension = Path.GetExtension(fullName);
            string name = Path.GetFileNameWithoutExtension(fullName);
            // The doc's own id is excluded, so a recovered doc does not conflict with itself.
            ICriteria crit = GetExistingDocCriteria(jaltetroDoc.Id, jaltetroDoc.ObjectId, jaltetroDoc.ObjectClassId, name, extension, jaltetroFolder, savingMethod, jaltetroDoc.VDRId);
            lock (m_JaltetroDocCreationLock)
            {
                if (jaltetroDocCol.Load(crit) == Status.Success && jaltetroDocCol.Count > 0)
                {
                    switch(savingMethod)
                    {
                        case JaltetroDocSavingMethod.Undefined:
                            status = Status.AlreadyExists;
                            break;
                        case JaltetroDocSavingMethod.Rename:
                            // Worked case: recovering "a.pdf" while a live "a.pdf" exists gives "a
                            // (1).pdf".
                            jaltetroDoc.Name = name + " (" + jaltetroDocCol.Count.ToString() + ")" + extension;                            
                            break;
                        // Replace permanently deletes the conflicting live doc, including its
                        // versions and file, before the recovered doc is saved.
                        case JaltetroDocSavingMethod.Replace:
                            var doc = Singleton<JaltetroDocCreator>.Instance.Create(jaltetroDocCol.First().Id, context);
                            if(doc != null)
                            {
                                // The recovered doc is saved only if that permanent delete
                                // succeeded.
                                status = DeleteJALTETRODoc(doc);
                            }
                            break;
                    }
                }

                if (status == Status.Success)
                {
                    jaltetroDoc.Classifications.DisableObligatoryRule = true;
                    status = jaltetroDoc.Save();
                    if (status == Status.Success)
                    {
                        //only log when successfully saved
                        BTBusinessObjectLogging.LogAction(LoggingActions.JaltetroDocRecover, jaltetroDoc, null, jaltetroDoc.ObjectClassId, jaltetroDoc.ObjectId);
                    }
                }
            }            

            return status;
        }

        public static Status MarkJaltetroDocAsRead(Context context, int jaltetroDocId, int userLoginId, out DateTime? readOn)
        {
            // Keeps one read link per doc and user. The first call inserts the link with ReadOn
            // set to now; later calls only fill ReadOn when it is still null, and an existing
            // ReadOn is never changed.
            Status status = Status.Success;

            //first check if there is already a link
            JaltetroDocUserCollection jaltetroDocUsers = new JaltetroDocUserCollection(context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.JaltetroDocId, jaltetroDocId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(JaltetroEntity.JaltetroDocUser, JaltetroDocUserAttributes.UserLoginId, userLoginId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            jaltetroDocUsers.Load(criteria);
            JaltetroDocUser jaltetroDocUser = jaltetroDocUsers.FirstOrDefault();
            // The outer lookup avoids a transaction when a link already exists. Inside the
            // transaction a named lock is taken and the lookup is repeated, so concurrent calls do
            // not create two links.
            if (jaltetroDocUser == null)
            {
                context.Storage.Transaction(new DbStorage.MethodInTransaction(() =>
                {
                    // The lock key is specific to the doc and the user, for example
                    // MarkJaltetroDocAsRead-15-3, so unrelated reads do not wait on each other. If
                    // the lock is not obtained, nothing is inserted and Success is returned.
                    string key = "MarkJaltetroDocAsRead-" + jaltetroDocId.ToString() + "-" + userLoginId.ToString();
                    //avoid many race condition - works only on sqlserver and jetro
                    if (context.Storage.SetLock(key, true) == Status.Success)
                    {
                        //execute again to get new one without other thread created
                        jaltetroDocUsers = new JaltetroDocUserCollection(context);
                        jaltetroDocUsers.Load(criteria);
                        jaltetroDocUser = jaltetroDocUsers.FirstOrDefault();
                        if (jaltetroDocUser == null)
                        {
                            jaltetroDocUser = new JaltetroDocUser(context);
                            jaltetroDocUser.JaltetroDocId = jaltetroDocId;
                            jaltetroDocUser.UserLoginId = userLoginId;
                            jaltetroDocUser.ReadOn = DateTime.Now;
                            return jaltetroDocUser.Save();
                        }
                    }
                    return Status.Success;
                }), false);
            }
            else if (jaltetroDocUser.ReadOn == null)
            {
                jaltetroDocUser.ReadOn = DateTime.Now;
                status = jaltetroDocUser.Save();
            }

            // After the create path, readOn is still null even if a link was just inserted,
            // because jaltetroDocUser is assigned inside the lambda.
            readOn = jaltetroDocUser == null ? null : jaltetroDocUser.ReadOn;
            return status;
        }

        /// <summary>
        /// Without the GED_VERSIONING licence, a new upload replaces the file instead of keeping
        /// versions.
        /// </summary>
        public static JaltetroDocSavingMethod ValidateNewVersion(Context context)
        {
            // A missing validator in the context counts the same as an unregistered licence.
            var validator = context["LicencingValidator"] as ILicencingValidator;
            //GED_VERSIONING Licence
            if (validator == null || !validator.IsRegistered("GED_VERSIONING"))
            {
                return JaltetroDocSavingMethod.Replace;
            }
            return JaltetroDocSavingMethod.NewVersion;
        }

        #endregion

        #region URL Support

        public static bool IsURL(JaltetroDoc jaltetroDoc)
        {
            // Decided from the name alone, by a case-insensitive .url ending.
            return jaltetroDoc.Name.EndsWith(".url", StringComparison.OrdinalIgnoreCase);
        }

        public static string GetURL(JaltetroDoc jaltetroDoc)
        {
            try
            {
                PreparePhysicalDocument(jaltetroDoc);
                // For a .url file, the text after "URL=" on the first such line is returned. Any
                // failure returns null.
                var urlLine = File.ReadLines(GetJaltetroPhysicalPath(jaltetroDoc.Context, jaltetroDoc)).FirstOrDefault(x => x.StartsWith("URL=", StringComparison.OrdinalIgnoreCase));
                if (urlLine != null)
                {
                    // Worked case: the line "URL=abc" yields "abc", with the four-character prefix
                    // removed.
                    urlLine = urlLine.Substring(4);
                    return urlLine;
                }
            }
            catch { }
            return null;
        }

        public static string SetURL(JaltetroDoc jaltetroDoc, string newUrl)
        {
            try
            {
                //parse the file
                PreparePhysicalDocument(jaltetroDoc);
                var path = GetJaltetroPhysicalPath(jaltetroDoc.Context, jaltetroDoc);
                var lines = File.ReadAllLines(path);
                var urlLine = lines.FirstOrDefault(x => x.StartsWith("URL=", StringComparison.OrdinalIgnoreCase));
                if (urlLine != null)
                {
                    if (urlLine.Substring(4) != newUrl)
                    {
                        // Only the first URL= line is replaced, because Array.IndexOf finds the
                        // first equal string.
                        var index = Array.IndexOf(lines, urlLine);
                        lines[index] = "URL=" + newUrl;
                        // The file is rewritten only when the URL differs. The method always
                        // returns null.
                        File.WriteAllLines(path, lines);
                    }
                }
            }
            catch { }
            return null;
        }

        #endregion

        #region JaltetroLock

        /// <summary>
        /// When the GED_LOCK licence is not registered, locks are ignored and anyone can modify a
        /// doc.
        /// </summary>
        public static bool CanModifyLock(JaltetroDoc jaltetroDoc)
        {
            if(!LockDocumentIsRegistered(jaltetroDoc.Context))
            {
                return true;
            }

            // A doc that is not checked out, or that is checked out by the current user, can be
            // modified.
            if(jaltetroDoc.IsCheckedout && jaltetroDoc.CheckoutUserId != jaltetroDoc.Context.CurrentLoginId)
            {
                return false;
            }

            return true;
        }
            
        public static void SetLock(JaltetroDoc jaltetroDoc)
        {
            if(!LockDocumentIsRegistered(jaltetroDoc.Context))
            {
                return;
            }

            if (!CanModifyLock(jaltetroDoc))
            {                
                // The lock is refused when another user already holds it.
                throw new Exception(CoreStrings.TxtFailLock1);
            }
        
            // Only the checkout fields are set here. The caller must save the doc for the lock to
            // persist.
            jaltetroDoc.IsCheckedout = true;
            jaltetroDoc.CheckoutUserId = jaltetroDoc.Context.CurrentLoginId;
            jaltetroDoc.CheckoutTime = DateTime.Now;
        }

        public static void Unlock(JaltetroDoc jaltetroDoc, bool force = false)
        {
            
                // force skips the owner check only for users who hold the unlock right. Everyone
                // else must be able to modify the lock.
                if (!force || !Singleton<PermissionManager>.Instance.HasAccess((int)FeatureIds.DocumentUnlockAllFeature, (int)FeaturePermission.ACCESSIBLE, jaltetroDoc.Context))
                {
                    if (!CanModifyLock(jaltetroDoc))
                    {
                        throw new System.Exception(CoreStrings.TxtFailUnLock1);
                    }
                }
            

            // Clears the checkout fields in memory, and saving is left to the caller. Without the
            // licence CanModifyLock returns true, so unlocking always passes the check.
            jaltetroDoc.IsCheckedout = false;
            jaltetroDoc.CheckoutUser = null;
            jaltetroDoc.CheckoutTime = null;
        }

        public static bool LockDocumentIsRegistered(Context context)
        {
            var validator = context["LicencingValidator"] as ILicencingValidator;           
            return validator != null && validator.IsRegistered("GED_LOCK");
        }

        #endregion

        #region BOJaltetroGroup

        /// <summary>
        /// Only rows that are not deleted are counted. Recoverable types add DELETED_ variants, and
        /// if alive docs are excluded those variants are still added. If nothing matches, -1 is
        /// passed as the default for the sum.
        /// </summary>
        public static decimal GetSize(Context context, bool includeAlive = true, bool includeRecoverable = false, ICriteria optionalCriteria = null)
        {
            JaltetroDocCollection col = new JaltetroDocCollection(context);
            Criteria crit = new Criteria();
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            // Worked case: with includeAlive and includeRecoverable both true, the list is WEB,
            // WEBSHARED, DELETED_WEB and DELETED_WEBSHARED.
            List<string> types = new List<string>();
            if(includeAlive)
            {
                types.Add(c_Web);
                types.Add(c_VirtualWeb);
            }
            if(includeRecoverable)
            {
                // A copy of the list is iterated, because entries are added to it during the loop.
                if (types.Count > 0)
                {
                    foreach (var type in types.ToArray())
                    {
                        types.Add(c_DeletedPrefix + type);
                    }
                }
                else
                {
                    types.Add(BTJaltetro.c_DeletedPrefix + BTJaltetro.c_Web);
                    types.Add(BTJaltetro.c_DeletedPrefix + BTJaltetro.c_VirtualWeb);
                }
            }
            crit.Add(new Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VirtualType, types.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
            if (optionalCriteria != null)
            {
                crit.Add(optionalCriteria, Criteria.LogicalOperartors.And);
            }
            decimal size = -1;
            return col.QueryAggregate(AggregateFunctions.Sum, JaltetroDocAttributes.Size, crit, size);
        }

        #endregion

        #region Extension

        public static string GetExtensionLongName(string shortname)
        {
            // Maps an icon key to its display text. Unknown keys are returned unchanged.
            switch (shortname)
            {
                case "FileTypeImageIcon": return CoreStrings.FileTypeImageExt;
                case "FileTypeZipIcon": return CoreStrings.FileTypeZipExt;
                case "FileTypeWebIcon": return CoreStrings.FileTypeWebExt;
                case "FileTypeXMLIcon": return CoreStrings.FileTypeXMLExt;
                case "FileTypeEmailIcon": return CoreStrings.FileTypeEmailExt;
                case "FileTypePDFIcon": return CoreStrings.FileTypePDFExt;
                case "FileTypeWordIcon": return CoreStrings.FileTypeWordExt;
                case "FileTypeCSVIcon": return CoreStrings.FileTypeCSVExt;
                case "FileTypeUrlIcon": return CoreStrings.FileTypeUrlExt;
                case "FileTypeVideoIcon": return CoreStrings.FileTypeVideoExt;
                case "FileTypeTextIcon": return CoreStrings.FileTypeTextExt;
                case "FileTypeXLSIcon": return CoreStrings.FileTypeXLSExt;
                case "FileTypeAudioIcon": return CoreStrings.FileTypeAudioExt;
                case "FileTypePPTIcon": return CoreStrings.FileTypePPTExt;
                default: return shortname;
            }
        }

        #endregion        

        #region HISTORIQUE

        public static long GetVersionsCount(int jaltetroDocId, Context context)
        {            
            // Counts every version row of the doc, with no condition on the deleted flag.
            JaltetroDocVersionCollection jaltetroDocVersions = new JaltetroDocVersionCollection(context);
            return jaltetroDocVersions.QueryCount(new Criterion(JaltetroEntity.JaltetroDocVersion, JaltetroDocVersionAttributes.JaltetroDocId, jaltetroDocId, Criterion.Operators.Equal));
        }

        public static JaltetroDocVersionCollection GetVersions(int jaltetroDocId, int offset, uint limit, Context context, SortDescriptor sortDesc = null)
        {
            JaltetroDocVersionCollection jaltetroDocVersions = new JaltetroDocVersionCollection(context);
            // The default order is newest id first. A load that fails returns null, not an empty
            // collection.
            if (sortDesc != null)
            {
                jaltetroDocVersions.SortDescriptor = sortDesc;
            }
            else
            {
                jaltetroDocVersions.SortDescriptor.Add(JaltetroEntity.JaltetroDocVersion, StandardAttributes.Id, SortOrder.Descending);
            }
            Status st = jaltetroDocVersions.Load(new Criterion(JaltetroEntity.JaltetroDocVersion, JaltetroDocVersionAttributes.JaltetroDocId, jaltetroDocId, Criterion.Operators.Equal), (uint)offset, limit);
            if (st != Status.Success)
                return null;
            return jaltetroDocVersions;
        }

        #endregion

        #region JaltetroDocVersion report
        public static long CountJaltetroVersionReport(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null)
        {
            // The search words match only version comments, one LIKE per word, joined by AND.
            JaltetroDocVersionReport col = new JaltetroDocVersionReport(context);

            Criteria searchCriteria = BuildJaltetroVersionReportCriteria(searchWords, filters, additionalCriteria);

            return col.QueryCount(searchCriteria);
        }

        public static JaltetroDocVersionReport LoadJaltetroVersionReport(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            JaltetroDocVersionReport col = new JaltetroDocVersionReport(context);

            Criteria searchCriteria = BuildJaltetroVersionReportCriteria(searchWords, filters, additionalCriteria);
            col.SortDescriptor = sortDescriptor;

            Status st = Status.Success;
            if (attributes != null)
            {
                st = col.Query(attributes, searchCriteria, offset: offset, limit: limit);
            }
            else
            {
                st = col.Load(searchCriteria, offset: offset, limit: limit);
            }
            if (st != Status.Success)
            {
                col = null;
            }
            return col;
        }

        public static void SyncJaltetroDocVersionReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            // The sync works on a new version-report data access object built over the context's
            // storage.
            DAJaltetroDocVersionReport reportInstance = new DAJaltetroDocVersionReport(context.Storage);
            Criteria searchCriteria = BuildJaltetroVersionReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);

            BTFilter.SyncFilters(reportInstance, searchCriteria, filters, context);
        }

        private static Criteria BuildJaltetroVersionReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            Criteria searchCriteria = new Criteria();
            if (searchWords != null)
            {
                foreach (string searchWord in searchWords.Where(x => !string.IsNullOrWhiteSpace(x)))
                {
                    Criteria c = new Criteria();
                    c.Add(new Criterion(JaltetroEntity.JaltetroDocVersion, JaltetroDocVersionAttributes.Comments, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
                    searchCriteria.Add(c, Criteria.LogicalOperartors.And);
                }
            }

            // Deleted version rows are always excluded, even when there are no other conditions.
            searchCriteria.Add(new Criterion(JaltetroEntity.JaltetroDocVersion, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            if (filters != null)
            {
                searchCriteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);
            }

            if (additionalCritria != null)
            {
                searchCriteria.Add(additionalCritria, Criteria.LogicalOperartors.And);
            }

            // The deleted-flag criterion is always added, so this builder never returns null.
            if (!searchCriteria.IsEmpty)
                return searchCriteria;
            else
                return null;
        }
        #endregion
    }
}
