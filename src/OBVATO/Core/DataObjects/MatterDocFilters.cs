/*
 * Builds the filter set for reports over matters and their documents: one document-status filter
 * with fixed values, five matter filters over type, state, responsible, assignees and office, and
 * reference-role filters chosen by key prefix. Each matter filter is created only when the context
 * passes its permission check, and the office filter also needs a multi-bureau setup; otherwise
 * its creator returns null. CreateFilter maps a key to its creator, GetDefaultFilters and
 * GetAllFilters gather the creators into lists, and Initialize adds the defaults before the base
 * initialization runs. Items are loaded from the context only when loadItems is true.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Core.DataObjects
{
    public class MatterDocFilters : FilterCollection
    {
        public const string c_JaltetroDocStatus = "gdedoc_status";

        /// <summary>
        /// Class ids of the six matter classes, resolved once through ClassIds.Get when the type is
        /// first initialized.
        /// </summary>
        private static int[] m_ObjectClassIds = new int[]
        {
           OBVATO.Classes.ClassIds.Get(typeof(Matter)), OBVATO.Classes.ClassIds.Get(typeof(CorporateBookMatter)),
           OBVATO.Classes.ClassIds.Get(typeof(DevMatter)), OBVATO.Classes.ClassIds.Get(typeof(FormMatter)),
           OBVATO.Classes.ClassIds.Get(typeof(EmployeeMatter)), OBVATO.Classes.ClassIds.Get(typeof(ClientMatter))
        };

        public const string c_MatterTypeKey = "matter_types";        

        public const string c_MatterStateKey = "matter_state";
        public const string c_ResponsibleKey = "matter_responsibles";
        /// <summary>
        /// Reference-role filters have no fixed key: any key beginning with this prefix is routed
        /// to CreateRefRoleFilter, so no other key may start with it.
        /// </summary>
        public const string c_ReferenceRolePrefix = "matter_refrole";
        public const string c_AssigneesKey = "matter_assignees";
        public const string c_InfoBureauKey = "matter_infobureau";

        /// <summary>
        /// The document-status filter sits in the gdedoc group, and the five matter filters all sit
        /// in the matter group.
        /// </summary>
        public const string c_JaltetroDocFilterGroup = "gdedoc";
        public const string c_MatterFilterGroup = "matter";

        public MatterDocFilters(Context context) : base(context)
        {
        }

        /// <summary>
        /// The defaults are added first, using the same loadItems flag, so they are already in the
        /// collection when base.Initialize runs; a null or empty result adds nothing.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            var filters = GetDefaultFilters(loadItems);
            if (filters != null && filters.Any())
            {
                this.AddRange(filters);
            }
            base.Initialize(loadItems);
        }

        /// <summary>
        /// Exact keys are matched first, then any key beginning with matter_refrole goes to
        /// CreateRefRoleFilter, which ignores loadItems; keys matching neither are handed to the
        /// base implementation.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_JaltetroDocStatus:
                    return CreateJaltetroDocStatusFilter(loadItems);
                case c_MatterTypeKey:
                    return CreateMatterTypeFilter(loadItems);
                case c_MatterStateKey:
                    return CreateStatusFilter(loadItems);
                case c_ResponsibleKey:
                    return CreateResponsibleFilter(loadItems);
                case c_AssigneesKey:
                    return CreateAssigneeFilter(loadItems);
                case c_InfoBureauKey:
                    return CreateInfoBureauFilter(loadItems);
                default:
                    // A null key reaches this default branch, and StartsWith then throws before
                    // base.CreateFilter is reached.
                    if (key.StartsWith(c_ReferenceRolePrefix))
                    {
                        return CreateRefRoleFilter(key);
                    }
                    break;
            }
            return base.CreateFilter(key, loadItems);
        }

        /// <summary>
        /// Runs the same six creators as GetDefaultFilters, in the same order, then appends the
        /// reference-role filters; loadItems defaults to false here, so items load only when asked.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            List<IFilter> lfilters = new List<IFilter>();
            lfilters.AddIfNotNull(CreateJaltetroDocStatusFilter(loadItems));
            lfilters.AddIfNotNull(CreateMatterTypeFilter(loadItems));
            lfilters.AddIfNotNull(CreateStatusFilter(loadItems));
            lfilters.AddIfNotNull(CreateResponsibleFilter(loadItems));
            lfilters.AddIfNotNull(CreateAssigneeFilter(loadItems));
            lfilters.AddIfNotNull(CreateInfoBureauFilter(loadItems));

            var refRoles = GetAllRefRolesFilter();
            if ( refRoles != null && refRoles.Any())
            {
                lfilters.AddRange(refRoles);
            }

            return lfilters;
        }


        /// <summary>
        /// The defaults are the six fixed filters without reference roles; a creator that returns
        /// null for lack of permission is passed to AddIfNotNull.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            List<IFilter> lfilters = new List<IFilter>();
            lfilters.AddIfNotNull(CreateJaltetroDocStatusFilter(loadItems));
            lfilters.AddIfNotNull(CreateMatterTypeFilter(loadItems));
            lfilters.AddIfNotNull(CreateStatusFilter(loadItems));
            lfilters.AddIfNotNull(CreateResponsibleFilter(loadItems));
            lfilters.AddIfNotNull(CreateAssigneeFilter(loadItems));
            lfilters.AddIfNotNull(CreateInfoBureauFilter(loadItems));
            return lfilters;
        }

        /// <summary>
        /// There is no permission check here, so this creator never returns null; it targets the
        /// document VirtualType attribute, and without loadItems it comes back with no items.
        /// </summary>
        public StringArrayINFilter CreateJaltetroDocStatusFilter(bool loadItems)
        {
            StringArrayINFilter docStatus = new StringArrayINFilter(CoreStrings.JaltetroDocUploadStatus, MatterDocFilters.c_JaltetroDocStatus, IndexedJaltetroEntity.Doc, IndexedJaltetroDocAttributes.VirtualType, false)
            {
                AsAlias = MatterDocReportAttributes.DocStatus
                ,
                GroupKey = c_JaltetroDocFilterGroup
                ,
                GroupName = CoreStrings.JaltetroDocFilterGroup
            };
            if (loadItems)
            {
                docStatus.Add(new FilterItem("TOBEUPLOADED", false));
                docStatus.Add(new FilterItem("UPLOADED", false));
                docStatus.Add(new FilterItem("UPLOADING", false));
                docStatus.Add(new FilterItem("WAITINGUPLOAD", false));
            }
            return docStatus;
        }

        /// <summary>
        /// Returns null when the permission check fails; otherwise the filter over matter Type is
        /// filled, when loadItems is set, from the matter-type classification system.
        /// </summary>
        public IntArrayINFilter CreateMatterTypeFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(-729, 1, this.Context))
            {
                IntArrayINFilter matterTypeFilter = new IntArrayINFilter(CoreStrings.MatterTypes, c_MatterTypeKey, IndexedDataEntity.Matter, IndexedMatterAttributes.Type, false)
                {
                    AsAlias = MatterDocReportAttributes.MatterType
                    ,
                    GroupKey = c_MatterFilterGroup
                    ,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                if (loadItems)
                {
                    this.PopulateSystemClassDefFilter(matterTypeFilter, ClassificationSystemIds.MatterTypes, this.Context, false);
                }
                return matterTypeFilter;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Same pattern as the type filter, but over MatterState, filled from the matter-status
        /// classification system.
        /// </summary>
        public IntArrayINFilter CreateStatusFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(-746, 1, this.Context))
            {
                IntArrayINFilter statusFilter = new IntArrayINFilter(CoreStrings.MatterState, c_MatterStateKey, IndexedDataEntity.Matter, IndexedMatterAttributes.MatterState, false)
                {
                    AsAlias = MatterDocReportAttributes.MatterState
                    ,
                    GroupKey = c_MatterFilterGroup
                    ,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                if (loadItems)
                {
                    this.PopulateSystemClassDefFilter(statusFilter, ClassificationSystemIds.MatterStatus, this.Context, false);
                }
                return statusFilter;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null without permission; otherwise the filter over ResponsibleId is returned,
        /// with or without items depending on the lookups below.
        /// </summary>
        public IntArrayINFilter CreateResponsibleFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(-735, 1, this.Context))
            {
                IntArrayINFilter responsibleFilter = new IntArrayINFilter(CoreStrings.Responsible, c_ResponsibleKey, IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, false)
                {
                    AsAlias = MatterDocReportAttributes.MatterResponsibles
                    ,
                    GroupKey = c_MatterFilterGroup
                    ,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                if (loadItems)
                {
                    var employees = new EmployeeCollection(this.Context);
                    // Utilisation de Actor
                    if (employees.Query(new Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId }) == 0 && employees.Count > 0)
                    {
                        var actors = new ActorCollection(this.Context);
                        actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                        // Each employee contributes its ActorId; the actors are then limited to
                        // these ids with an In criterion and sorted by FullName ascending, so
                        // items appear in name order.
                        int[] actorIds = employees.Select(x => { return x.ActorId; }).ToArray();
                        // If this query does not return 0, no items are added, but the filter is
                        // still returned.
                        if (actors.Query(new Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type }, new Criterion(BusinessEntity.Actor, StandardAttributes.Id, actorIds, Criterion.Operators.In)) == 0)
                        {
                            foreach (var actor in actors)
                            {
                                // Each item uses the actor Id as its value and DisplayName as its
                                // label.
                                responsibleFilter.Add(new FilterItem(actor.Id, actor.DisplayName, false));
                            }
                        }
                    }                    
                }
                return responsibleFilter;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Delegates to the base reference-role helper with this class's prefix, group name and
        /// report alias; loadItems is not passed on.
        /// </summary>
        private IFilter CreateRefRoleFilter(string key)
        {
            return CreateReferenceRoleFilter(key, MatterDocFilters.c_ReferenceRolePrefix, "refrole", CoreStrings.ReferenceRolesFilterGroup, MatterDocReportAttributes.MatterRefRoles);
        }

        /// <summary>
        /// Both permission checks must pass, otherwise null. This is an overlap filter over the
        /// AssigneeIds array rather than an IN filter over a single id.
        /// </summary>
        public IntArrayOVERLAPFilter CreateAssigneeFilter(bool loadItems = true)
        {
            if (Singleton<PermissionManager>.Instance.HasAccess(-910, 1, this.Context)
                && Singleton<PermissionManager>.Instance.HasAccess(-737, 1, this.Context))
            {
                IntArrayOVERLAPFilter assigneeFilter = new IntArrayOVERLAPFilter(CoreStrings.MatterAssignee, c_AssigneesKey, IndexedDataEntity.Matter, IndexedMatterAttributes.AssigneeIds, false)
                {
                    AsAlias = MatterDocReportAttributes.MatterAssignees
                    ,
                    GroupKey = c_MatterFilterGroup
                    ,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                if (loadItems)
                {
                    var employees = new EmployeeCollection(this.Context);
                    // Utilisation de Actor
                    if (employees.Query(new Enum[] { StandardAttributes.Id, EmployeeAttributes.ActorId }) == 0 && employees.Count > 0)
                    {
                        var actors = new ActorCollection(this.Context);
                        actors.SortDescriptor.Add(BusinessEntity.Actor, ActorAttributes.FullName, SortOrder.Ascending);
                        int[] actorIds = employees.Select(x => { return x.ActorId; }).ToArray();
                        if (actors.Query(new Enum[] { StandardAttributes.Id, MoralActorAttributes.Name, PhysicalActorAttributes.FirstName, PhysicalActorAttributes.LastName, ActorAttributes.Type }, new Criterion(BusinessEntity.Actor, StandardAttributes.Id, actorIds, Criterion.Operators.In)) == 0)
                        {
                            foreach (var actor in actors)
                            {
                                assigneeFilter.Add(new FilterItem(actor.Id, actor.DisplayName, false));
                            }
                        }
                    }
                       
                }
                return assigneeFilter;
            }
            else
            {
                return null;
            }
        }
        
        public IntArrayINFilter CreateInfoBureauFilter(bool loadItems = true)
        {
            // The condition short-circuits: without multiple bureaux the permission is not
            // checked, and null is returned.
            if (BTInfoBureau.IsMultiBureau(this.Context) && Singleton<PermissionManager>.Instance.HasAccess(-747, 1, this.Context))
            {
                IntArrayINFilter infobureauFilter = new IntArrayINFilter(CoreStrings.BureauTitle, c_InfoBureauKey, IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, false)
                {
                    AsAlias = MatterDocReportAttributes.MatterOffice
                    ,
                    GroupKey = c_MatterFilterGroup
                    ,
                    GroupName = CoreStrings.MatterFilterGroup
                };
                if (loadItems)
                {
                    var infoBureauxCollection = new InfoBureauCollection(this.Context);
                    // The query result is not tested, so the items are whatever the collection
                    // holds afterwards, each labelled by its Identifiant.
                    infoBureauxCollection.Query(new Enum[] { StandardAttributes.Id, InfoBureauAttributes.Identifiant });
                    foreach (var infoBureau in infoBureauxCollection)
                    {
                        infobureauFilter.Add(new FilterItem(infoBureau.Id, infoBureau.Identifiant, false));
                    }
                }
                return infobureauFilter;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Called only from GetAllFilters, so reference-role filters never appear among the
        /// defaults.
        /// </summary>
        private IEnumerable<IFilter> GetAllRefRolesFilter()
        {
            return GetAllReferenceRolesFilter(c_ReferenceRolePrefix, CoreStrings.ReferenceRolesFilterGroup, MatterDocReportAttributes.MatterRefRoles);
        }
    }
}
