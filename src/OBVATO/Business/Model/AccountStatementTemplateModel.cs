/*
 * Presents a FinancialTemplate whose Definition is a StatementModelDef as bindable properties for
 * editing a statement template. Most settings read and write straight into the metadata object and
 * raise a change notification only when the value really changes. Name and Description create an
 * empty localizable string on first read when none exists. The document list is built lazily from
 * the metadata's report-template and content-base id lists, and Save writes both lists back from
 * that collection before the base save runs. DetachData drops the cached template and collection,
 * so the next access rebuilds them from whatever data is attached next.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using System.Collections.ObjectModel;

namespace OBVATO.Business.Model
{
	/// <summary>
	/// Reçoit les informations d'un compte d'état de compte pour le GUI
	/// </summary>
	public class AccountStatementTemplateModel : BusinessObjectModel
	{
		private ObservableCollection<FinancialTemplateDocumentModel> m_DocumentsCollection;
		private FinancialTemplate m_FinancialTemplate;

		/// <summary>
		/// Ouvre le compte d'état de compte identifié par les metadonnées du statementModel
		/// </summary>
		public AccountStatementTemplateModel(FinancialTemplate model)
			: base(model)
		{
			// StatementTemplateMetaData uses an "as" cast, so a template whose Definition is
			// another definition type yields null here and Check fails at construction, rather
			// than every setting property failing later with a null reference.
			OBVATO.Utilities.Preconditions.Create()
				.Requires(StatementTemplateMetaData != null, "FinancialTemplate is not a statement type, so metadata is null!")
				.Check();
		}

		public LocalizableString Name
		{
			get
			{
				// A missing name is replaced by an empty localizable string. The data tracker is
				// paused around the assignment, so this default is set outside tracking.
				if (FinancialTemplate.Name == null)
				{
					Data.Tracker.Pause();
					FinancialTemplate.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("financial_model_name", string.Empty, null, Context);
					Data.Tracker.Resume();
				}
				return FinancialTemplate.Name;

			}
			set
			{
				// Notifies only on a real change, so assigning the current value raises no
				// PropertyChanged event.
				if (FinancialTemplate.Name != value)
				{
					FinancialTemplate.Name = value;
					NotifyPropertyChanged("Name");
				}
			}
		}

		public LocalizableString Description
		{
			get
			{
				if (FinancialTemplate.Description == null)
				{
					Data.Tracker.Pause();
					FinancialTemplate.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("financial_model_description", string.Empty, null, Context);
					Data.Tracker.Resume();
				}
				return FinancialTemplate.Description;

			}
			set
			{
				if (FinancialTemplate.Description != value)
				{
					FinancialTemplate.Description = value;
					NotifyPropertyChanged("Description");
				}
			}
		}

		public bool PrintHeading
		{
			// Like every setting property below, this keeps no local copy. It reads and writes the
			// StatementModelDef directly, so the metadata always holds the current value and Save
			// needs no extra copying step for these fields.
			get { return StatementTemplateMetaData.PrintHeading; }
			set { if (StatementTemplateMetaData.PrintHeading != value) { StatementTemplateMetaData.PrintHeading = value; NotifyPropertyChanged("PrintHeading"); } }
		}

		public bool IncludeActiveMatterWithoutBalance
		{
			get { return StatementTemplateMetaData.IncludeActiveMatterWithoutBalance; }
			set { if (StatementTemplateMetaData.IncludeActiveMatterWithoutBalance != value) { StatementTemplateMetaData.IncludeActiveMatterWithoutBalance = value; NotifyPropertyChanged("IncludeActiveMatterWithoutBalance"); } }
		}

		public bool PrintBalanceToPaidByInvoice
		{
			get { return StatementTemplateMetaData.PrintBalanceToPaidByInvoice; }
			set { if (StatementTemplateMetaData.PrintBalanceToPaidByInvoice != value) { StatementTemplateMetaData.PrintBalanceToPaidByInvoice = value; NotifyPropertyChanged("PrintBalanceToPaidByInvoice"); } }
		}

		public bool PrintInvoiceDetailsAndPayments
		{
			get { return StatementTemplateMetaData.PrintInvoiceDetailsAndPayments; }
			set { if (StatementTemplateMetaData.PrintInvoiceDetailsAndPayments != value) { StatementTemplateMetaData.PrintInvoiceDetailsAndPayments = value; NotifyPropertyChanged("PrintInvoiceDetailsAndPayments"); } }
		}

		public bool PrintCumulativeBalance
		{
			get { return StatementTemplateMetaData.PrintCumulativeBalance; }
			set { if (StatementTemplateMetaData.PrintCumulativeBalance != value) { StatementTemplateMetaData.PrintCumulativeBalance = value; NotifyPropertyChanged("PrintCumulativeBalance"); } }
		}

		public bool ExcludePaidInvoice
		{
			get { return StatementTemplateMetaData.ExcludePaidInvoice; }
			set { if (StatementTemplateMetaData.ExcludePaidInvoice != value) { StatementTemplateMetaData.ExcludePaidInvoice = value; NotifyPropertyChanged("ExcludePaidInvoice"); } }
		}

		public bool SavePDFCopyInMatter
		{
			get { return StatementTemplateMetaData.SavePDFCopyInMatter; }
			set { if (StatementTemplateMetaData.SavePDFCopyInMatter != value) { StatementTemplateMetaData.SavePDFCopyInMatter = value; NotifyPropertyChanged("SavePDFCopyInMatter"); } }
		}

		public bool AddMentionInFinancialMatter
		{
			get { return StatementTemplateMetaData.AddMentionInFinancialMatter; }
			set { if (StatementTemplateMetaData.AddMentionInFinancialMatter != value) { StatementTemplateMetaData.AddMentionInFinancialMatter = value; NotifyPropertyChanged("AddMentionInFinancialMatter"); } }
		}

		public bool CalculateAmountOfInterestDueToSeizure
		{
			get { return StatementTemplateMetaData.CalculateAmountOfInterestDueToSeizure; }
			set { if (StatementTemplateMetaData.CalculateAmountOfInterestDueToSeizure != value) { StatementTemplateMetaData.CalculateAmountOfInterestDueToSeizure = value; NotifyPropertyChanged("CalculateAmountOfInterestDueToSeizure"); } }
		}

		public bool CalculateInterestFromInvoiceDateIfHasExpired
		{
			get { return StatementTemplateMetaData.CalculateInterestFromInvoiceDateIfHasExpired; }
			set { if (StatementTemplateMetaData.CalculateInterestFromInvoiceDateIfHasExpired != value) { StatementTemplateMetaData.CalculateInterestFromInvoiceDateIfHasExpired = value; NotifyPropertyChanged("CalculateInterestFromInvoiceDateIfHasExpired"); } }
		}

		public bool PrintPayorsBreakdown
		{
			get { return StatementTemplateMetaData.PrintPayorsBreakdown; }
			set { if (StatementTemplateMetaData.PrintPayorsBreakdown != value) { StatementTemplateMetaData.PrintPayorsBreakdown = value; NotifyPropertyChanged("PrintPayorsBreakdown"); } }
		}

		public decimal AnnualInterestRate
		{
			get { return StatementTemplateMetaData.AnnualInterestRate; }
			set { if (StatementTemplateMetaData.AnnualInterestRate != value) { StatementTemplateMetaData.AnnualInterestRate = value; NotifyPropertyChanged("AnnualInterestRate"); } }
		}

		public int AnnualInterestRateDays
		{
			get { return StatementTemplateMetaData.AnnualInterestRateDays; }
			set { if (StatementTemplateMetaData.AnnualInterestRateDays != value) { StatementTemplateMetaData.AnnualInterestRateDays = value; NotifyPropertyChanged("AnnualInterestRateDays"); } }
		}

		public bool ChargeInterest
		{
			get { return StatementTemplateMetaData.ChargeInterest; }
			set { if (StatementTemplateMetaData.ChargeInterest != value) { StatementTemplateMetaData.ChargeInterest = value; NotifyPropertyChanged("ChargeInterest"); } }
		}

		public string FrenchStatementMessage
		{
			get { return StatementTemplateMetaData.FrenchStatementMessage; }
			set { if (StatementTemplateMetaData.FrenchStatementMessage != value) { StatementTemplateMetaData.FrenchStatementMessage = value; NotifyPropertyChanged("FrenchStatementMessage"); } }
		}

		public string EnglishStatementMessage
		{
			get { return StatementTemplateMetaData.EnglishStatementMessage; }
			set { if (StatementTemplateMetaData.EnglishStatementMessage != value) { StatementTemplateMetaData.EnglishStatementMessage = value; NotifyPropertyChanged("EnglishStatementMessage"); } }
		}

		public int? DaysToPayInvoice
		{
			// Nullable comparison: null to null counts as equal and raises nothing, while null to
			// 30 or 30 to null counts as a change and notifies.
			get { return StatementTemplateMetaData.DaysToPayInvoice; }
			set { if (StatementTemplateMetaData.DaysToPayInvoice != value) { StatementTemplateMetaData.DaysToPayInvoice = value; NotifyPropertyChanged("DaysToPayInvoice"); } }
		}

		public bool StatementByClient
		{
			get { return StatementTemplateMetaData.StatementByClient; }
			set { if (StatementTemplateMetaData.StatementByClient != value) { StatementTemplateMetaData.StatementByClient = value; NotifyPropertyChanged("StatementByClient"); } }
		}

		/// <summary>
		/// Collection of  compte d'état de compte Documents
		/// </summary>
		public ObservableCollection<FinancialTemplateDocumentModel> DocumentsCollection
		{
			get
			{
				// Built once per attached template, with report templates first and content bases
				// after. Any id whose creator returns null is left out. Save then rebuilds the id
				// lists from this collection, so that id is dropped on the next save. For example,
				// report ids [3, 7] and content id [12], with 7 not resolving, give a collection
				// of 3 and 12, and Save writes back [3] and [12].
				if (m_DocumentsCollection == null)
				{
					m_DocumentsCollection = new ObservableCollection<FinancialTemplateDocumentModel>();

					foreach (var id in StatementTemplateMetaData.ReportTemplateIds)
					{
						var doc = Singleton<ReportTemplateCreator>.Instance.Create(id, Context);
						if (doc != null)
							m_DocumentsCollection.Add(new FinancialTemplateDocumentModel(doc));
					}

					foreach (var id in StatementTemplateMetaData.ContentBaseIds)
					{
						var doc = Singleton<ContentBaseCreator>.Instance.Create(id, Context);
						if (doc != null)
							m_DocumentsCollection.Add(new FinancialTemplateDocumentModel(doc));
					}
				}

				m_DocumentsCollection.CollectionChanged += m_DocumentsCollection_CollectionChanged;

				return m_DocumentsCollection;
			}
		}

		private void m_DocumentsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Adding, removing or moving documents does not touch the metadata until Save, so the
			// tracked data is marked dirty by hand to record the edit.
			Data.Tracker.IsDirty = true;
		}

		/// <summary>
		/// Retourne le modele de document associe
		/// </summary>
		/// <returns></returns>
		public FinancialTemplate GetFinancialTemplate()
		{
			return FinancialTemplate;
		}

		/// <summary>
		/// Effectue les validations et enregistre les donnees
		/// </summary>
		public override Status Save()
		{
			//ReportTemplateIds
			var documents = DocumentsCollection;
			// DocumentsCollection has already been read above, before these lists are cleared. On
			// first access the collection is built from these same lists, so clearing them first
			// would produce an empty collection and save no documents.
			StatementTemplateMetaData.ReportTemplateIds.Clear();
			StatementTemplateMetaData.ContentBaseIds.Clear();
			// Each document goes into exactly one list, chosen by IsContentBase. Within each list
			// the ids keep their order in the collection.
			foreach (var doc in documents)
			{
				if (!doc.IsContentBase)
				{
					StatementTemplateMetaData.ReportTemplateIds.Add(doc.DocumentId);
				}
				else
				{
					StatementTemplateMetaData.ContentBaseIds.Add(doc.DocumentId);
				}
			}

			return base.Save();
		}

		protected override void AttachData()
		{
			base.AttachData();
			// Requests a change notification with no property name, the convention for telling
			// bindings to refresh every property once new data is attached.
			NotifyPropertyChanged(null);
		}

		protected override void DetachData()
		{
			base.DetachData();
			// Clearing the cached template forces the next FinancialTemplate read to cast the
			// newly attached Data again. The collection handler is detached before the collection
			// is released.
			m_FinancialTemplate = null;
			if (m_DocumentsCollection != null)
			{
				m_DocumentsCollection.CollectionChanged -= m_DocumentsCollection_CollectionChanged;
			}
			m_DocumentsCollection = null;
		}

		/// <summary>
		/// No validation rules are registered for this model.
		/// </summary>
		protected override void InitializeValidationManager()
		{ }


		/// <summary>
		/// Retourne le modele de l'object métier
		/// </summary>
		internal FinancialTemplate FinancialTemplate
		{
			get
			{
				if (m_FinancialTemplate == null)
				{
					// The cast yields null when Data is not a FinancialTemplate. A null result is
					// not cached, so the cast is retried on each read.
					m_FinancialTemplate = Data as FinancialTemplate;
				}
				return m_FinancialTemplate;
			}
		}

		/// <summary>
		/// retourne les metadata du modele de l'object métier
		/// </summary>
		internal StatementModelDef StatementTemplateMetaData
		{
			get
			{
				// Not cached: the result is recomputed from the current Definition on every
				// access, and it is null when the definition is of another type.
				return FinancialTemplate.Definition as StatementModelDef;
			}
		}

		private string GetContentBaseFileNameById(int? id)
		{
			if (!id.HasValue || id.Value == 0)
				return string.Empty;

			var contentBase = Singleton<ContentBaseCreator>.Instance.Create(id.Value, Context);
			if (contentBase == null)
				return string.Empty;

			return contentBase.DisplayName;
		}
	}
}
