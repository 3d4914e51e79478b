using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The client card of an actor (number, responsible and respondent, address, tax group,
	/// classifications), edited through its model in a modal window.
	/// </summary>
	public class ClientEditView : BusinessObjectEditView
	{
		public ClientEditView(ClientModel client, Context context = null, JCContainerManager containerManager = null)
			: base(client, context, containerManager)
		{
			ModelUniqueTag = "ClientEditView";
		}

		public ClientModel Client
		{
			get { return Model as ClientModel; }
		}

		/// <summary>
		/// Shows the card in a modal window; true when it was saved.
		/// </summary>
		public bool ShowDialog()
		{
			if (string.IsNullOrEmpty(Title))
				Title = BUIStrings.ClientCard;
			JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["PersonIcon"] as Style };
			ContainerManager.CanCloseParentWindow = true;
			return ContainerManager.ShowModal(window, Title, ControlView, this);
		}

		protected override FrameworkElement GetDefaultControl()
		{
			return new ClientEditControl() { DataContext = this };
		}
	}
}
