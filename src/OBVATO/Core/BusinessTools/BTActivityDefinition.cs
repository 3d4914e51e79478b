using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Classes;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>Business tools class for the activity definition</summary>
    public static class BTActivityDefinition
    {            
        /// <summary>Gets the activity definitions for a set of matter types, that are not excluded by any of the activity definition's exclusion filters.</summary>
        /// <param name="context">the context to use</param>
        /// <param name="matterTypes">the types of matters (may be null)</param>
        /// <param name="additionalCriteria">An additional criteria to limit the searh</param>
        /// <returns>An ActivityDefinitionCollection</returns>
        [Obsolete("This fonction is obsolete, we always load all activity codes")]
        public static ActivityDefinitionCollection GetActivityDefinitionsForMatterTypes(Context context, int[] matterTypes, ICriteria additionalCriteria = null)
        {
            ActivityDefinitionCollection list = new ActivityDefinitionCollection(context);      

            if (matterTypes != null)
            {
                // calculate of list of activity definition that aren't excluded by some of the activity definition's exlusion filters : 

                ClassificationItemLinkCollection linkCollection = new ClassificationItemLinkCollection(context);

                // This criterion limits the classification links to those attached to activity
                // definitions. It is reused for every matter type below.
                Criterion byObjectClassId = new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ObjectClassId, ClassIds.Get(typeof(ActivityDefinition)));
                // These are all activity definitions that carry at least one classification link,
                // whatever the matter type.
                List<int> allActDefsExcludable = linkCollection.GetIds(ClassificationItemLinkAttributes.ObjectId, byObjectClassId, true);


                List<int> allActDefsExludable = new List<int>();
                bool isFirstMatterType = true;


                foreach (int matterType in matterTypes)
                {
                    // préparer le critère qui concerne de type de dossier sélectionné (et ses parents) :
                    Criteria criteria = new Criteria();
                    criteria.Add(byObjectClassId, Criteria.LogicalOperartors.And);

                    List<int> relevantMatterTypes = new List<int>();
                    relevantMatterTypes.Add(matterType);

                    // Type 0 is looked up on its own; any other type also brings in its parent
                    // items, so a link on a parent classification applies to the child type.
                    if (matterType != 0)// does not have to check the 'CLASSDEFAULT_NONE' value and their Children
                        relevantMatterTypes.AddRange(BTClassification.GetAllParentItems(matterType, context));

                    criteria.Add(new Criterion(ListEntity.ClassificationItemLink, ClassificationItemLinkAttributes.ClassificationItemId, relevantMatterTypes.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);


                    // trouver tous les codes d'activités qui sont lié à au moins un type de dossier                
                    List<int> actDefsExcludable = linkCollection.GetIds(ClassificationItemLinkAttributes.ObjectId, criteria, true);

                    // The first matter type seeds the list, and each later type keeps only the ids
                    // found for every type.
                    if (isFirstMatterType)
                    {
                        //first time only, fill the list
                        allActDefsExludable.AddRange(actDefsExcludable);
                        isFirstMatterType = false;
                    }
                    else
                        // les codes d'activités ne doen retenir que les codes sélectionnés :
                        allActDefsExludable = allActDefsExludable.Intersect(actDefsExcludable).ToList();
                }

                // list activities that are NOT in the allActDefsExludable list
                var allIncludables = allActDefsExcludable.Except(allActDefsExludable).Distinct();

                // When nothing is left after the Except, the method falls through to the
                // unfiltered load below.
                if (allIncludables.Any())
                {
                    // new criteria following whether we have to include or exclude the fee levels list  : 
                    Criteria watchedFeeLevelsCriteria = new Criteria();
                    watchedFeeLevelsCriteria.Add(new Criterion(EventEntity.ActivityDefinition, StandardAttributes.Id, allIncludables.ToArray(), Criterion.Operators.NotIn), Criteria.LogicalOperartors.And);

                    // The caller's criteria is ANDed onto the id condition, so it can only narrow
                    // the result.
                    if (additionalCriteria != null)
                        watchedFeeLevelsCriteria.Add(additionalCriteria, Criteria.LogicalOperartors.And);

                    // Zero offset and zero limit are passed, the same defaults this file uses for
                    // an unlimited load.
                    list.Load(watchedFeeLevelsCriteria, 0, 0);
                    return list;
                }
            }

            // something went wrong or there is no exclusion, simply query the whole collection
            if (additionalCriteria != null)
                list.Load(additionalCriteria, 0, 0);
            else
                list.Load();

            return list;
        }

        /// <summary>Creates new system, or system specific activity definition.</summary>
        /// <param name="systemId">the ActivityDefinition SystemId</param>
        /// <param name="context">the Context to use</param>
        /// <param name="initialize">The initilaization function to apply to the ActivityDefinition before it's saved</param>
        /// <returns>A Status</returns>
        public static Status CreateSystemActivityDefinition(int systemId, Context context, Action<ActivityDefinition> initialize = null)
        {
            // A definition that already exists for this SystemId is left untouched and reported as
            // AlreadyExists, so creation can be rerun.
            ActivityDefinition aDef = GetActivityDefinition(systemId, context);

            if (aDef != null)
                return Status.AlreadyExists;

            // The description is read for this SystemId bypassing the cache, as the inline note
            // says. Without a stored description, no definition is created.
            LocalizableString desc = Singleton<LocalizableStringManager>.Instance.GetLocalizableString("activity_definition_description", systemId, context, true /*not cached*/);
            if (desc == null)
                return Status.NotFound;

            aDef = new ActivityDefinition(context);
            // The code comes from the fixed SystemId mapping. An unmapped id gives an empty code.
            aDef.Code = GetCodeFromSystemId(systemId);
            aDef.Description = desc;
            aDef.SystemId = systemId;


            // The initializer runs after the defaults are set and before Save, so it can override
            // the code, the description or the SystemId.
            if (initialize != null)
                initialize(aDef);

            return aDef.Save();
        }

        /// <summary>Creates new system, or system specific activity definitions.</summary>
        /// <param name="defs">the activity definitions SystemId and SetPropsFunc's</param>
        /// <param name="context">the Context to use</param>
        /// <returns>A Status</returns>
        public static Status CreateSystemActivityDefinitions(IEnumerable<SystemActivityDef> defs,Context context)
        {
            Status ret = Status.Success;
            // The loop stops at the first status that is not Success, so definitions processed
            // before it remain saved and later ones are not tried. An AlreadyExists result does
            // not stop the loop.
            foreach (SystemActivityDef def in defs)
            {
                // Each definition's SetPropsFunc is passed as the initializer, and it may be null.
                ret = CreateSystemActivityDefinition(def.SystemId, context, def.SetPropsFunc);

                if (ret != Status.Success && ret != Status.AlreadyExists)
                    return ret;                
            }
            return ret;
        }

        /// <summary>Updates the system activity definitions props</summary>
        /// <param name="defs">the activity definitions SystemId and SetPropsFunc's</param>
        /// <param name="context">The context to use</param>
        /// <returns>A Status</returns>
        public static Status UpdateSystemActivityDefinitions(IEnumerable<SystemActivityDef> defs, Context context)
        {
            Status ret = Status.Success;
            foreach (SystemActivityDef def in defs)
            {
                // The loop stops at the first failure, and earlier updates are kept. An empty
                // sequence returns Success.
                ret = UpdateSystemActivityDefinition(def.SystemId, def.SetPropsFunc, context);

                if (ret != Status.Success)
                    return ret;
            }
            return ret;
        }

        /// <summary>Updates the system activity definition props</summary>
        /// <param name="systemId">the id of the SystemActvityType for the ActivityDefinition</param>
        /// <param name="updateFunc">The post-load function to apply to the ActivityDefinition before it's saved</param>
        /// <param name="context">the Context to use</param>
        /// <returns>A Status</returns>
        public static Status UpdateSystemActivityDefinition(int systemId,Action<ActivityDefinition> updateFunc, Context context)
        {
            ActivityDefinition aDef = GetActivityDefinition(systemId, context);

            if (aDef == null)
                return Status.NotFound;

            // updateFunc is called without a null check, so callers must always supply one.
            updateFunc(aDef);

            return aDef.Save();
        }

        /// <summary>Creates new activity definitions.</summary>
        /// <param name="defs">the activity definitions props</param>
        /// <param name="context">the Context to use</param>
        /// <returns>A Status</returns>
        public static Status CreateDefaultActivityDefinitions(IEnumerable<DefaultActivityDef> defs,Context context)
        {
            Status ret = Status.Success;

            foreach (DefaultActivityDef def in defs)
            {
                // The loop stops on the first failure, leaving the definitions created before it
                // saved.
                ret = CreateDefaultActivityDefinition(def, context);
                if (ret != Status.Success)
                    return ret;
            }

            return ret;
        }

        /// <summary>Creates new activity definition with default values (French and English display values).</summary>
        /// <param name="context">the Context to use</param>
        /// <param name="def">the DefaultActivityDef to create</param>
        /// <returns>A Status</returns>
        public static Status CreateDefaultActivityDefinition(DefaultActivityDef def,Context context)
        {
            // Only the "fr" and "en" values are set, taken from DescFR and DescEN. Dictionary.Add
            // would throw if the same key were added twice.
            var values = new Dictionary<string, string>();
            values.Add("fr", def.DescFR);
            values.Add("en", def.DescEN);

            // The final false argument is passed to the manager unchanged. The resulting string is
            // handed straight to the overload below.
            LocalizableString desc = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("activity_definition_description", values, context, false);

            return CreateDefaultActivityDefinition(def.Code, desc, context, def.SetPropsFunc);
        }

        /// <summary>Creates new activity definition MANUAL. </summary>
        /// <param name="code">the activity definition code</param>
        /// <param name="description">the activity definition labels</param>
        /// <param name="context">the Context to use</param>
        /// <param name="initialize">The initilaization function to apply to the ActivityDefinition before it's saved</param>
        /// <returns>A Status</returns>
        public static Status CreateDefaultActivityDefinition(string code, LocalizableString description, Context context, Action<ActivityDefinition> initialize = null)
        {
            // No existence check is made on the code here, unlike the system version, so a rerun
            // may create the definition again.
            ActivityDefinition aDef = new ActivityDefinition(context);

            aDef.Code = code;
            aDef.Description = description;
            // Manually created defaults start active. An initializer can still change this before
            // the save.
            aDef.IsActive = true;

            if (initialize != null)
                initialize(aDef);

            return aDef.Save();
        }

        /// <summary>Updates the default activity definitions props.</summary>
        /// <param name="defs">the activity definitions code and SetPropsFunc's</param>
        /// <param name="context">the Context to use</param>
        /// <returns>A Status</returns>
        public static Status UpdateDefaultActivityDefinitions(IEnumerable<DefaultActivityDef> defs, Context context)
        {
            Status ret = Status.Success;
            foreach (DefaultActivityDef def in defs)
            {
                // Definitions are looked up by Code, so the exact-match lookup below decides
                // whether an update is found.
                ret = UpdateDefaultActivityDefinition(def.Code, def.SetPropsFunc, context);

                if (ret != Status.Success)
                    return ret;
            }

            return ret;
        }

        /// <summary>Updates the activity definition props</summary>
        /// <param name="code">the code of the documented ActvityDefinition</param>
        /// <param name="updateFunc">The post-load function to apply to the ActivityDefinition before it's saved</param>
        /// <param name="context">the Context to use</param>
        /// <returns>A Status</returns>
        public static Status UpdateDefaultActivityDefinition(string code, Action<ActivityDefinition> updateFunc, Context context)
        {
            ActivityDefinition aDef = GetActivityDefinition(code, context);

            if (aDef == null)
                return Status.NotFound;

            // As with the system update, updateFunc must not be null.
            updateFunc(aDef);

            return aDef.Save();
        }

        /// <summary>Gets the ActivityDefinition having a certain SystemId</summary>
        /// <param name="systemId">The value of the SystemId</param>
        /// <param name="context">The Context to use</param>
        /// <returns>The ActivityDefinition corresponding to the SystemId, or null if not found</returns>
        public static ActivityDefinition GetActivityDefinition(int systemId, Context context)
        {
            ActivityDefinition aDef = new ActivityDefinition(context);

            // Any load status other than Success, including a missing row, yields null.
            if (aDef.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, systemId)) == Status.Success)
                return aDef;
            else
                return null;
        }

        ///<summary>Gets the ActivityDefinition having a certain Code</summary>
        /// <param name="code">The value of the Code</param>
        /// <param name="context">The Context to use</param>
        /// <returns>The ActivityDefinition corresponding to the Code, or null if not found</returns>
        public static ActivityDefinition GetActivityDefinition(string code, Context context)
        {
            ActivityDefinition aDef = new ActivityDefinition(context);

            // This is an exact Code match, unlike GetActivityDefinitionFromCode, which ignores
            // case.
            if (aDef.Load(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, code)) == Status.Success)
                return aDef;
            else
                return null;
        }

        ///<summary>Gets a list of one or more ActivityDefinition's having a certain Code (case insensitive).</summary>
        /// <param name="code">The value of the Code</param>
        /// <param name="context">The Context to use</param>
        /// <returns>The IList<ActityDefinition> corresponding to the Code, or empty IList if not found</returns>
        public static System.Collections.Generic.IList<ActivityDefinition> GetActivityDefinitionFromCode(string code, Context context)
        {
            ActivityDefinitionCollection acts = null;

            //Code can't be null or empty
            if (!string.IsNullOrWhiteSpace(code))
            {
                //Set the case to upper
                code = code.ToUpper();

                //Create the crit
                Criterion crit = new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, code,Criterion.Operators.EqualIgnoreCase);

                acts = new ActivityDefinitionCollection(context);    
                acts.Load(crit);

                if (acts.Count > 0)
                {
                    return acts;
                }
            }
            
            // Blank input or no match returns a new empty collection, never null.
            return new ActivityDefinitionCollection(context);
        }

        ///<summary>Gets the Activity Code corresponding to an ActivityDefinition's SystemId</summary>
        /// <param name="definition">an ActivityDefinition</param>
        /// <returns>The value of the ActivityDefinition's SystemActivtyType, empty string if not system one</returns>
        public static string GetSystemCodeFromActivityDefinition(ActivityDefinition definition)
        {
            // A definition that is not a system one yields an empty string, the same value
            // GetCodeFromSystemId returns for an unmapped id.
            if (!definition.IsSystem)
                return String.Empty;

            // SystemId is converted with Convert.ToInt32, so this assumes a system definition
            // carries a SystemId that converts to an int.
            return GetCodeFromSystemId(Convert.ToInt32(definition.SystemId));
        }

        ///<summary>Gets the Activity Code corresponding to a SystemActivityType value</summary>
        /// <param name="systemId">the value of the ActivityDefinition SystemActivtyType</param>
        /// <returns>The Code corresponding to the specified SystemId</returns>
        public static string GetCodeFromSystemId(int systemId)
        {
            switch (Convert.ToInt32(systemId))
            {
                case (int)Classes.SystemActivityType.SysCodeOD:
                    return "OD";
                case (int)Classes.SystemActivityType.SysCodeFD:
                    return "FD";
                case (int)Classes.SystemActivityType.SysCodeROD:
                    return "ROD";
                case (int)Classes.SystemActivityType.SysCodeEA:
                    return "EA";
                case (int)Classes.SystemActivityType.SysCodePP:
                    return "PP";
                case (int)Classes.SystemActivityType.SysCodeRR:
                    return "RR";
                case (int)Classes.SystemActivityType.SysCodeRA:
                    return "RA";
                case (int)Classes.SystemActivityType.SysCodeCC:
                    return "CC";
                case (int)Classes.SystemActivityType.SysCodeRC:
                    return "RC";
                // The enum names do not always match the codes: ADC maps to "AMC" and RDC to
                // "DMC".
                case (int)Classes.SystemActivityType.SysCodeADC:
                    return "AMC";
                case (int)Classes.SystemActivityType.SysCodeRDC:
                    return "DMC";
                case (int)Classes.SystemActivityType.SysCodeADX:
                    return "ADX";
                case (int)Classes.SystemActivityType.SysCodeADJ:
                    return "ADJ";
                case (int)Classes.SystemActivityType.SysCodeAHX:
                    return "AHX";
                case (int)Classes.SystemActivityType.SysCodeAHJ:
                    return "AHJ";
                case (int)Classes.SystemActivityType.SysCodeFPDX:
                    return "FPDX";
                case (int)Classes.SystemActivityType.SysCodeFPDJ:
                    return "FPDJ";
                case (int)Classes.SystemActivityType.SysCodeFPHX:
                    return "FPHX";
                case (int)Classes.SystemActivityType.SysCodeFPHJ:
                    return "FPHJ";
                case (int)Classes.SystemActivityType.SysCodeNotification:
                    return "NOTIF";
                case (int)Classes.SystemActivityType.SysCodeImport:
                    return "IMP";
                case (int)Classes.SystemActivityType.SysCodeScan:
                    return "SCAN";
                case (int)Classes.SystemActivityType.SysCodeSoquij:
                    return "SOQUIJ";
                case (int)Classes.SystemActivityType.SysCodeEdoc:
                    return "EDCT";
                case (int)Classes.SystemActivityType.SysCodeOCFP:
                    return "OCFP";
                case (int)Classes.SystemActivityType.SysCodeChrono:
                    return "CHRON";
                case (int)Classes.SystemActivityType.SysCodeMatAssign:
                    return "MATASSIGN";
            }
            // Any SystemId without a case here gives an empty string rather than an error.
            return String.Empty;
        }
    
        ///<summary> Get the fee levels from the classification</summary>
        /// <param name="context">the Context to use</param>
        /// <returns>The List of all Fee Levels</returns>
        public static List<ClassificationItem> GetFeeLevels(Context context)
        {
            List<ClassificationItem> lst = new List<ClassificationItem>();

            ClassificationDef cld = new ClassificationDef(context);
            // Fee levels come from the classification whose SystemId is FeeClassification.
            cld.Load(new Criterion(ListEntity.ClassificationDef, ClassificationDefAttributes.SystemId,ClassificationSystemIds.FeeClassification));

            if (cld.Items.Count > 0)
            {
                // Only selectable items from the whole tree are kept, ordered by PathValue. A
                // classification with no items gives an empty list.
                lst.AddRange(cld.Items.GetRecursiveList().Where(x => x.IsSelectable).OrderBy(x => x.PathValue));
            }

            return lst;
        }
        
        public static int[] GetAjustementDefinitionIds(Context context)
        {
            string key = Singleton<JCCache>.Instance.ComputeKey(typeof(ActivityDefinition), "BTActivity.GetAjustementDefinitionIds", context);
            // The id list is cached under a key computed for ActivityDefinition and the given
            // context, so every call with an equivalent context reuses the first result.
            // Adjustment definitions created later are not seen until the entry leaves the cache.
            return Singleton<JCCache>.Instance.AddOrGetExisting(key, 1d, () =>
            {
                var collection = new ActivityDefinitionCollection(context);
                // These four system types (AHX, AHJ, ADX, ADJ) make up the adjustment codes. The
                // order here does not matter because they are used in an In criterion.
                int[] systemIds = new int[]
                {
                    (int)SystemActivityType.SysCodeAHX,
                    (int)SystemActivityType.SysCodeAHJ,
                    (int)SystemActivityType.SysCodeADX,
                    (int)SystemActivityType.SysCodeADJ
                };

                var criteria = new Criteria();
                criteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.SystemId, systemIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                collection.Load(criteria);
                // The ids come back in whatever order the collection loaded them. If none of the
                // four system definitions exist, the array is empty, and that empty array is what
                // gets cached.
                return collection.Select(x => x.Id).ToArray();
            });
        }

        /// <summary>Get the default minimum outlay time</summary>
        /// <returns>The default minimum outlay time</returns>
        public static int GetDefaultOutlayMinimumTime()
        {
            // The value is fixed at 1.
            return 1;
        }

        ///<summary>Determines if the definition.OutlayValue value can be modified</summary>
        /// <param name="definition">the ActivityDefinition to check out</param>
        /// <returns>True if the outlayValue can be modified, false if outlayValue is used and totally associated in its current value</returns>        
        public static bool CanModifyDefinitionOutlayValue(ActivityDefinition definition)
        {
            // A definition that is null or not yet saved cannot have invoiced activities, so no
            // query is needed.
            if (definition == null || definition.IsNew)
                return true;

            ActivityCollection acts = new ActivityCollection(definition.Context);            
            Criteria crit = new Criteria();
            crit.Add(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, definition.Id));
            // Only activities already tied to an invoice lock the outlay value; activities with no
            // invoice still allow it to change.
            crit.Add(new Criterion(EventEntity.Activity, ActivityAttributes.InvoiceId, null, Criterion.Operators.IsNotNull));
            acts.MaxCount = 1;

            // A fixed sort on Id, with MaxCount set to 1, means a single row is enough to answer.
            // Only existence matters, not which activity is found.
            acts.SortDescriptor.Add(EventEntity.Activity, StandardAttributes.Id, SortOrder.Ascending);
            acts.Load(crit);

            // True when no invoiced activity uses this definition.
            return !acts.Any();
        }

        //Returns a list of tk_activity_def IDi's for a given TYPE 
        public static IEnumerable<int> GetCodeTypeDefinitionIds(int codeTypeSystemId, Context context)
        {
            // When no classification item has this SystemId, the result is an empty array.
            var codeType = BTClassification.GetClassificationItemBySystemId(codeTypeSystemId, ClassificationSystemIds.ActivityDefTypes, context);

            var defCollection = new ActivityDefinitionCollection(context);
            defCollection.SortDescriptor.Add(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.Code, SortOrder.Ascending);

            if (codeType != null) {
                var criteria = new Criteria();
                criteria.Add(new Criterion(EventEntity.ActivityDefinition, ActivityDefinitionAttributes.CodeType, codeType.Id), Criteria.LogicalOperartors.And);
                // A HashSet is returned, so the Code sort set above does not carry through to
                // enumeration order.
                return new System.Collections.Generic.HashSet<int>(defCollection.GetIds(StandardAttributes.Id, criteria, true));
            }

            return new int[] { };
        }

        ///<summary> Get the fee from a fee level specified by a defaultFeeLevelId </summary>
        /// <param name="defaultFeeLevelId">the defaultFeeLevelId that matches the fee level</param>
        /// <param name="actorId">the id of the actor</param>
        /// <param name="matterId">the id of the matter associated to the fee</param>
        /// <param name="date">the date</param>
        /// <param name="context">the Context to use</param>
        /// <returns>The Fee having the fee level specified by the defaultFeeLevelId</returns>
        public static Fee GetActivityDefinitionFeeLevelFee(int defaultFeeLevelId, int actorId, int matterId, DateTime date, Context context)
        {
            // The fee lookup works by employee, so the actor id is first turned into its employee
            // id.
            int employeeId = BTEmployee.GetEmployeeIdFromActorId(actorId, context);

            // A null second argument is passed, so fees are computed for this employee, matter and
            // date only.
            List<Fee> listFee = BTFee.GetCalculatedFees(context, null, employeeId, matterId, date);


            var feeSequenceSorter = new OBVATO.Core.BusinessTools.BTFee.FeeOperationSequenceComparer();

            // Fees are ordered by the operation-sequence comparer in descending order before the
            // first match on LevelId is taken, so when several fees share the level, the one that
            // sorts last under that comparer wins. Changing the sort direction changes which fee
            // is returned.
            Fee fee = listFee.OrderByDescending(x => x, feeSequenceSorter).ToList().
                FirstOrDefault(x=>x.LevelId == defaultFeeLevelId);

            return fee;
        }


        /// <summary>Loads the activity definition report 'DataObjects'</summary>
        /// <param name="context">The context to use</param>
        /// <param name="sortDescriptor">Optional. Describe the desired sort.</param>
        /// <param name="searchWords">Optional. The words to search in the activity definition report's description. Each word can be prefixed with a '-'.</param>
        /// <param name="filters">Optional. The filters to apply to the activity definition report.</param>
        /// <param name="additionalCriteria">Optional. Additional criteria to add. Could be used to perform advanced queries on the collection.</param>
        /// <param name="attributes">Optional. Specify this parameter if you wish to only load certains attributes</param>
        /// <param name="limit">Optional. Specify the maximum number of nodes to return</param>
        /// <param name="offset">Optional. Specify the number of records to skip at the begining of the result set</param>
        /// <returns>An ActivityDefinitionReport, or null if an error occured</returns>
        public static ActivityDefinitionReport GetActivityDefinitionList(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            ActivityDefinitionReport actDefReports = new ActivityDefinitionReport(context);
            // The same criteria builder is used by the list, ids, count and filter-sync methods,
            // so all four apply identical search semantics.
            Criteria criteria = BTActivityDefinition.BuildActDefReportCriteria(searchWords, filters, additionalCriteria, context);

            actDefReports.SortDescriptor = sortDescriptor;

            Status ret = Status.Success;
            // Query loads only the requested attributes, while Load fills whole rows. Offset and
            // limit are passed in different orders to the two calls.
            if (attributes != null)
                ret = actDefReports.Query(attributes, criteria, offset, limit);
            else
                ret = actDefReports.Load(criteria, offset, limit);

            // Any load failure is reported as null rather than as an empty report, so callers must
            // check for null.
            if (ret != Status.Success)
                actDefReports = null;

            return actDefReports;
        }

        /// <summary>
        /// Creates an ICriteria from optional parameters
        /// </summary>
        /// <param name="isActive">Activity definition is active or not</param>
        /// <param name="context">the Context to use</param>
        /// <returns>An ICriteria</returns>
        public static ICriteria GetActDefReportAdditionalCriteria(bool? isActive, Context context, ICriteria presetCriteria = null)
        {

           Criteria criteria = null;

            // With no preset, a fresh Criteria is returned even when isActive is null, so the
            // caller always gets a non-null criteria in that case.
            if (presetCriteria == null)
            {
               criteria = new Criteria();
            }
            else
            {
               // The preset criteria is kept as a group of a new Criteria, so the condition added
               // below never lands in the caller's preset.
               criteria = new Criteria().Add(presetCriteria);
            }

            // A null isActive adds no condition, so both active and inactive definitions match.
            if (isActive != null)
            {
                if (isActive.Value)
                    criteria.Add(new Criterion(null, ActivityDefinitionReportAttributes.IsActive, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                else
                    criteria.Add(new Criterion(null, ActivityDefinitionReportAttributes.IsActive, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            }

            return criteria;
        }

        /// <summary>Composes a query to get matching activity definition report ids</summary>
        /// <param name="context">The context to use</param>
        /// <param name="sortDescriptor">Optional. Describe the desired sort.</param>
        /// <param name="searchWords">Optional. The words to search in the document's description. Each word can be prefixed with a '-'.</param>
        /// <param name="filters">Optional. The filters to apply to the documents.</param>
        /// <param name="additionalCriteria">Optional. Additional criteria to add. Could be used to perform advanced queries on the collection.</param>
        /// <param name="idAttribute">Optional. Specify this parameter if you with to retrieve the ids of another entity linked to the documentReport</param>
        /// <returns>An ActivityDefinition id list</returns>
        public static List<int> GetActDefReportIds(Context context, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            ActivityDefinitionReport actDefReport = new ActivityDefinitionReport(context);
            Criteria criteria = BTActivityDefinition.BuildActDefReportCriteria(searchWords, filters, additionalCriteria, context);
            actDefReport.SortDescriptor = sortDescriptor;

            // The sort descriptor set just above is the only ordering applied to the returned ids.
            return actDefReport.GetIds(null, idAttribute, null, criteria);
        }

        ///<summary>Composes a query to get the count of matching activity definitions report</summary>
        /// <param name="context">The context to use</param>
        /// <param name="searchWords">Optional. The words to search in the document's description. Each word can be prefixed with a '-'.</param>
        /// <param name="filters">Optional. The filters to apply to the documents.</param>
        /// <param name="additionalCritria">Optional. Additional criteria to add. Could be used to perform advanced queries on the collection.</param>
        /// <returns>The number of matching activity definitions</returns>
        public static long GetActDefReportCount(Context context, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            ActivityDefinitionReport actDefReport = new ActivityDefinitionReport(context);
            Criteria criteria = BTActivityDefinition.BuildActDefReportCriteria(searchWords, filters, additionalCritria, context);

            // The count uses the same criteria as the list, but no offset or limit, so it gives
            // the total number of matching rows.
            return actDefReport.QueryCount(criteria);
        }

        /// <summary>Create new activity definition report filters</summary>
        /// <param name="context">The context to use</param>
        /// <returns>An activity definition report filter collection</returns>
        public static ActivityDefinitionReportFilters CreateActDefReportFilters(Context context)
        {
            ActivityDefinitionReportFilters actDefReportFilters = new ActivityDefinitionReportFilters(context);
            // Initialize is called with true before the filters are returned, so callers receive
            // initialized filters.
            actDefReportFilters.Initialize(true);
            return actDefReportFilters;
        }

        /// <summary>
        /// Syncs activity definition report filters from the database and build the correct activity definition report filters
        /// </summary>
        /// <param name="context">The context to use</param>
        /// <param name="filters">The filters to apply to the activity definition report.</param>
        /// <param name="searchWords">Optional. The words to search in the document's description. Each word can be prefixed with a '-'.</param>
        /// <param name="additionalCriteria">Optional. Additional criteria to add. Could be used to perform advanced queries on the collection.</param>
        public static void SyncActDefReportFilters(Context context, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null)
        {
            // Filters are synced only when the context could have read access to activity
            // definitions; otherwise the filter collection is left unchanged.
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(ActivityDefinition), BTFeaturePermission.Actions.Read, context))
            {
                DAActivityDefinitionReport daReportColl = new DAActivityDefinitionReport(context.Storage);
                ICriteria filterCriteria = BuildActDefReportCriteria(searchWords, filters, additionalCriteria, context);
                BTFilter.SyncFilters(daReportColl, filterCriteria, filters, context);
            }
        }

        /// <summary>Builds a criteria based on optional meta filter parameters</summary>        
        /// <param name="searchWords">Search terms. The words to search in the activity definition report's code, labels and GL account number (optional).</param>
        /// <param name="filters">The filters to apply to the activity definition report (optional).</param>
        /// <param name="additionalCritria">User provided criteria (optional).</param>
        /// <param name="context">The context to use (required).</param>
        /// <returns>Criteria Criteria for specified activity definition report filters</returns>
        public static Criteria BuildActDefReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria, Context context)
        {
            Criteria criteria = new Criteria();
            if (searchWords != null)
            {
                // Null, empty and whitespace-only words are skipped, so they do not add a
                // condition that would match everything.
                foreach (string searchWord in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
                {
                    Criteria subCrit = new Criteria();
                    // Within one word, code, description and GL account number are combined with
                    // OR. Across words, each group is joined with AND, so every word must match at
                    // least one of the three fields.
                    subCrit.Add(new Criterion(null, ActivityDefinitionReportAttributes.Code, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
                    subCrit.Add(new Criterion(null, ActivityDefinitionReportAttributes.Description, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    subCrit.Add(new Criterion(null, ActivityDefinitionReportAttributes.GLAccountNumber, searchWord, Criterion.Operators.Like), Criteria.LogicalOperartors.Or);
                    criteria.Add(subCrit, Criteria.LogicalOperartors.And);
                }
            }

            // Filters and additional criteria are ANDed after the search words. With all three
            // inputs null, the result is an empty Criteria.
            if (filters != null)
                criteria.Add(filters.ToCriteria(), Criteria.LogicalOperartors.And);

            if (additionalCritria != null)
                criteria.Add(additionalCritria, Criteria.LogicalOperartors.And);

            return criteria;
        }
    }
}
