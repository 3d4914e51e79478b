using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Vue pour garder access au menu des écritures au grand-livre de manière rapide
	/// </summary>
	public class GLTransactionMenuView : JCTileItemMenuModel
	{
		public GLTransactionMenuView(Context context, JCContainerManager containerManager = null)
			: base(BUIStrings.TxtTransactionMenu, context, containerManager)
		{
			Icon = new JCIcon("StenographyIcon");
			DoCommand = new NamedRelayCommand(BUIStrings.TxtTransactionMenu, x => {

				var collection = new IndexedGLTransactionCollectionView(null, Context);
				// Loading starts before the dialog is shown, so the list can fill while the window
				// opens.
				collection.InitializeAsync();
				collection.ShowDialog();
			});
		}
	}

	/// <summary>
	/// Vue pour garder access au grand-livre de manière rapide
	/// </summary>
	public class GLAccountMenuView : JCTileItemMenuModel
	{
		public GLAccountMenuView( Context context, JCContainerManager containerManager = null)
			: base(BUIStrings.TxtAccountMenu, context, containerManager)
		{
			Icon = new JCIcon("StenographyIcon");
			DoCommand = new NamedRelayCommand(BUIStrings.TxtAccountMenu, x => {

				var collection = new GLAccountCollection(Context);
				// Unlike the entry menu, all accounts are loaded synchronously before the view
				// opens.
				collection.Load();
				var view = new GLAccountCollectionView(collection, Context,false);
				view.ShowDialog();
			});
		}
	}
}
