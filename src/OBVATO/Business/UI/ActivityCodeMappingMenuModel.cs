/*
 * Menu tile that, when run, loads the activity code mappings for its context and shows them in a
 * modal collection view.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// pour gérer les assoc activity code
    /// </summary>
    public class ActivityCodeMappingMenuModel : JCTileItemMenuModel
    {
        /// <summary>
        /// constructeur.
        /// </summary>
        /// <param name="context">mon context.</param>
        public ActivityCodeMappingMenuModel(Context context, JCContainerManager containerManager = null) 
            : base(BUIStrings.ManageActivityCodeMappingTitle, context, containerManager)
        {
            Icon = new JCIcon("GestionAssocCodeActIcon");
            
            DoCommand = new RelayCommand(x =>
            {
                ActivityCodeMappingCollection collection = new ActivityCodeMappingCollection(Context);
                // The view opens only when Load reports Status.Loaded; any other status makes the
                // command end quietly, with no message shown.
                if (collection.Load() == Status.Loaded)
                {
                    ActivityCodeMappingCollectionView view = new ActivityCodeMappingCollectionView(collection, false, Context);
                    view.ShowDialog();
                }
            });
        }
    }
}
