/*
 * Shows a list of matter items tied to one current matter and wires its commands: opening an item
 * edits that matter by integer id, the edit-client command edits an actor by integer id, and the
 * multi-matter command opens one dialog over every listed matter id, titled and keyed by the
 * current matter.
 */
using System.Collections.Generic;
using OBVATO.Core.UI;
using System.Windows.Input;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Metadata;
using OBVATO.Business.Model;
using System.Linq;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
	public class InstanciatedMatterCollectionView : JCCollectionView
	{

		#region Fields

		private ICommand m_OpenMultiMatterCommand;
		private ICommand m_EditClientCommand;
		private Matter m_CurrentMatter;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// The current matter is used only for the multi-matter dialog's title and key; the list
		/// goes to the base view.
		/// </summary>
		public InstanciatedMatterCollectionView(Matter currentMatter, List<MatterCollectionItemModel> matters, Context context = null, JCContainerManager containerManager = null)
			: base(matters, context, containerManager, false)
		{
			this.ModelUniqueTag = "InstanciatedMatterCollectionView";
			m_CurrentMatter = currentMatter;
		}

		#endregion Constructors

		#region Methods

		protected override void ExecuteOpenItem(object parameter)
		{
			// Non-integer parameters are ignored, so nothing opens unless the binding supplies an
			// int id.
			if (parameter is int)
			{
				MatterHelper.EditMatter((int)parameter, this.Context, null);
			}
		}

		protected override object GetId(object item)
		{
			if (item is MatterCollectionItemModel)
			{
				return (item as MatterCollectionItemModel).Id;
			}
			return 0;
		}

		#endregion Methods

		#region Properties

		public ICommand EditClientCommand
		{
			get
			{
				if (m_EditClientCommand == null)
				{
					m_EditClientCommand = new RelayCommand((x) => {
						ExecuteEditClientCommand(x);
					});
				}
				return m_EditClientCommand;
			}
		}

		private void ExecuteEditClientCommand(object x)
		{
			if(x is int)
			{
				ActorHelper.EditActor((int)x, this.Context);
			}
		}

		public ICommand OpenMultiMatterCommand
		{
			get
			{
				if (m_OpenMultiMatterCommand == null)
				{
					m_OpenMultiMatterCommand = new RelayCommand((x) => {
						ExecuteOpenMultiMatterCommand();
					}, (x) => {
						// Enabled only when the list holds two or more items; a null or one-item
						// list keeps it disabled.
						return (Collection != null && Collection.Count > 1);
					});
				}
				return m_OpenMultiMatterCommand;
			}
		}

		private void ExecuteOpenMultiMatterCommand()
		{
			//Ouvrir la page
			JCMultiMatterModel model = new JCMultiMatterModel(Matters.Select(x => x.Id).ToArray(), this.Context, null);
			// Example: a current matter with Id 42 gives the key "MultiMatter_" + class id +
			// "_42"; m_CurrentMatter must be non-null here.
			model.ShowDialog(string.Format(BUIStrings.MultiMatterInstanceWindowTitle, m_CurrentMatter.Number), "MultiMatter_" + ClassIds.Get(typeof(Matter)) + "_" + m_CurrentMatter.Id);
		}

		private List<MatterCollectionItemModel> Matters
		{
			get
			{
				return Collection as List<MatterCollectionItemModel>;
			}
		}

		#endregion Properties

	}
}
