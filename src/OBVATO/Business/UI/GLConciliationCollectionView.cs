using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The bank reconciliations: each of an account over a period, closed or not. Opening one, or
	/// adding one, edits it in the reconciliation screen.
	/// </summary>
	public class GLConciliationCollectionView : JCBusinessObjectCollectionView<GLConciliation>
	{
		public GLConciliationCollectionView(GLConciliationCollection conciliations, Context context)
			: base(conciliations, false, context)
		{
			ModelUniqueTag = "GLConciliationCollectionView";
		}

		public bool ShowDialog()
		{
			JCEmptyWindow window = new JCEmptyWindow();
			window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ComptabiliteIcon"] as Style;
			return ContainerManager.ShowModal(window, BUIStrings.Conciliation, ControlView, this);
		}

		protected override void BuildColumnDefinitions()
		{
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtAccountMenu, "Account", true) { IsReadOnly = true, IsSortable = true, Width = 250 });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ReminderStart, "StartDate") { IsReadOnly = true, IsSortable = true, Width = 100, Converter = new JCDateConverter() });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.ReminderEnd, "EndDate") { IsReadOnly = true, IsSortable = true, Width = 100, Converter = new JCDateConverter() });
			ColumnDefinitions.Add(new JCDecimalColumnDefinition(BUIStrings.TxtColBalance, "StatementBalance") { IsReadOnly = true, IsSortable = true, StringFormat = "N2", HorizontalAlignment = HorizontalAlignment.Right });
			ColumnDefinitions.Add(new JCBooleanColumnDefinition(BUIStrings.Conciliation, "Closed") { IsReadOnly = true });
		}

		/// <summary>
		/// The reconciliation selected is edited; the list shows it as saved.
		/// </summary>
		protected override void ExecuteOpenItem(object parameter)
		{
			GLConciliation conciliation = (parameter ?? SelectedItem) as GLConciliation;
			if (conciliation == null)
				return;

			conciliation.Refresh();
			new GLConciliationView(new GLConciliationModel(conciliation), Context) { ContainerManager = { CanCloseParentWindow = true } }.ShowDialog();
			RefreshItem(conciliation);
		}

		/// <summary>
		/// A new reconciliation joins the list once saved.
		/// </summary>
		protected override void ExecuteAddItem(object parameter)
		{
			GLConciliation conciliation = new GLConciliation(Context);
			if (new GLConciliationView(new GLConciliationModel(conciliation), Context) { ContainerManager = { CanCloseParentWindow = true } }.ShowDialog() && !conciliation.IsNew)
				AddItem(conciliation);
		}
	}
}
