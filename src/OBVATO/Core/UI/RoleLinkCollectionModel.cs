/*
 * Collection view of a user's role links. New links come from a role picker that excludes roles
 * already linked and the restricted-users role. Removing the last link queues a new add, so the
 * user is asked for a replacement profile.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using OBVATO.Business;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Business.UI;

namespace OBVATO.Core.UI
{
    public class RoleLinkCollectionModel : JCBusinessObjectCollectionView<RoleLink>
    {
        #region Constructors
        public RoleLinkCollectionModel(ObservableCollection<RoleLink> collection, bool showSaveCancel = false)
            : base(collection, showSaveCancel)
        {
            ModelUniqueTag = "RoleLinkCollectionModel";
        }
        #endregion

        #region BusinessObjectCollectionViewBase
        protected override object CreateNewItem(object parameter)
        {
            RoleCollection roles = new RoleCollection(Context);

            Criteria criterias = new Criteria();
            criterias.Add(new Criterion(CoreLoginEntity.Role, RoleAttributes.SystemId, OBVATO.Classes.RoleSystemId.RestrictedUsers, Criterion.Operators.NotEqual));

            // Existing role ids are excluded when the list already has links or the caller passes
            // "ALL". With "ALL" and an empty list, the exclusion array is empty.
            if ((parameter != null && parameter.ToString() == "ALL") || Collection.OfType<RoleLink>().Any())
            {
                criterias.Add(new Criterion(CoreLoginEntity.Role, StandardAttributes.Id, Collection.OfType<RoleLink>().Select(x => x.RoleId).ToArray(), Criterion.Operators.NotIn));
            }
            roles.Load(criterias, 0, 0);

            // If no role remains, no picker opens and the null result means nothing is added.
            if (roles.Any())
            {
                RoleCollectionModel roleModel = new RoleCollectionModel(roles, Context);
                JCEmptyWindow win = new JCEmptyWindow() { Title = BUIStrings.AddProfileModalTitle };

                Role selectedRole = roleModel.Find(null, win) as Role;
                if (selectedRole != null)
                {
                    return new RoleLink(Context)
                    {
                        Role = selectedRole
                    };
                }
            }
            return null;
        }

        protected override void ExecuteRemoveItem(object parameter)
        {
            // Count is read before the base removal changes it; with one item left, this removal
            // empties the list.
            bool isLastProfile = Collection.Count <= 1;

            base.ExecuteRemoveItem(parameter);

            if (isLastProfile)
            {
                // The add command runs through the UI dispatcher with "ALL" as its parameter.
                JCUIDispatcher.ExecuteUI(() => { AddItemCommand.Execute("ALL"); });
            }
        }

        #endregion
    }
}
