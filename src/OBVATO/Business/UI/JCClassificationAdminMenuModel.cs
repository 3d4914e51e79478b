/*
 * Provides the administration tile for classification management. The constructor sets the tile
 * icon and a named command, tied to the classification-administration feature id, which builds a
 * classification definition collection, asks it to create its root entries and opens it as a
 * dialog.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Classe JCClassificationAdminMenuModel.
    /// </summary>
    public class JCClassificationAdminMenuModel : JCTileItemMenuModel
    {
        #region .ctor

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="T:JCClassificationAdminMenuModel"/>.
        /// </summary>
        /// <param name="context">The context.</param>
        public JCClassificationAdminMenuModel(Context context, JCContainerManager containerManager = null) : base(OBVATO.Core.UI.UIStrings.ClassificationManagement, context, containerManager)
        {
            Icon = new JCIcon("ClassificationsIcon");
            // The command is built once, but each run creates a new collection, so nothing carries
            // over from one dialog opening to the next.
            DoCommand = new NamedRelayCommand(Name, x =>
            {
                JCClassificationDefCollectionModel classifications = new JCClassificationDefCollectionModel();
                classifications.CreateRootsAsync();
                classifications.ShowDialog();
            }, null, OBVATO.Classes.FeatureIds.AdminManageClassificationFeature);
        }

        #endregion .ctor
    }
}
