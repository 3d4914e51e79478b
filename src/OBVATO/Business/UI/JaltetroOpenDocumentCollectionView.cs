/*
 * Turns the document collection view into a read-only picker. The right toolbar holds only an
 * accept-selection button, the context menu is emptied, and opening an item closes the container
 * as accepted instead of opening the file. Multiple selection is allowed, and the preview control
 * is created once, read-only, and reused for every selected document.
 */
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Jaltetro.Common;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	public class JaltetroOpenDocumentCollectionView : JaltetroDocumentCollectionView
	{
		public JaltetroOpenDocumentCollectionView(OBVATO.Core.DataObjects.BusinessObject businessObject, OBVATO.Core.DataObjects.Context context, OBVATO.Core.UI.JCContainerManager containerManager = null)
			: base(businessObject, context, containerManager)
		{
			RightToolbarItems.Clear();
			RightToolbarItems.Insert(0, new JCStandardToolbarItemModel(
				Singleton<JCCoreResource>.Instance.Dictionary["ToolbarOkIconButton"] as Style,
				AcceptSelectionCommand,
				BUIStrings.TxtAcceptSelect,
				null));

			AllowSelectionMultiple = true;
			PreviewModel.IsEditable = false;
			CloseOnSelect = true;
			// Set through the property, because the parameter defaults to null and the view then
			// makes its own container manager.
			ContainerManager.CanCloseParentWindow = true;
		}

		public JaltetroOpenDocumentCollectionView(OBVATO.Core.DataObjects.Context context, OBVATO.Core.UI.JCContainerManager containerManager = null)
			: this(null, context, containerManager) { }

		protected override void FillContextMenuCommands()
		{
			ContextMenuCommands.Clear();
		}

		protected override void ExecuteOpenItem(object parameter)
		{
			// Passing true closes the hosting container with a positive result, so opening a
			// document confirms the selection.
			ContainerManager.CloseContainer(true);
		}

		public override FrameworkElement SelectedItemPreviewControl
		{
			get
			{
				var jaltetroDocView = SelectedItem as JaltetroDocumentView;
				if (jaltetroDocView != null)
				{
					if (jaltetroDocView.Data == null)
						jaltetroDocView.CreateDefaultData();

					// The data is reloaded on every read of this property, so the preview shows
					// the stored record rather than the cached object.
					jaltetroDocView.Data = OBVATO.Core.BusinessTools.BTJaltetro.RefreshExistingDoc(jaltetroDocView.Data);
					if (m_SelectedItemPreviewControl == null)
					{
						m_SelectedItemPreviewControl = new JaltetroDocumentControl()
						{
							IsReadOnly = true,
						};
					}
					// The control is bound to the whole collection view, not to the selected
					// document.
					m_SelectedItemPreviewControl.DataContext = this;
					return m_SelectedItemPreviewControl;
				}
				return null;
			}
		}
	}
}
