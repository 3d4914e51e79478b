using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Classes;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The items of mappings; under a mapping, its items.
    /// </summary>
    public class ActivityCodeMappingItemCollection : BusinessObjectCollection<ActivityCodeMappingItem>
    {
        public ActivityCodeMappingItemCollection(Context context = null) : base(context)
        {
        }

        public ActivityCodeMappingItemCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ActivityCodeMappingItem> InstanceCreator
        {
            get { return Singleton<ActivityCodeMappingItemCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ActivityCodeMappingItem instance)
        {
            if (Parent is ActivityCodeMapping)
                instance.ActivityCodeMapping = (ActivityCodeMapping)Parent;
        }

        /// <summary>
        /// The activitycodes the items refer to, read in one query.
        /// </summary>
        public ActivityCodeCollection LoadRelatedActivityCodes()
        {
            ActivityCodeCollection result = new ActivityCodeCollection(Context);
            int[] ids = this.Select(x => x.TargetCodeId.GetValueOrDefault()).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(EventEntity.ActivityCode, StandardAttributes.Id, ids, Criterion.Operators.In);
                result.Load(criterion);
            }
            return result;
        }

        /// <summary>
        /// Gives each item the activitycode it refers to among those given, without reading it again.
        /// </summary>
        public void AssignActivityCodes(IEnumerable<ActivityCode> items)
        {
            Dictionary<int, ActivityCode> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (ActivityCodeMappingItem item in this)
            {
                if (byId.TryGetValue(item.TargetCodeId.GetValueOrDefault(), out ActivityCode found))
                    item.SetLoadedTargetCode(found);
            }
        }

        /// <summary>
        /// The activitydefinitions the items refer to, read in one query.
        /// </summary>
        public ActivityDefinitionCollection LoadRelatedActivityDefinitions()
        {
            ActivityDefinitionCollection result = new ActivityDefinitionCollection(Context);
            int[] ids = this.Select(x => x.ActivityDefinitionId.GetValueOrDefault()).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
            {
                Criterion criterion = new Criterion(EventEntity.ActivityDefinition, StandardAttributes.Id, ids, Criterion.Operators.In);
                result.Load(criterion);
            }
            return result;
        }

        /// <summary>
        /// Gives each item the activitydefinition it refers to among those given, without reading it again.
        /// </summary>
        public void AssignActivityDefinitions(IEnumerable<ActivityDefinition> items)
        {
            Dictionary<int, ActivityDefinition> byId = items.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (ActivityCodeMappingItem item in this)
            {
                if (byId.TryGetValue(item.ActivityDefinitionId.GetValueOrDefault(), out ActivityDefinition found))
                    item.SetLoadedActivityDefinition(found);
            }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAActivityCodeMappingItem(Context.Storage);
        }
    }
}
