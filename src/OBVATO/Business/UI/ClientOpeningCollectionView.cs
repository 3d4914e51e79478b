/*
 * Exposes a ClientOpeningCollectionModel through the business collection view with adding and
 * opening turned off, because both handlers do nothing. No collection error message is ever
 * produced. Details casts the base collection back to the concrete model type.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class ClientOpeningCollectionView : BusinessObjectCollectionView
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ClientOpeningCollectionView(ClientOpeningCollectionModel details, Context context = null, JCContainerManager containerManager = null)
            : base(details, context, containerManager)
        {
        }

        protected override void ExecuteAddItem(object parameter)
        {
        }

        protected override void ExecuteOpenItem(object parameter)
        {
        }

        protected override object GetId(object item)
        {
            // Items are identified by their hash code rather than by a stored key.
            return item.GetHashCode();
        }

        protected override string GetCollectionErrorMsg(int errorLvl = 0)
        {
            return null;
        }

        public ClientOpeningCollectionModel Details
        {
            get
            {
                object collection = base.Collection;

                return collection as ClientOpeningCollectionModel;
            }
        }
    }
}
