using OBVATO.Business.Model;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// One party of a matter as its row in the parties list shows it (the row's buttons act on Model).
	/// </summary>
	public class IntervenorCollectionItemView : JCBaseModel
	{
		public IntervenorCollectionItemView(IntervenorCollectionItemModel model, IntervenorCollectionView parent)
		{
			Model = model;
			Parent = parent;
		}

		public IntervenorCollectionItemModel Model { get; private set; }

		/// <summary>
		/// The list the row belongs to.
		/// </summary>
		public IntervenorCollectionView Parent { get; private set; }
	}
}
