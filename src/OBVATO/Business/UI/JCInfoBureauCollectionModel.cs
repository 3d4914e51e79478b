using System.Collections;
using System.Windows;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The firm's offices (InfoBureau) as a list to pick from: InfoBureauHelper shows it as a modal
	/// dialog, one or several offices selected, some of them selected beforehand through
	/// InitSelection.
	/// </summary>
	public class JCInfoBureauCollectionModel : JCBusinessObjectCollectionView<InfoBureau>
	{
		public JCInfoBureauCollectionModel(IList infoBureaux, Context context = null, JCContainerManager containerManager = null, bool showSaveCancel = false, bool closeOnSelect = false)
			: base(infoBureaux, showSaveCancel, context, containerManager, closeOnSelect)
		{
			ModelUniqueTag = nameof(JCInfoBureauCollectionModel);
			CanAddItems = false;
			CanRemoveItems = false;

			ColumnDefinitions.Add(new JCTextColumnDefinition(CoreStrings.BureauTitle, nameof(InfoBureau.Identifiant)) { IsReadOnly = true, IsSortable = true, Width = 150 });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ActorName, "ActorRef.DisplayName") { IsReadOnly = true, IsSortable = true, Width = 300 });
			InitializeCustomFilters(typeof(InfoBureau));
		}

		/// <summary>
		/// Modal; true when the user confirmed a selection.
		/// </summary>
		public bool ShowDialog()
		{
			var window = new JCEmptyWindow { JCIconPath = JCCoreResource.Instance.Dictionary["SettingsIcon"] as Style };
			return ContainerManager.ShowModal(window, BUIStrings.ManageOfficeTitle, ControlView, this);
		}
	}
}
