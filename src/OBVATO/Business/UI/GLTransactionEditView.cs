/*
 * Edits one general-ledger transaction, usually inside a modal window, with the model reached
 * through Transaction. The postings view, the notes view, the commands and the toolbar item lists
 * are all built on first access and then cached. AttachModel adds the print commands for deposit
 * types, and DetachModel drops the postings and notes views so the next read rebuilds them over
 * the current model. Saving runs an optional template save and the model save in one storage
 * transaction, then either closes the container or reloads and reattaches the model. A template
 * can be imported into the transaction, and a template can be generated from a saved transaction.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Classes;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Core.UI.Model;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using OBVATO.Business.UI.ValriRio;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// Éditeur d'écriture au journal. 
	/// </summary>
	public class GLTransactionEditView : BusinessObjectEditView, IJCToolbarMenu
	{
		/// <summary>
		/// Nullable cache for IsModeConsultationOnly, filled from Transaction.CanEdit on its first
		/// read. DetachModel does not clear it, so the first computed value is kept for the life of
		/// this view.
		/// </summary>
		private bool? m_IsModeConsultationOnly;
		private ICSRHandler m_CSRHandler;
		private GLPostingCollectionView m_PostingCollectionView;
		private NoteCollectionView m_Notes;
		private ICommand m_CalculatorCommand;
		private NamedRelayCommand m_PrintTransactionCommand;
		private ObservableCollection<NamedRelayCommand> m_ExtraNewCommands;
		private ICommand m_GoToSourceCommand;
		private NamedRelayCommand m_PrintDepositCommand;
		private ICommand m_InitializeTransactionFromTemplateCommand;
		private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
		private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
		private ICommand m_GenerateTemplateFromTransactionCommand;
		/// <summary>
		/// Set only when a template is imported. While it is not null, every later save first saves
		/// it inside the same storage transaction as the model.
		/// </summary>
		private GLTransactionTemplateModel m_TemplateModel;
		private GLTransactionPreviewControl m_PreviewControl;
		/// <summary>
		/// Gates the save, cancel, delete and save-and-create commands, and decides whether the
		/// save item is put in the right toolbar.
		/// </summary>
		private bool m_CanSave = true;

		/// <summary>
		/// Constructeur d'un éditeur
		/// </summary>
		/// <param name="transaction">Transaction associée</param>
		/// <param name="context">Context de travail</param>
		/// <param name="containerManager">Gestionnaire de container</param>
		public GLTransactionEditView(TransactionModel transaction, Context context = null,
			JCContainerManager containerManager = null)
			: base(transaction, context, containerManager)
		{
			ModelUniqueTag = "GLTransactionEditView";
		}

		/// <summary>
		/// The window gets the accounting icon style. CanCloseParentWindow is set so that closing
		/// the container can also close this window. The result of ShowModal is returned as is.
		/// </summary>
		public bool ShowDialog()
		{
			var optionWindow = new JCEmptyWindow();
			optionWindow.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ComptabiliteIcon"] as System.Windows.Style;
			ContainerManager.CanCloseParentWindow = true;
			return ContainerManager.ShowModal(optionWindow, BUIStrings.LedgerTransaction, ControlView, this);
		}

		public bool CanSave
		{
			get { return m_CanSave; }
			set
			{
				if (m_CanSave != value) {
					m_CanSave = value;
					NotifyPropertyChanged("CanSave");
				}
			}
		}

		public bool IsModeConsultationOnly
		{
			get
			{
				if (!m_IsModeConsultationOnly.HasValue)
					m_IsModeConsultationOnly = !Transaction.CanEdit;

				return m_IsModeConsultationOnly.GetValueOrDefault();
			}
		}

		public GLPostingCollectionView PostingCollectionView
		{
			get {
				if (m_PostingCollectionView == null) {
					// The view's constructor adds a blank posting when the posting list is empty.
					// That addition happens between Pause and Resume on the transaction's tracker.
					// Auto-balance is turned on, so each new row starts with the amount that
					// balances debits and credits.
					Transaction.Data.Tracker.Pause();
					m_PostingCollectionView = new GLPostingCollectionView(Transaction.Postings, Transaction, true, Context);
					Transaction.Data.Tracker.Resume();
				}

				return m_PostingCollectionView;
			}
		}

		public NoteCollectionView Notes
		{
			get
			{
				if (m_Notes == null)
				{
					// The notes view gets the same CSRHandler instance as this editor. It is
					// created lazily here if none was set before.
					m_Notes = new NoteCollectionView(Transaction.Notes, Context);
					m_Notes.CSRHandler = CSRHandler;
				}

				return m_Notes;
			}
		}

		public ICSRHandler CSRHandler
		{
			get { return m_CSRHandler ?? (m_CSRHandler = new CSRHandler(Context)); }
			set
			{
				if (m_CSRHandler != value) {
					m_CSRHandler = value;
					NotifyPropertyChanged("CSRHandler");
				}
			}
		}

		protected override void AttachModel()
		{
			base.AttachModel();
			// The print drop-down gets its extra command list only for GL_Deposit or
			// Trust_Deposit. DetachModel sets the list to null, so any other type is left with no
			// list after a reattach.
			if (Transaction != null && Transaction.GetTransaction() != null)
			{
				//Inicializar ExtraReportCommands solo si la transaccion es Deposito.
				if (Transaction.GetTransaction().TransType == GLTransactionType.GL_Deposit
					|| (int)Transaction.GetTransaction().TransType == (int)GLTransactionType.Trust_Deposit)
				{
					ExtraReportCommands = new ObservableCollection<NamedRelayCommand>();
					ExtraReportCommands.Add(PrintTransactionCommand);
					ExtraReportCommands.Add(PrintDepositCommand);
				}
			}
			// A null property name raises change notices for every property, so bindings re-read
			// all values from the new model.
			NotifyPropertyChanged(null);
		}

		protected override void DetachModel()
		{
			base.DetachModel();

			// The child views are detached from their collections and set to null. The lazy
			// getters then build fresh views over whatever model is attached next.
			if (m_PostingCollectionView != null) {
				m_PostingCollectionView.DetachCollection();
				m_PostingCollectionView = null;
			}
			if (m_Notes != null) {
				m_Notes.DetachCollection();
				m_Notes = null;
			}
			ExtraReportCommands = null;
			m_CSRHandler = null;
		}

		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new GLTransactionControl();
			control.DataContext = this;
			return control;
		}

		public GLTransactionPreviewControl GetPreviewControl()
		{
			if (m_PreviewControl == null) {
				m_PreviewControl = new GLTransactionPreviewControl {DataContext = this};
			}
			return m_PreviewControl;
		}

		/// <summary>
		/// A bool parameter of true asks to close after a successful save. A null parameter, as
		/// passed by ExecuteSaveAndCreateCommand, keeps the editor open.
		/// </summary>
		protected override bool ExecuteSaveCommand(object parameter)
		{
			bool closeOnSave = false;
			if (parameter != null && parameter is bool)
				closeOnSave = (bool)parameter;

			Status res = Status.None;
			// In ValidateOnly mode nothing is saved. The container is always closed on success,
			// and res only records whether the model is valid.
			if (ValidateOnly) {
				closeOnSave = true;
				// Retourner l'etat de l'entite
				if (!Model.IsValid())
					res = Status.Error_ValidationFailed;
			}
			else {
				// Confirmation d'erreurs et/ou d'avertissements
				if (!ConfirmSaveWarning())
					return false;

				// Sauvegarde des donnees de l'entite si valide
				if (Model.IsValid()) {
					// The model is saved only when the template save, if there is one, returned
					// Status.None. If the template save fails, its status is returned, the model
					// is not saved, and the error is shown below.
					res = Context.Storage.Transaction(() => {
						Status r = Status.None;
						if (m_TemplateModel != null) {
							r = m_TemplateModel.Save();
						}
						if (r == Status.None) {
							r = Model.Save();
						}
						return r;
					});
				}
				else
					res = Status.Error_ValidationFailed;
			}

			// Gestion des erreurs
			if (res != Status.None) {
				// Any status other than None shows an error and returns false. The editor stays
				// open with the user's data.
				ShowSaveErrorMsg(res);
				return false;
			}

			// Fermer la boite de dialogue si correspond  la demande
			if (closeOnSave && ContainerManager.CanCloseContainer()) {
				m_SupressDirtyNotification = true;
				ContainerManager.CloseContainer(true);
			}
			else { // Sinon refraichir les donnees de l'entite
				// Order matters here. Detaching first drops the child views bound to the old
				// collections, Load refreshes the data, and AttachModel rebuilds the deposit
				// commands and refreshes all bindings.
				DetachModel();
				Model.Load();
				AttachModel();
			}
			return true;
		}

		protected override bool CanExecuteSaveCommand(object parameter)
		{
			// Save, cancel and delete each need both CanSave and the base rule.
			return CanSave && base.CanExecuteSaveCommand(parameter);
		}

		protected override bool CanExecuteCancelCommand(object parameter)
		{
			return CanSave && base.CanExecuteCancelCommand(parameter);
		}

		protected override bool CanExecuteDeleteCommand(object parameter)
		{
			return CanSave && base.CanExecuteDeleteCommand(parameter);
		}

		public TransactionModel Transaction
		{
			get
			{
				return Model as TransactionModel;
			}
		}

		/// <summary>
		/// Built once. The two template buttons are added only if the transaction is GL_Journal at
		/// the first read, and this list is not rebuilt when the model is replaced later.
		/// </summary>
		public ObservableCollection<IJCExecutableItem> LeftToolbarItems
		{
			get
			{
				if (m_LeftToolbarItems == null)
				{
					m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
					if (Transaction.Type == GLTransactionType.GL_Journal)
					{
						//Template de transaction
						m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["TransactionTemplateButton"] as Style, InitializeTransactionFromTemplateCommand, BUIStrings.InitializeTransactionFromTemplate));
						m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["TransactionImportIntoTemplateButton"] as Style, GenerateTemplateFromTransactionCommand, BUIStrings.GenerateTemplateFromTransaction));
					}
					// Rapport
					m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetReportCommandButton()));
					// Source de la transaction
					m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["InfoIconButton"] as Style, GoToSourceCommand, FinanceStrings.ConsultOriginalTransactionButton));
				}
				return m_LeftToolbarItems;
			}
		}

		public ObservableCollection<IJCExecutableItem> RightToolbarItems
		{
			get
			{
				if (m_RightToolbarItems == null)
				{
					m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
					m_RightToolbarItems.Add(new JCStandardToolbarItemModel(OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["CalculatorButton"] as Style, CalculatorCommand, BUIStrings.Calculator));
					// The save item depends on CanSave at the first read only. Changing CanSave
					// later does not add or remove it.
					if (CanSave)
						m_RightToolbarItems.Add(GetSaveToolbarItemModel());
				}
				return m_RightToolbarItems;
			}
		}

		public ICommand InitializeTransactionFromTemplateCommand
		{
			get
			{
				if (m_InitializeTransactionFromTemplateCommand == null)
				{
					m_InitializeTransactionFromTemplateCommand = new RelayCommand(x => { InitializeTransactionFromTemplate(); });
				}
				return m_InitializeTransactionFromTemplateCommand;
			}
		}

		/// <summary>
		/// Shows the financial templates filtered on the fixed type value. A selected template is
		/// kept in m_TemplateModel, and the model is replaced by the transaction it imports. If the
		/// dialog is cancelled, nothing changes.
		/// </summary>
		private void InitializeTransactionFromTemplate()
		{
			//Ouvrir la fenpetre de templates correspondant  la transaction
			var transTypeIdFilter = 4;

			var collection = new FinancialTemplateCollection(Context);
			collection.Load(new Criterion(LedgerEntity.FinancialTemplate, FinancialTemplateAttributes.Type, transTypeIdFilter), 0, 0);
			FinancialTemplateCollectionView view = new FinancialTemplateCollectionView(collection, Context);
			view.CloseOnSelect = true;
			view.ContainerManager.CanCloseParentWindow = true;

			if (view.ShowDialog())
			{
				var template = view.SelectedItem as FinancialTemplate;
				m_TemplateModel = new GLTransactionTemplateModel(template);
				Model = m_TemplateModel.ImportTransactionFromTemplate(Transaction);
			}
		}

		public ICommand GenerateTemplateFromTransactionCommand
		{
			get
			{
				if (m_GenerateTemplateFromTransactionCommand == null)
				{
					// Enabled only for a transaction that is already stored, that is, one that is
					// not new.
					m_GenerateTemplateFromTransactionCommand = new RelayCommand(x => { DoGenerateTemplateFromTransactionCommand(); }, x => { return CanGenerateTemplateFromTransactionCommand(); });
				}
				return m_GenerateTemplateFromTransactionCommand;
			}
		}

		private void DoGenerateTemplateFromTransactionCommand()
		{
			// The default name is "Number - Description", or the description alone when there is
			// no number. For example, number "J-12" and description "Rent" give "J-12 - Rent". The
			// user may edit the name, and cancelling the input stops the whole step.
			string templateName = string.IsNullOrEmpty(Transaction.Number) ? Transaction.Description : string.Format("{0} - {1}", Transaction.Number, Transaction.Description);
			if (JCInputDialog.AskInput(ref templateName, UIStrings.TemplateName))
			{
				// The template is built from the underlying GLTransaction and saved at once. This
				// happens apart from any save of the transaction itself.
				var templateModel = GLTransactionTemplateModel.GenerateTemplate(Transaction.GetTransaction(), templateName, Context);
				if (templateModel.Save() == Status.None)
					JCMsgBox.ShowInfo(ModelStrings.TemplateGeneratedSuccess, "");
				else
					JCMsgBox.ShowError(templateModel.GetErrorMsg(), "");
			}
		}

		private bool CanGenerateTemplateFromTransactionCommand()
		{
			return Transaction != null && !Transaction.IsNew;
		}

		public ICommand CalculatorCommand
		{
			get {
				if (m_CalculatorCommand == null) {
					// Always enabled. It opens the ledger calculator with no model passed in.
					m_CalculatorCommand = new NamedRelayCommand("", ExecuteCalculatorCommand, CanExecuteCalculatorCommand, NamedRelayCommand.Types.CloseWindow, NamedRelayCommand.ActionPlacement.Right);
				}
				return m_CalculatorCommand;
			}
		}

		private void ExecuteCalculatorCommand(object parameter)
		{
			var frm = new LedgerCalculatorView(null, Context);
			frm.ShowDialog();
		}

		private bool CanExecuteCalculatorCommand(object parameter)
		{
			return true;
		}

		public NamedRelayCommand PrintTransactionCommand
		{
			get
			{
				if (m_PrintTransactionCommand == null)
				{
					m_PrintTransactionCommand = new NamedRelayCommand(FinanceStrings.PrintTransactionButton, ExecutePrintTransactionCommand, CanExecutePrintTransactionCommand, NamedRelayCommand.Types.CloseWindow, NamedRelayCommand.ActionPlacement.Right);
				}
				return m_PrintTransactionCommand;
			}
		}

		private void ExecutePrintTransactionCommand(object parameter)
		{
			// Builds the transaction list report for this single transaction id.
			var builder = new GLTransactionListReport(Context, new[] { Model.Id });
			JCReportingHelper.Show(builder);
		}

		private bool CanExecutePrintTransactionCommand(object parameter)
		{
			// Printing needs a stored model with no unsaved changes, so the report matches what is
			// in storage.
			return Model != null && !Model.IsDirty && !Model.IsNew;
		}

		/// <summary>
		/// Built in code rather than markup. DataContext is set to this view so the bindings
		/// "PrintTransactionCommand" and "ExtraReportCommands" resolve against its properties.
		/// </summary>
		private FrameworkElement GetReportCommandButton()
		{
			JCDropDownButton dropDownButton = new JCDropDownButton();
			Binding buttonCommandbinding = new Binding("PrintTransactionCommand");
			dropDownButton.SetBinding(JCDropDownButton.CommandProperty, buttonCommandbinding);

			Binding commandListBinding = new Binding("ExtraReportCommands");
			dropDownButton.SetBinding(JCDropDownButton.CommandListProperty, commandListBinding);

			dropDownButton.SetValue(FrameworkElement.ToolTipProperty, FinanceStrings.PrintTransactionButton);
			dropDownButton.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "PrintPreviewButton");
			dropDownButton.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
			dropDownButton.SetResourceReference(System.Windows.Controls.Control.BackgroundProperty, "ToolbarBackground");
			dropDownButton.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
			dropDownButton.DataContext = this;

			return dropDownButton;
		}

		public ObservableCollection<NamedRelayCommand> ExtraReportCommands
		{
			get { return m_ExtraNewCommands; }
			set
			{
				if (m_ExtraNewCommands != value)
				{
					m_ExtraNewCommands = value;
					NotifyPropertyChanged("ExtraNewCommands");
				}
			}
		}

		public ICommand GoToSourceCommand
		{
			get
			{
				if (m_GoToSourceCommand == null)
				{
					m_GoToSourceCommand = new NamedRelayCommand("Consulter la source", ExecuteGoToSourceCommand, CanExecuteGoToSourceCommand, NamedRelayCommand.Types.CloseWindow, NamedRelayCommand.ActionPlacement.Right);
				}
				return m_GoToSourceCommand;
			}
		}

		/// <summary>
		/// Opens the editor of the sub-ledger source transaction, then reloads this model.
		/// </summary>
		private void ExecuteGoToSourceCommand(object parameter)
		{
			var tryRef = new SubLedgerTransaction(Transaction.GetTransaction().RefObjectId, Context);
			if (Transaction.SubLedgerSource != null)
			{
				LedgerHelper.EditSubLedgerTransaction(Transaction.SubLedgerSource.Id, Context);
				Model.Load();
			}
		}

		private bool CanExecuteGoToSourceCommand(object parameter)
		{
			// Enabled only when the transaction has a sub-ledger source.
			return Transaction != null && Transaction.SubLedgerSource != null;
		}

		public NamedRelayCommand PrintDepositCommand
		{
			get
			{
				if (m_PrintDepositCommand == null)
				{
					m_PrintDepositCommand = new NamedRelayCommand(FinanceStrings.PrintDepositButton, ExecutePrintDepositCommand, CanExecutePrintDepositCommand, NamedRelayCommand.Types.CloseWindow, NamedRelayCommand.ActionPlacement.Right);
				}
				return m_PrintDepositCommand;
			}
		}

		private void ExecutePrintDepositCommand(object parameter)
		{
			// Always enabled. It is only offered through ExtraReportCommands, which AttachModel
			// fills for deposit types only.
			var builder = new GLDepositReport(Context, Model.Id);
			JCReportingHelper.Show(builder);
		}

		private bool CanExecutePrintDepositCommand(object parameter)
		{
			return true;
		}

		/// <summary>
		/// Saves without closing, because the parameter is null. Only on success is the model
		/// replaced by a new entry. Focus then moves to the control named TradeDate whether or not
		/// the save worked.
		/// </summary>
		protected override bool ExecuteSaveAndCreateCommand(object parameter)
		{
			bool res = ExecuteSaveCommand(null);
			if (res) {
				CreateNewData();
			}
			var control = ControlView.GetVisualChildWithName("TradeDate");
			if (control != null) {
				control.Focus();
			}

			return res;
		}

		protected override bool CanExecuteSaveAndCreateCommand(object parameter)
		{
			return CanSave && CanExecuteSaveCommand(parameter);
		}

		protected virtual void CreateNewData()
		{
			DateTime? transDate = null;
			if (Transaction != null)
				transDate = Transaction.Date;
			// The new entry is always a GL_Journal. It carries over the date of the transaction
			// just saved, or a null date if there was no transaction.
			Model = new TransactionModel(new GLTransaction(Context) { TransType = GLTransactionType.GL_Journal, TransDate = transDate });
		}
	}
}
