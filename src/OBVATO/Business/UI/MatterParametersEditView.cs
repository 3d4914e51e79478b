using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The invoicing parameters of a matter (MatterParametersMenuView's page for every matter but an
	/// employee's): invoice note, tax group, office tax and fee imposition restriction, saved with
	/// the editor's save command.
	/// </summary>
	public class MatterParametersEditView : BusinessObjectEditView
	{
		public MatterParametersEditView(MatterParametersModel model, Context context = null, JCContainerManager containerManager = null)
			: base(model, context, containerManager)
		{
			ModelUniqueTag = "MatterParametersEditView";
		}

		public MatterParametersModel Parameters
		{
			get { return Model as MatterParametersModel; }
		}

		protected override FrameworkElement GetDefaultControl()
		{
			return new MatterParametersEditControl() { DataContext = this };
		}
	}
}
