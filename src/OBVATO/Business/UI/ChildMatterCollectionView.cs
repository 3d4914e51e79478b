using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The child matters of a matter manager (MatterManagerModel.ChildMatters), shown in its editor
	/// (MatterEditView.ChildMatterCollectionView): one row a matter. The rows come from the
	/// manager's model, so none is added or removed here.
	/// </summary>
	public class ChildMatterCollectionView : BusinessObjectCollectionView
	{
		public ChildMatterCollectionView(MatterCollectionModel childMatters, Context context = null, JCContainerManager containerManager = null)
			: base(childMatters, context, containerManager)
		{
			ModelUniqueTag = "ChildMatterCollectionView";
			CanAddItems = false;
			CanRemoveItems = false;
		}

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_MatterNumber, "Number") { Width = 120, IsReadOnly = true, IsSortable = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(ColumnStrings.Col_MatterDesc, "Description") { Width = 300, IsReadOnly = true, IsSortable = true });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtClient, "Client") { Width = 200, IsReadOnly = true, IsSortable = true });
		}
	}
}
