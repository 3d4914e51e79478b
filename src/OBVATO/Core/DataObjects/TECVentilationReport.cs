/*
 * Defines report types that load rows through a data-access collector and wrap each row's
 * attributes in an item. It also defines the filter set and item classes for the matter intervenor
 * conflict report. Each BaseReport subclass builds its collector from the context's storage and
 * supplies an item factory; the conflict report also passes its matter ids to the collector. The
 * filter collection builds a conflict-status filter, a relation-type filter and classification
 * filters aliased to the report item's attributes. Items read typed values from their attributes,
 * and the shared base item turns encoded relation records into display text while caching actor
 * names.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Classes;
using OBVATO.Core.Audit;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The rows of this report come from DATECVentilationReport over the context's storage, and
    /// each row's attributes become one TECVentilationReportItem.
    /// </summary>
    public class TECVentilationReport : BaseReport<TECVentilationReportItem>
    {
        #region Public members

        public const string c_Prefix = "tecvr";

        #endregion

        #region Constructors

        public TECVentilationReport(Context context)
            : base(context)
        {
        }

        #endregion

        #region Protected members

        /// <summary>
        /// A new collector is created on each call and bound to whatever storage Context holds at
        /// that moment.
        /// </summary>
        internal override DataAccessCollector GetDAInstance()
        {
            return new DATECVentilationReport(Context.Storage);
        }

        /// <summary>
        /// Each item keeps the report's context for its own lookups.
        /// </summary>
        protected override TECVentilationReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new TECVentilationReportItem(attributes, Context);
        }

        #endregion

        #region Private members

        private Logger m_logger;

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.TECVentilationReport");
                }
                return m_logger;
            }
        }

        #endregion
    }

    /// <summary>
    /// This report is limited to the matter ids given at construction, and those ids reach the data
    /// layer only through GetDAInstance.
    /// </summary>
    public class MatterIntervenorConflictReport : BaseReport<MatterIntervenorConflictReportItem>
    {
        #region Public members

        public MatterIntervenorConflictReport(int[] matterIds, Context context)
            : base(context)
        {
            // The caller's array is kept, not copied, so the caller's later changes to it show up
            // in the ids given to each new collector.
            m_MatterIds = matterIds;
        }

        #endregion
        #region Protected members

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAMatterIntervenorConflictReport(Context.Storage, m_MatterIds);
        }

        protected override MatterIntervenorConflictReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new MatterIntervenorConflictReportItem(attributes, Context);
        }

        private int[] m_MatterIds { get; set; }

        private Logger m_logger;
        #endregion

        #region Private members

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterIntervenorConflictReport");
                }
                return m_logger;
            }
        }

        #endregion
    }

    /// <summary>
    /// Groups the conflict report's filters: conflict status, relation types, and classification
    /// filters for intervenors, intervenor relations and colleagues.
    /// </summary>
    public class MatterIntervenorConflictReportFilters : FilterCollection
    {
        #region Constants

        private const string c_reportGroupKey = "matter_interv_report";
        private const string c_conflictStatusKey = "conflict_status";
        private const string c_intervRelationsKey = "intervenor_relations";
        #endregion

        #region Constructors
        public MatterIntervenorConflictReportFilters(Context context)
            : base(context)
        {
        }
        #endregion

        #region Override members

        /// <summary>
        /// The default filters are added before base.Initialize runs, so they are already in the
        /// collection for that step. Nothing is added when the list is null or empty.
        /// </summary>
        public override void Initialize(bool loadItems = true)
        {
            var defaultFilters = GetDefaultFilters(loadItems);
            if (defaultFilters != null
                && defaultFilters.Any())
            {
                this.AddRange(defaultFilters);
            }

            base.Initialize(loadItems);
        }

        /// <summary>
        /// The two fixed keys get their own filters. Any other key is searched for among the
        /// classification filters, and if none matches, the base implementation handles it.
        /// </summary>
        public override IFilter CreateFilter(string key, bool loadItems = true)
        {
            switch (key)
            {
                case c_conflictStatusKey:
                    return CreateConflictStatusFilter(loadItems);

                // This literal must stay equal to the key set in CreateRelationTypeFilter, or the
                // filter can no longer be found by key.
                case "relationtypes":
                    return CreateRelationTypeFilter(loadItems);

                default:
                    // The classification filters are built here with item loading requested
                    // whatever loadItems says. The first one whose key matches is returned;
                    // otherwise the break leads to the base lookup.
                    foreach (ClassificationFilter classificationFilter in AddClassificationsFilter(new int[] { ClassIds.Get(typeof(Intervenor)), ClassIds.Get(typeof(IntervenorRelation)), ClassIds.Get(typeof(Colleague)) }
                        , IndexedDataEntity.MatterActor
                        , IndexedMatterActorAttributes.RelationClassItemIds
                        , IndexedMatterActorAttributes.RelationClassDefIds
                        , true
                        , MatterIntervenorConflictReportItemAttributes.RelationsIds
                        , MatterIntervenorConflictReportItemAttributes.RelationsClassDefIds
                        , null
                        , true
                        , false))
                    {
                        if (classificationFilter.Key == key)
                        {
                            return classificationFilter;
                        }
                    }
                    break;
            }

            return base.CreateFilter(key, loadItems);
        }

        /// <summary>
        /// The list is built in a fixed order: conflict status, relation types, then the
        /// classification filters. The first two are new objects on each call.
        /// </summary>
        public override IEnumerable<IFilter> GetAllFilters(bool loadItems = false)
        {
            var result = new List<IFilter>();
            result.Add(CreateConflictStatusFilter(loadItems));
            result.Add(CreateRelationTypeFilter(loadItems));

            // Unlike the lookup in CreateFilter, item loading here follows loadItems, and the
            // ninth argument is false instead of true.
            foreach (ClassificationFilter classificationFilter in AddClassificationsFilter(new int[] { ClassIds.Get(typeof(Intervenor)), ClassIds.Get(typeof(IntervenorRelation)), ClassIds.Get(typeof(Colleague)) }
                , IndexedDataEntity.MatterActor
                , IndexedMatterActorAttributes.RelationClassItemIds
                , IndexedMatterActorAttributes.RelationClassDefIds
                , loadItems
                , MatterIntervenorConflictReportItemAttributes.RelationsIds
                , MatterIntervenorConflictReportItemAttributes.RelationsClassDefIds
                , null
                , false
                , false))
            {
                result.Add(classificationFilter);
            }

            return result;
        }

        /// <summary>
        /// The defaults are the full list, so Initialize adds the same set that GetAllFilters
        /// returns.
        /// </summary>
        public override IEnumerable<IFilter> GetDefaultFilters(bool loadItems = false)
        {
            return GetAllFilters(loadItems);
        }
        #endregion

        #region Protected members

        #endregion

        #region Private members

        /// <summary>
        /// Crée le filtre Status de conflit
        /// </summary>
        private IFilter CreateConflictStatusFilter(bool loadItems = true)
        {
            // This filter matches ConflictStatus state values and maps them to the item's
            // ConflictStatus column. Its empty-filter label is the Pending description.
            var conflictStatusFilter = new IntArrayINFilter(CoreStrings.ConflictStatusTxt
                   , c_conflictStatusKey
                   , BusinessEntity2.ConflictStatus
                   , ConflictStatusAttributes.State
                   , true)
            {
                AsAlias = MatterIntervenorConflictReportItemAttributes.ConflictStatus,
                EmptyFilterName = ConflictStatusState.ConflictPending.GetEnumDescription()
            };

            // Without loadItems, the filter is returned with no items. With loadItems, the empty
            // item comes first with id -1 and the Unknown label, followed by Accepted, Denied,
            // Detected and Pending, each keyed by its enum value.
            if (loadItems)
            {
                conflictStatusFilter.Add(new EmptyFilterItem(-1, ConflictStatusState.ConflictUnknown.GetEnumDescription()));
                conflictStatusFilter.Add(new FilterItem((int)ConflictStatusState.ConflictAccepted, ConflictStatusState.ConflictAccepted.GetEnumDescription(), false));
                conflictStatusFilter.Add(new FilterItem((int)ConflictStatusState.ConflictDenied, ConflictStatusState.ConflictDenied.GetEnumDescription(), false));
                conflictStatusFilter.Add(new FilterItem((int)ConflictStatusState.ConflictDetected, ConflictStatusState.ConflictDetected.GetEnumDescription(), false));
                conflictStatusFilter.Add(new FilterItem((int)ConflictStatusState.ConflictPending, ConflictStatusState.ConflictPending.GetEnumDescription(), false));
            }
            return conflictStatusFilter;
        }

        /// <summary>
        /// Crée le filtre type de relation
        /// </summary>
        private IntArrayOVERLAPFilter CreateRelationTypeFilter(bool loadItems)
        {
            // This filter matches against the indexed matter-actor RelationTypes array and maps to
            // the item's RelationsTypes column. Its key "relationtypes" is the one CreateFilter
            // switches on.
            var relationTypeFilter = new IntArrayOVERLAPFilter(CoreStrings.IntervenorTypes
              , "relationtypes"
              , IndexedDataEntity.MatterActor
              , IndexedMatterActorAttributes.RelationTypes) { AsAlias = MatterIntervenorConflictReportItemAttributes.RelationsTypes };

            // Eleven choices are added, one for each listed standard class type, each keyed by the
            // enum's integer value and labelled with its class type name.
            if (loadItems)
            {
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Intervenor, CoreStrings.IntervenorClassTypeName, false));
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.IntervenorRelation, CoreStrings.IntervenorRelationClassTypeName, false));
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Employee, CoreStrings.EmployeeClassTypeName, false));
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Colleague, CoreStrings.ColleagueClassTypeName, false));
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.CorporationInfo, CoreStrings.CorporationInfoClassTypeName, false));
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Administrator, CoreStrings.AdministratorClassTypeName, false));
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Director, CoreStrings.DirectorClassTypeName, false));
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Shareholder, CoreStrings.ShareholderClassTypeName, false));
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Accountant, CoreStrings.AccountantClassTypeName, false));
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.AccountantFirmRelation, CoreStrings.AccountantFirmRelationTypeName, false));
                relationTypeFilter.Add(new FilterItem((int)StandardClassTypes.Incorporator, CoreStrings.IncorporatorClassTypeName, false));
            }
            return relationTypeFilter;
        }

        #endregion

        #region Synchronization

        /// <summary>
        /// BTIdNumber synchronizes this collection first, and then the base synchronization runs
        /// with the same search words, criteria and flag.
        /// </summary>
        public override void SyncFilters(Context context, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            BTIdNumber.SyncFilters(context, this, searchWords, additionalCriteria, syncWithSearchWordsOnly);
            base.SyncFilters(context, searchWords, additionalCriteria, syncWithSearchWordsOnly);
        }

        #endregion
    }

    /// <summary>
    /// A report row for one actor on one matter with its conflict status. Its getters read from
    /// Attributes, and its Relations text is built from the RelationsIds attribute.
    /// </summary>
    public class MatterIntervenorConflictReportItem : ActorMatterBaseReportItem
    {
        #region Constructors

        public MatterIntervenorConflictReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
            // The RelationsIds attribute is taken as a string array of encoded relation records.
            // When it holds anything else, RelationsTypeIds is null and Relations returns an empty
            // string.
            RelationsTypeIds = Attributes[MatterIntervenorConflictReportItemAttributes.RelationsIds] as string[];
        }

        #endregion

        #region Public members

        #region ActorMatterIntervConflictReportAttributes getters

        public int ActorId
        {
            // Each getter converts from Attributes on every access; no value is stored on the
            // item.
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.ActorId].CastTo<int>(); }
        }

        public int MatterId
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.MatterId].CastTo<int>(); }
        }

        public string ActorName
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.ActorName].CastTo<string>(); }
        }

        public int ActorType
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.ActorType].CastTo<int>(); }
        }

        public int ActorGender
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.Gender].CastTo<int>(); }
        }

        public int ActorLawyerId
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.LawyerId].CastTo<int>(); }
        }

        public DateTime? ActorEndDate
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.EndDate].CastTo<DateTime?>(); }
        }

        public int[] RelationsClassDefIds
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.RelationsClassDefIds].CastTo<int[]>(); }
        }

        public int[] RelationsIds
        {
            // RelationsIds and RelationsTypes use an as cast, so they return null when the
            // attribute does not hold an int array.
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.RelationsIds] as int[]; }
        }

        public int[] RelationsTypes
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.RelationsTypes] as int[]; }
        }

        public long NoteCount
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.NoteCount].CastTo<long>(); }
        }

        public long GedCount
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.GedCount].CastTo<long>(); }
        }

        public int ConflictStatus
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.ConflictStatus].CastTo<int>(); }
        }

        public int ConflictId
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.ConflictId].CastTo<int>(); }
        }

        public DateTime? LastModification
        {
            get { return Attributes[MatterIntervenorConflictReportItemAttributes.LastModification].CastTo<DateTime?>(); }
        }
        #endregion

        #endregion
    }

    /// <summary>
    /// Base for actor-matter report rows. It holds the encoded relation records and a per-item
    /// cache of actor display names used to describe them.
    /// </summary>
    public class ActorMatterBaseReportItem : BaseReportItem
    {
        #region Member Fields

        private string[] m_RelationsTypeIds;

        #endregion

        #region Constructor

        public ActorMatterBaseReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
            // Each item starts with its own empty name cache. The public setter lets a caller give
            // several items one shared dictionary.
            ActorNames = new Dictionary<int, string>();
        }

        #endregion

        #region Public Members

        #region Properties

        /// <summary>
        /// The text is rebuilt on each read in the default language, because no language code is
        /// passed.
        /// </summary>
        public string Relations
        {
            get
            {
                return GetRelationDescription(RelationsTypeIds, null);
            }
        }

        protected string[] RelationsTypeIds
        {
            get { return m_RelationsTypeIds; }
            set
            {
                if (m_RelationsTypeIds != value)
                {
                    m_RelationsTypeIds = value;
                }
            }
        }

        public Dictionary<int, string> ActorNames { get; set; }

        #endregion

        #region Found in MatterActorReportItem

        /// <summary>
        /// Each record is decoded into one label, and the labels are joined with ", ". A null or
        /// empty array gives an empty string.
        /// </summary>
        public string GetRelationDescription(string[] records, string languageCode = null)
        {
            var list = new List<string>();
            if (records == null)
                return string.Empty;
            // ex: {2,6475,22220}

            foreach (var record in records)
            {
                // Splitting on braces and commas and dropping empty parts turns the example into
                // ["2", "6475", "22220"]: class type, function item id and actor id. A record that
                // does not give exactly three parts, or whose first part is not a number, is
                // skipped.
                string[] splittedRecord = record.Split(new char[] { '{', ',', '}' }, StringSplitOptions.RemoveEmptyEntries);
                int type;
                if (splittedRecord.Length == 3 && int.TryParse(splittedRecord[0], out type))
                {
                    var relationName = new StringBuilder();
                    // Employee and CorporationInfo records show only the class type name. Their
                    // function and actor parts are never read, so no lookup happens for them.
                    if ((StandardClassTypes)type == StandardClassTypes.Employee)
                    {
                        relationName.Append(CoreStrings.EmployeeClassTypeName);
                        list.Add(relationName.ToString());
                        continue;
                    }
                    else if ((StandardClassTypes)type == StandardClassTypes.CorporationInfo)
                    {
                        relationName.Append(CoreStrings.CorporationInfoClassTypeName);
                        list.Add(relationName.ToString());
                        continue;
                    }

                    int nFunction = 0;
                    string funcDesc = null;
                    // A zero or unparsable function id leaves funcDesc null. Otherwise, as with
                    // 6475 in the example, the localized classification item text is fetched, in
                    // the default value or in languageCode when one is given.
                    if (int.TryParse(splittedRecord[1], out nFunction) && nFunction != 0)
                    {
                        var func = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("classification_item_value", nFunction, Context, false);
                        if (string.IsNullOrEmpty(languageCode)) funcDesc = func.Value;
                        else funcDesc = func[languageCode];
                    }

                    int actorId = 0;
                    string actorName = null;
                    // Each actor id is resolved once and then served from ActorNames. In the
                    // example, the first record naming 22220 creates that actor, and later records
                    // on this item reuse its display name. Ids of zero or below leave actorName
                    // null.
                    if (int.TryParse(splittedRecord[2], out actorId) && actorId > 0)
                    {
                        if (ActorNames.ContainsKey(actorId))
                        {
                            actorName = ActorNames[actorId];
                        }
                        else
                        {
                            var actor = Singleton<ActorCreator>.Instance.Create(actorId, Context);
                            ActorNames[actorId] = actor.DisplayName;
                            actorName = actor.DisplayName;
                        }
                    }

                    // Appending a null funcDesc or actorName adds nothing. So an Intervenor with
                    // no function text yields an empty label, and an IntervenorRelation with no
                    // actor yields the function text followed by " -> ".
                    if ((StandardClassTypes)type == StandardClassTypes.Intervenor)
                    {
                        relationName.Append(funcDesc);
                    }
                    else if ((StandardClassTypes)type == StandardClassTypes.IntervenorRelation)
                    {
                        relationName.Append(funcDesc);
                        relationName.Append(" -> ");
                        relationName.Append(actorName);
                    }
                    else if ((StandardClassTypes)type == StandardClassTypes.Administrator)
                    {
                        relationName.Append(CoreStrings.AdministratorClassTypeName);
                        relationName.Append(" -> ");
                        relationName.Append(actorName);
                    }
                    else if ((StandardClassTypes)type == StandardClassTypes.Director)
                    {
                        relationName.Append(CoreStrings.DirectorClassTypeName);
                        relationName.Append(" -> ");
                        relationName.Append(actorName);
                    }
                    else if ((StandardClassTypes)type == StandardClassTypes.Shareholder)
                    {
                        relationName.Append(CoreStrings.ShareholderClassTypeName);
                        relationName.Append(" -> ");
                        relationName.Append(actorName);
                    }
                    else if ((StandardClassTypes)type == StandardClassTypes.Accountant)
                    {
                        relationName.Append(CoreStrings.AccountantClassTypeName);
                        relationName.Append(" -> ");
                        relationName.Append(actorName);
                    }
                    else if ((StandardClassTypes)type == StandardClassTypes.AccountantFirmRelation)
                    {
                        relationName.Append(CoreStrings.AccountantFirmRelationTypeName);
                        relationName.Append(" -> ");
                        relationName.Append(actorName);
                    }
                    else if ((StandardClassTypes)type == StandardClassTypes.Incorporator)
                    {
                        relationName.Append(CoreStrings.IncorporatorClassTypeName);
                        relationName.Append(" -> ");
                        relationName.Append(actorName);
                    }
                    else if ((StandardClassTypes)type == StandardClassTypes.Colleague)
                    {
                        // A Colleague label is the type name, then " & " and the function only
                        // when one exists, then " -> " and the actor name.
                        relationName.Append(CoreStrings.ColleagueClassTypeName);
                        if (!string.IsNullOrEmpty(funcDesc))
                        {
                            relationName.Append(" & ");
                            relationName.Append(funcDesc);
                        }
                        relationName.Append(" -> ");
                        relationName.Append(actorName);
                    }

                    // A class type that matches no branch still adds its empty label, which
                    // appears as an empty entry between commas in the joined result.
                    list.Add(relationName.ToString());
                }
            }

            return String.Join(", ", list);
        }
        #endregion

        #endregion
    }
}
