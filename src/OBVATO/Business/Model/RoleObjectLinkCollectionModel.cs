/*
 * Presents role links as editable items inside a collection model. Each item reads and writes its
 * underlying RoleObjectLink. The collection maps links to items and back through CreateItem and
 * GetSourceItem, and builds its item list in the constructor.
 */
using OBVATO.Core.CoreObjects;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    public class RoleObjectLinkCollectionItemModel : BusinessObjectModel
    {
        public RoleObjectLinkCollectionItemModel(RoleObjectLink link) : base(link)
        {

        }

        public int RoleId
        {
            get { return RoleObjectLink.RoleId; }
            set
            {
                if (RoleObjectLink.RoleId != value)
                {
                    RoleObjectLink.RoleId = value;
                    NotifyPropertyChanged("RoleId");
                    // Name is read from the linked role, so changing the id also changes the
                    // displayed name.
                    NotifyPropertyChanged("Name");
                }
            }
        }
        public LocalizableString Name
        {
            get
            {
                Role role = RoleObjectLink.Role;
                // Null when the link has no resolved role.
                return role != null ? role.Name : null;
            }
        }
        internal RoleObjectLink RoleObjectLink
        {
            get { return Data as RoleObjectLink; }
        }
    }

    public class RoleObjectLinkCollectionModel : BusinessObjectCollectionModel<RoleObjectLinkCollectionItemModel, RoleObjectLink>
    {
        public RoleObjectLinkCollectionModel(RoleObjectLinkCollection collection) : base(collection)
        {
            InitializeCollection();
        }

        protected override RoleObjectLinkCollectionItemModel  CreateItem(RoleObjectLink sourceItem)
        {
 	        return new RoleObjectLinkCollectionItemModel(sourceItem);
        }
        protected override RoleObjectLink GetSourceItem(RoleObjectLinkCollectionItemModel item)
        {
 	        return item.RoleObjectLink;
        }
        /// <summary>
        /// Label used when collection errors are reported.
        /// </summary>
        public override string Name
        {
            get { return ModelStrings.Roles; }
        }
    }
}
