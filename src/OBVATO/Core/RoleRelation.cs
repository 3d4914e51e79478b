/*
 * Lists the records that still tie a role to other data: activity definition links, folder links
 * and user login links. FindRelations runs three queries against the context given at
 * construction. Each query is limited to the role's Id and to rows not marked deleted, and each
 * hit becomes a DataRelation. Results come in that order, and the list is empty, not null, when
 * nothing is linked.
 */
using System.Collections.Generic;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core
{
    public class RoleRelation : IRelationFinder<Role>
    {
        /// <summary>
        /// This context is used for every query and every object lookup in FindRelations.
        /// </summary>
        private Context m_Context;

        public RoleRelation(Context context)
        {
            this.m_Context = context;
        }

        /// <summary>
        /// Returns all activity definitions, folders and user logins that are linked to the role passed in.
        /// Used to find out if we can delete a role or not.
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public IEnumerable<DataRelation> FindRelations(Role role)
        {
            List<DataRelation> relations = new List<DataRelation>();
            // objectReference is reassigned before each block, so each relation is labelled with
            // the kind of object it came from.
            string objectReference = CoreStrings.ActivityDefinitionRelation;

            RoleObjectLinkCollection activities = new RoleObjectLinkCollection(this.m_Context);

            Criteria criteria = new Criteria();
            // The three criteria are joined with And, so only undeleted links of this role that
            // point to activity definitions are loaded.
            criteria.Add(new Criterion(BusinessEntity.RoleObjectLink, RoleObjectLinkAttributes.ObjectClassId, ClassIds.Get(typeof(ActivityDefinition)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            // role must not be null, because its Id is read here.
            criteria.Add(new Criterion(BusinessEntity.RoleObjectLink, RoleObjectLinkAttributes.RoleId, role.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(BusinessEntity.RoleObjectLink, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            activities.Load(criteria);

            foreach (RoleObjectLink activity in activities)
            {
                // The link's ObjectId is resolved to the actual definition; when the creator
                // returns null, the link is left out of the result.
                ActivityDefinition activityDefinition = Singleton<ActivityDefinitionCreator>.Instance.Create(activity.ObjectId, this.m_Context);
                if (activityDefinition != null)
                {
                    DataRelation relation = new DataRelation();
                    relation.Ref = activity;
                    // For these links, ObjectId and ClassId describe the link row, not the
                    // activity definition.
                    relation.ObjectId = activity.Id;
                    relation.ClassId = activity.ClassId;
                    relation.ObjectReference = objectReference;
                    relation.Name = activityDefinition.Code;
                    relation.Relations = new List<string>() { CoreStrings.RelationFoundInType };

                    relations.Add(relation);
                }                
            }

            objectReference = CoreStrings.JaltetroFolder;

            RoleObjectLinkCollection folders = new RoleObjectLinkCollection(this.m_Context);

            criteria = new Criteria();
            // This is the same query as above, but restricted to links whose target class is
            // JaltetroFolder.
            criteria.Add(new Criterion(BusinessEntity.RoleObjectLink, RoleObjectLinkAttributes.ObjectClassId, ClassIds.Get(typeof(JaltetroFolder)), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(BusinessEntity.RoleObjectLink, RoleObjectLinkAttributes.RoleId, role.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(BusinessEntity.RoleObjectLink, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            folders.Load(criteria);

            foreach (RoleObjectLink folder in folders)
            {
                JaltetroFolder jaltetroFolder = Singleton<JaltetroFolderCreator>.Instance.Create(folder.ObjectId, this.m_Context);
                if (jaltetroFolder != null)
                {
                    DataRelation relation = new DataRelation();
                    relation.Ref = folder;
                    relation.ObjectId = folder.Id;
                    relation.ClassId = folder.ClassId;
                    relation.ObjectReference = objectReference;
                    // Folders are named by Name, where activity definitions used Code.
                    relation.Name = jaltetroFolder.Name;
                    relation.Relations = new List<string>() { CoreStrings.RelationFoundInType };

                    relations.Add(relation);
                }                
            }

            objectReference = CoreStrings.EmployeeClassTypeName;
            
            RoleLinkCollection employeeLinks = new RoleLinkCollection(this.m_Context);

            criteria = new Criteria();
            // User logins are found through the RoleLink rows of CoreLoginEntity, filtered only by
            // role and deleted flag, with no class filter.
            criteria.Add(new Criterion(CoreLoginEntity.RoleLink, RoleLinkAttributes.RoleId, role.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(CoreLoginEntity.RoleLink, TrackingAttributes.Deleted, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            
            employeeLinks.Load(criteria);

            foreach (RoleLink employeelink in employeeLinks )
            {
                DataRelation relation = new DataRelation();
                relation.Ref = employeelink;
                // Here ObjectId is the user login's id, unlike the two blocks above, which store
                // the link's own Id.
                relation.ObjectId = employeelink.UserLoginId ;
                relation.ClassId = employeelink.ClassId;
                relation.ObjectReference = objectReference;
                // The name is read through UserLogin and then Actor, so each loaded link has to
                // reach a login that has an actor.
                relation.Name = employeelink.UserLogin.Actor.DisplayName;
                relation.Relations = new List<string>() { CoreStrings.RelationFoundInType };

                relations.Add(relation);
            }

            return relations;
        }
    }
}
