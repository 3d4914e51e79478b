/*
 * Collection view of a user's profiles, each a ProfileCollectionItemModel wrapping a role link.
 * New items come from a role picker that omits the restricted-users role and roles already held.
 * Adding and deleting both depend on permission checks, and removing the last profile queues
 * another add.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using System;
using System.Linq;

namespace OBVATO.Core.UI
{
    public class RoleLinkCollectionView : BusinessObjectCollectionView
    {
        #region Method

        public RoleLinkCollectionView(ProfileCollectionModel profiles, Context context = null, JCContainerManager containerManager = null)
            : base(profiles, context, containerManager)
        {
        }

        protected override object GetId(object item)
        {
            // Items are expected to be ProfileCollectionItemModel; any other type throws on this
            // cast.
            return ((ProfileCollectionItemModel)item).Id;
        }

        protected override object CreateNewItem(object parameter)
        {
            RoleCollection roles = new RoleCollection(Context);

            Criteria criterias = new Criteria();

            criterias.Add(new Criterion(CoreLoginEntity.Role, RoleAttributes.SystemId, Classes.RoleSystemId.RestrictedUsers, Criterion.Operators.NotEqual));
            

            // Roles already held are filtered out by their RoleId whenever the list is non-empty
            // or the parameter is "ALL". With an empty list, this adds a NotIn criterion with an
            // empty array.
            if ((parameter != null && parameter.ToString() == "ALL") || Collection.OfType<ProfileCollectionItemModel>().Any())
            {
                criterias.Add(new Criterion(CoreLoginEntity.Role, StandardAttributes.Id, Collection.OfType<ProfileCollectionItemModel>().Select(x => x.RoleId).ToArray(), Criterion.Operators.NotIn));
            }
            roles.Load(criterias, 0, 0);
            
            if (roles.Any())
            {
                RoleCollectionModel roleModel = new RoleCollectionModel(roles, Context);
                JCEmptyWindow win = new JCEmptyWindow() { Title = BUIStrings.AddProfileModalTitle };

                Role selectedRole = roleModel.Find(null, win) as Role;
                if (selectedRole != null)
                {
                    // The new RoleLink is wrapped in an item model so it matches the items this
                    // view holds.
                    return new ProfileCollectionItemModel(new RoleLink(Context)
                    {
                        Role = selectedRole
                    });
                }
            }
            return null;
        }

        /// <summary>
        /// Both permission checks must pass. Add and delete share the first check and differ only
        /// in the second.
        /// </summary>
        protected override bool CanExecuteAddItem(object parameter)
        {
            return PermissionManager.Instance.HasAccess(-209, 2, Context) &&
                    PermissionManager.Instance.HasAccess(-205, 3, Context);
        }


        protected override bool CanExecuteDeleteItem(object parameter)
        {
            return PermissionManager.Instance.HasAccess(-209, 2, Context) &&
                    PermissionManager.Instance.HasAccess(-205, 4, Context);
        }


        /// <remarks>
        /// This is due to the fact that every user must have a profile. Since we don't want to check the logged user and potentially lock ourselves outside,
        /// we simply add a restricted user profile when the user's last profile is removed. 
        /// </remarks>
        protected override void ExecuteRemoveItem(object parameter)
        {
            // Read before the base removal so that a one-item list is recognized as holding the
            // last profile.
            bool isLastProfile = Collection.Count <= 1;

            base.ExecuteRemoveItem(parameter);

            if (isLastProfile)
            {
                // Runs the add command on the UI through JCUIDispatcher with "ALL" as its
                // parameter.
                JCUIDispatcher.ExecuteUI(() => { AddItemCommand.Execute("ALL"); });
            }

        }
        #endregion
    }
}
