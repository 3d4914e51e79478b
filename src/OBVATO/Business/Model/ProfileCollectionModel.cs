/*
 * Presents a RoleLinkCollection as ProfileCollectionItemModel items, wrapping each RoleLink in an
 * item model and mapping items back through their RoleLink. The constructor calls
 * InitializeCollection after the base constructor has received the source collection.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Core.ESCompatibility.Web.Services;
using OBVATO.Web.CoreContext;
using OBVATO.Core;

namespace OBVATO.Business.Model
{
    public class ProfileCollectionModel : BusinessObjectCollectionModel<ProfileCollectionItemModel, RoleLink>
    {
        #region Constructors

        public ProfileCollectionModel(RoleLinkCollection roleLinkCollection) : base(roleLinkCollection)
        {
            InitializeCollection();
        }

        #endregion

        #region Methods

        protected override ProfileCollectionItemModel CreateItem(RoleLink sourceItem)
        {
            return new ProfileCollectionItemModel(sourceItem);
        }

        protected override RoleLink GetSourceItem(ProfileCollectionItemModel item)
        {
            return item.RoleLink;
        }

        #endregion

        #region Properties

        /// <summary>
        /// This collection supplies no name of its own.
        /// </summary>
        public override string Name
        {
            get { return string.Empty; }
        }

        #endregion
    }
}
