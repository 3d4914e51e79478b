/*
 * Collection view of the roles linked to one activity definition. Adding lets the user pick any
 * role except the restricted-users role and links it to the definition by class id and object id.
 * The picker does not exclude roles already listed.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;

namespace OBVATO.Core.UI
{
    public class RoleObjectLinkCollectionView : BusinessObjectCollectionView
    {
        #region Fields

        private BusinessObjectModel m_Model;

        #endregion

        #region Methods

        public RoleObjectLinkCollectionView(RoleObjectLinkCollectionModel roles,
             ActivityDefinitionModel definition, Context context = null, JCContainerManager containerManager = null)
            : base(roles, context, containerManager)
        {
            // The definition is kept so that new links can point at its data object.
            m_Model = definition;
        }

        protected override object GetId(object item)
        {
            return ((RoleObjectLinkCollectionItemModel)item).Id;
        }

        protected override object CreateNewItem(object parameter)
        {
            RoleCollection roles = new RoleCollection(Context);

            Criteria criterias = new Criteria();
            criterias.Add(new Criterion(CoreLoginEntity.Role, RoleAttributes.SystemId, RoleSystemId.RestrictedUsers, Criterion.Operators.NotEqual));
            roles.Load(criterias, 0, 0);

            RoleCollectionModel roleModel = new RoleCollectionModel(roles, Context);

            JCEmptyWindow win = new JCEmptyWindow() { Title = BUIStrings.FindProfil };

            // A null result adds nothing.
            Role selectedRole = roleModel.Find(null, win) as Role;
            if (selectedRole != null)
            {
                // ObjectClassId comes from the runtime type of the definition's Data and is paired
                // with the definition's Id, so the link targets that object.
                return new RoleObjectLinkCollectionItemModel(new RoleObjectLink(Context)
                {
                    ObjectClassId = ClassIds.Get(m_Model.Data.GetType()),
                    ObjectId = m_Model.Id,
                    Role = selectedRole
                });

            }
            return null;
        }

        #endregion

        #region Property

        private BusinessObjectModel Model
        {
            get { return m_Model; }
        }

        #endregion
    }

}
