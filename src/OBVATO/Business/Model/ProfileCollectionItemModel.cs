/*
 * Item model for one RoleLink in a profile list: it exposes the role id for editing and the linked
 * role's name for display. Name is read through the link's Role, so changing RoleId also raises a
 * notice for Name.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core;


namespace OBVATO.Business.Model
{
    public class ProfileCollectionItemModel : BusinessObjectModel
    {
        #region Constructors

        public ProfileCollectionItemModel(RoleLink roleLink)
            : base(roleLink)
        {
        }

        #endregion
        
        #region Properties

        public int RoleId
        {
            get { return RoleLink.RoleId; }
            set
            {
                // Assigning the same id raises no notifications.
                if (RoleLink.RoleId != value)
                {
                    RoleLink.RoleId = value;
                    NotifyPropertyChanged("RoleId");
                    NotifyPropertyChanged("Name");
                }
            }
        }
     
        public LocalizableString Name
        {
            get
            {
                var role = RoleLink.Role;
                // Null when the link has no Role object.
                return role != null ? role.Name : null;
            }
        }
        
        #endregion

        #region Protected internal properties

        /// <summary>
        /// Typed view of Data; ProfileCollectionModel uses it to map an item back to its source
        /// link.
        /// </summary>
        internal RoleLink RoleLink
        {
            get { return Data as RoleLink; }
        }

        #endregion
    }
}
