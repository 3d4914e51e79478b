/*
 * Copies feature permissions for roles that were already imported, translating the role id and,
 * for custom features, the feature id. Initialize first builds a map from source to target custom
 * feature ids. It then limits the selection to permissions whose role id is a key of
 * ProfileMapping, so the role import has to run before this one. Feature ids of 10000 and above
 * are remapped as custom features. Lower ids keep the value set by CopyFrom.
 */
using System.Linq;
using OBVATO.BusinessEntities;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.Security;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.ImportExport
{
    public class FeaturePermissionImporter : BaseImporter<FeaturePermission, FeaturePermission>
    {
        /// <summary>
        /// Maps a source custom feature id to a target custom feature id. It is filled once by
        /// CreateCustomPermissionMappings during Initialize.
        /// </summary>
        private MigrationMapping<int, int> m_CustomFeatureMappings = new MigrationMapping<int, int>();

        public FeaturePermissionImporter(MigrationContext context) : base(context, "permissions", x =>
        {
            var coll = new FeaturePermissionCollection(x);
            coll.SortDescriptor.Add(CoreLoginEntity.FeaturePermission, StandardAttributes.Id, SortOrder.Descending);

            return coll;
        })
        {
        }

        protected override Status Initialize()
        {
            CreateCustomPermissionMappings();

            Criteria = new Criteria();
            Criteria.CastTo<Criteria>().Add(CoreLoginEntity.FeaturePermission, FeaturePermissionAttributes.RoleId, Context.Mappings.ProfileMapping.Keys.ToArray(), Criterion.Operators.In);

            return base.Initialize();
        }


        public override bool Validate() => true;

        protected override Status Import(FeaturePermission from)
        {
            var to = new FeaturePermission(Context.ContextTo);
            to.CopyFrom(from, false, FeaturePermissionAttributes.RoleId);

            to.RoleId = Context.Mappings.ProfileMapping.Get(from.RoleId);
            
            if (from.FeatureId >= 10000)
                to.FeatureId = m_CustomFeatureMappings.Get(from.FeatureId);

            // A permission whose feature id is zero after mapping is skipped and reported as OK.
            if (to.FeatureId == 0)
                return Status.OK;

            var status = to.Save();
            if (status != Status.OK)
            {
                Log.Error("Unable to import feature id {0} ", from.Id);

                return status;
            }

            return status;
        }


        /// <summary>
        /// Pairs custom feature definitions across the two databases through the classification
        /// item each one is attached to. For example, a source definition on item 8, where item 8
        /// maps to 20, is paired with the target definition whose object id is 20. A source
        /// definition with no match gets no entry.
        /// </summary>
        private void CreateCustomPermissionMappings()
        {
            // The same criteria are loaded from both contexts: feature id at least 10000, and an
            // object class of ClassificationItem.
            var criteria = new Criteria()
                .Add(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.FeatureId, 10000, Criterion.Operators.GreaterThanOrEqualTo)
                .Add(CoreLoginEntity.FeaturePermissionDefinition, FeaturePermissionDefinitionAttributes.ObjectClassId, ClassIds.Get(typeof(OBVATO.Core.DataObjects.ClassificationItem)));

            var from = new FeaturePermissionDefinitionCollection(Context.ContextFrom);
            from.Load(criteria);
            
            var to = new FeaturePermissionDefinitionCollection(Context.ContextTo);
            to.Load(criteria);

            foreach (var f in from)
            {
                var objectId = Context.Mappings.ClassificationItemMapping.Get(f.ObjectId);
                var t = to.FirstOrDefault(x => x.ObjectId == objectId);
                if (t != null)
                    m_CustomFeatureMappings.Add(f.FeatureId, t.FeatureId);
            }
        }
    }
}
